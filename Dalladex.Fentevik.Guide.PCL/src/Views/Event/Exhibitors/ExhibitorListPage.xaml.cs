/*
 * Code-behind for the exhibitor list page. The constructor creates one ExhibitorListViewModel,
 * sends its error event to OnShowErrorMessage, makes it the binding context, picks a title and
 * adds the toolbar items. The tap handlers change state on that same view model: they flip the
 * search bar and favorite filter flags and toggle the favorite mark on a single exhibitor.
 * OnAppearing loads data only until the view model reports IsLoaded. Each method catches and logs
 * its own exceptions, so a failure never leaves the page through these handlers.
 */
using System;
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.LocalizedResources;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Exhibitors;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalladex.Fentevik.Guide.PCL.Views.Event.Exhibitors
{
    public partial class ExhibitorListPage
    {
        /// <summary>
        /// The one view model instance for this page; every handler below reads or changes it
        /// directly.
        /// </summary>
        private readonly ExhibitorListViewModel _viewModel;

        public ExhibitorListPage()
        {
            try
            {
                InitializeComponent();
                _viewModel = new ExhibitorListViewModel();
                _viewModel.ShowErrorMessageEvent += OnShowErrorMessage;
                BindingContext = _viewModel;
                // EventInfo may be null, so the null-conditional yields null and the localized
                // fallback is used; an empty display name also falls back, e.g. "" gives
                // strings.Exhibitors.
                var exhibitorsDisplayName = SelectedEventHelper.Instance.EventInfo?.ExhibitorsDisplayName;
                Title = !string.IsNullOrEmpty(exhibitorsDisplayName) ? exhibitorsDisplayName : strings.Exhibitors;

                // The profile shortcut is only offered to users registered for the selected event.
                if (SelectedEventHelper.Instance.IsUserRegisteredForEvent())
                {
                    ToolbarItems.Add(new ToolbarItem()
                    {
                        Command = new Command(NavigationService.GoToProfile),
                        IconImageSource = StringHelper.PrependFolderNameToUwpImageName("ic_profile_blue.png"),
                        Order = ToolbarItemOrder.Primary,
                        Priority = 0,
                    });
                }

                // The home shortcut is always added, after the profile item when there is one.
                ToolbarItems.Add(new ToolbarItem()
                {
                    Command = new Command(NavigationService.GoToEventDashboardPage),
                    IconImageSource = StringHelper.PrependFolderNameToUwpImageName("ic_home_blue.png")
                });
            }
            catch (Exception e)
            {
                // If InitializeComponent or view model creation throws here, _viewModel stays
                // null, and the handlers' accesses then throw and are logged by their own catch
                // blocks.
                e.LogException();
            }
        }

        private void OnShowSearchBarIconTapped(object sender, EventArgs args)
        {
            try
            {
                // Flips the flag stored on the view model, so repeated taps alternate between
                // shown and hidden.
                _viewModel.ShowSearchBar = !_viewModel.ShowSearchBar;
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        private void OnFavoriteFilterIconTapped(object sender, EventArgs args)
        {
            try
            {
                _viewModel.IsFavoriteFilterApplied = !_viewModel.IsFavoriteFilterApplied;
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        private void OnFavoriteTappedCommand(object sender, EventArgs e)
        {
            try
            {
                // Only an ImageButton carrying an EventExhibitorSummaryViewModel as
                // CommandParameter is acted on; any other sender is ignored.
                if (!(sender is ImageButton image))
                {
                    return;
                }

                if (!(image.CommandParameter is EventExhibitorSummaryViewModel exhibitorSummary))
                {
                    return;
                }

                // The row item is updated first, then the view model gets the same new value, e.g.
                // IsFavorite false becomes true and true is passed along with the ExhibitorId.
                var isFavorite = !exhibitorSummary.IsFavorite;
                exhibitorSummary.IsFavorite = isFavorite;

                _viewModel.ToggleExhibitorIsFavorite(exhibitorSummary.ExhibitorId, isFavorite);
            }
            catch (Exception exception)
            {
                exception.LogException();
            }
        }

        protected override async void OnAppearing()
        {
            try
            {
                base.OnAppearing();

                // Guard so that coming back to the page does not fetch the list again once it is
                // loaded.
                if (_viewModel.IsLoaded)
                {
                    return;
                }

                // OnAppearing is async void, so a failure from the awaited GetData is only handled
                // by the catch below.
                await _viewModel.GetData();
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }
    }
}
