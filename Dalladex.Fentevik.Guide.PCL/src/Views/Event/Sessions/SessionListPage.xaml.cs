/*
 * Code-behind for a session list page that builds a SessionListViewModel, binds to it and reacts
 * to its events. The constructor subscribes to the view model's error and scroll events, sets the
 * page title and adds toolbar items. The filter-popup event is attached in OnAppearing and
 * detached in OnDisappearing, so it is handled only while the page is shown. XAML handlers for
 * search, favorites and the search timer pass straight through to the view model, and each handler
 * logs exceptions instead of letting them propagate.
 */
using Dalladex.Fentevik.Guide.PCL.Converters;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms.Xaml;
using Xamarin.Forms;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Sessions;
using Dalladex.Fentevik.Guide.PCL.LocalizedResources;
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.Views.Shared;

namespace Dalladex.Fentevik.Guide.PCL.Views.Event.Sessions
{
    public partial class SessionListPage : BaseContentPage
    {
        readonly SessionListViewModel _viewModel;

        public SessionListPage()
        {
            try
            {
                InitializeComponent();
                // The view model is created after InitializeComponent and before BindingContext is
                // set, so its events are attached before bindings start reading it.
                _viewModel = new SessionListViewModel();

                _viewModel.ShowErrorMessageEvent += OnShowErrorMessage;
                _viewModel.ScrollToSelectedSessionEvent += ScrollToSelectedSession;
                BindingContext = _viewModel;

                // The null-conditional returns null when no EventInfo is set, and the next line
                // then falls back to the localized Agenda string, as it does for an empty name.
                var eventSessionsTitle = SelectedEventHelper.Instance.EventInfo?.AgendaDisplayName;
                Title = !string.IsNullOrEmpty(eventSessionsTitle) ? eventSessionsTitle : strings.Agenda;


                // The profile shortcut is added only for users registered for the selected event,
                // and it goes to the secondary toolbar area.
                if (SelectedEventHelper.Instance.IsUserRegisteredForEvent())
                {
                    ToolbarItems.Add(new ToolbarItem
                    {
                        Command = new Command(NavigationService.GoToProfile),
                        Order = ToolbarItemOrder.Secondary,
                        Priority = 0,
                        IconImageSource = StringHelper.PrependFolderNameToUwpImageName("ic_profile_blue.png")
                    });
                }

                // The home item is added for every user, after the optional profile item.
                ToolbarItems.Add(new ToolbarItem
                {
                    Command = new Command(NavigationService.GoToEventDashboardPage),
                    IconImageSource = StringHelper.PrependFolderNameToUwpImageName("ic_home_blue.png")
                });
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }


        private void ScrollToSelectedSession()
        {
            try
            {
                //delay scrolling until sessions are loaded-over 10 ms
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // Returns before the delay when the list is null or empty, so the scroll below
                    // always has at least one item to target.
                    if (_viewModel.SessionListForSelectedDate == null || _viewModel.SessionListForSelectedDate.Count < 1)

                        return;

                    await Task.Delay(10);

                    // Starts from the first session, then the loop replaces it with each session
                    // the converter reports as live. With live sessions at positions 2 and 5, the
                    // list scrolls to 5; with none live, it stays on the first.
                    var indexToScroll = _viewModel.SessionListForSelectedDate.FirstOrDefault();
                    foreach (var session in _viewModel.SessionListForSelectedDate)
                    {
                        if ((bool)new IsSessionLiveConverter().Convert(session, typeof(SessionListItemViewModel), null, System.Globalization.CultureInfo.CurrentCulture))
                        {
                            indexToScroll = session;
                        }
                    }
                    ListViewDaySessions.ScrollTo(indexToScroll, ScrollToPosition.MakeVisible, true);
                });
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }


        protected async override void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                // Subscribed on every appearance and removed in OnDisappearing, so returning to
                // the page does not attach the handler twice.
                _viewModel.NeedToOpenFilterPopup += NeedToOpenFilterPopup;


                // Data is fetched only on the first appearance, or again after the view model is
                // no longer marked loaded.
                if (!_viewModel.IsLoaded)
                {
                    await _viewModel.GetData(true);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        protected override void OnDisappearing()
        {
            try
            {
                base.OnDisappearing();
                _viewModel.NeedToOpenFilterPopup -= NeedToOpenFilterPopup;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }


        async void NeedToOpenFilterPopup(SessionTypes sessionTypeFilter, FavoriteTypes favoriteTypeFilter, string tagFilter)
        {
            try
            {
                // The popup opens with the current filter values, and its apply and clear
                // callbacks hand the user's choice back to the view model.
                var popupPage = new SessionsFilterPopupPage(sessionTypeFilter, favoriteTypeFilter, tagFilter)
                {
                    OnApply = (sessionType, favoriteType, tag) =>
                    {
                        _viewModel.ApplyPopupFilter(sessionType, favoriteType, tag);
                    },
                    OnClear = () =>
                    {
                        _viewModel.ClearPopupFilter();
                    }


                };
                await Navigation.PushPopupAsync(popupPage);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        void OnShowSearchBarIconTapped(object sender, EventArgs args)
        {
            try
            {
                _viewModel.ShowSearchBar = !_viewModel.ShowSearchBar;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        void OnFavoriteTappedCommand(object sender, EventArgs e)
        {
            try
            {
                // Taps from any sender other than an ImageButton whose CommandParameter is a
                // SessionListItemViewModel are ignored.
                if (!(sender is ImageButton imageButton))
                    return;

                if (!(imageButton.CommandParameter is SessionListItemViewModel session))
                    return;


                var newValue = !session.IsFavorite;
                session.IsFavorite = newValue; //Change UI ASAP
                // The item is flipped first, so the UI shows the new state before the view model
                // stores the same value by session id.
                _viewModel.ToggleSessionIsFavorite(session.EventSessionId, newValue);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }


        void ResetSearchTimer(object sender, EventArgs e)
        {
            try
            {
                // Called from the XAML search input; how the timer is restarted and when the
                // search runs is handled in the view model.
                _viewModel.ResetSearchTimer();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
