/*
 * Shows the selected event's speaker list. The constructor sets a SpeakerListViewModel as binding
 * context, titles the page and adds toolbar shortcuts, and the first appearance loads the data.
 * The tap handlers flip flags or favorites on that same view model, and each handler logs its
 * exceptions instead of letting them escape.
 */
using System;
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.LocalizedResources;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Speakers;
using Dalladex.Fentevik.Guide.PCL.Views.Shared;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalladex.Fentevik.Guide.PCL.Views.Event.Speakers
{
    public partial class SpeakerListPage : BaseContentPage
    {
        private readonly SpeakerListViewModel _viewModel;

        public SpeakerListPage()
        {
            try
            {
                InitializeComponent();
                _viewModel = new SpeakerListViewModel();
                _viewModel.ShowErrorMessageEvent += OnShowErrorMessage;
                BindingContext = _viewModel;
                string speakerDisplayName = SelectedEventHelper.Instance.EventInfo?.SpeakersDisplayName;
                // The selected event's own label for speakers is used first. When the event info
                // is missing or the label is null or empty, the localized default is used instead.
                Title = !string.IsNullOrEmpty(speakerDisplayName) ? speakerDisplayName : strings.Speakers;

                // Only users registered for the selected event get the profile shortcut; the home
                // item below is added in every case.
                if (SelectedEventHelper.Instance.IsUserRegisteredForEvent())
                {
                    ToolbarItems.Add(new ToolbarItem
                    {
                        Order = ToolbarItemOrder.Primary,
                        Priority = 0,
                        Command = new Command(NavigationService.GoToProfile),
                        IconImageSource = StringHelper.PrependFolderNameToUwpImageName("ic_profile_blue.png")
                    });
                }


                ToolbarItems.Add(new ToolbarItem
                {
                    Command = new Command(NavigationService.GoToEventDashboardPage),
                    IconImageSource = StringHelper.PrependFolderNameToUwpImageName("ic_home_blue.png"),
                });
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        private void OnShowSearchBarIconTapped(object sender, EventArgs args)
        {
            try
            {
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
                // Only an ImageButton whose CommandParameter is a speaker summary is handled; any
                // other sender or parameter is silently ignored.
                var uwpIcon = sender as ImageButton;
                if (uwpIcon == null)
                {
                    return;
                }
                var speaker = uwpIcon.CommandParameter as EventSpeakerSummaryViewModel;
                if (speaker == null)
                {
                    return;
                }
                // The row's flag is flipped first so its icon changes at once, then the same new
                // value is passed to the view model with the speaker's id.
                var isFavorite = !speaker.IsFavorite;
                speaker.IsFavorite = isFavorite;
                _viewModel.ToggleSpeakerIsFavorite(speaker.EventSpeakerId, isFavorite);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        protected override async void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                // The load runs only while IsLoaded is false, so later appearances skip it once
                // the view model reports it is loaded.
                if (!_viewModel.IsLoaded)
                {
                    // Awaited inside the try, so a failure during the load is caught and logged
                    // even though OnAppearing is async void.
                    await _viewModel.GetData();
                }
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }
    }
}
