using System;
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Polls;
using Dalladex.Fentevik.Guide.PCL.Views.Shared;
using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.Views.Event.Polls
{
    public partial class ModeratorPollListPage : BaseContentPage
    {
        #region Private Properties

        // The ViewModel.
        private readonly ModeratorPollListViewModel _viewModel;

        #endregion

        #region Public Methods

        /// <summary>
        /// The default constructor.
        /// </summary>
        /// <param name="selectedSessionId">Int. The ID of the currently selected session.</param>
        /// <param name="selectedSessionTitle">String. The title of the currently selected session.</param>
        public ModeratorPollListPage(int selectedSessionId, string selectedSessionTitle)
        {
            // Failures here are only logged; if the ViewModel is not created, the later handlers
            // that use _viewModel throw and are logged as well.
            try
            {
                InitializeComponent();

                // Create an instance of the ViewModel and set it to the Binding Context.
                _viewModel = new ModeratorPollListViewModel(selectedSessionId, selectedSessionTitle);
                // Handle a ShowErrorMessage event so any error message within the ViewModel can be shown to the user.
                _viewModel.ShowErrorMessageEvent += OnShowErrorMessage;
                BindingContext = _viewModel;

                // Add the user profile button to the toolbar if the user is registered for this event.
                if (SelectedEventHelper.Instance.IsUserRegisteredForEvent())
                {
                    ToolbarItems.Add(new ToolbarItem { Order = ToolbarItemOrder.Primary, Priority = 0, Command = new Command(NavigationService.GoToProfile), IconImageSource = StringHelper.PrependFolderNameToUwpImageName("ic_profile_blue.png") });
                }

                // Add the home button to the toolbar regardless of whether or not a user is registered for this event.
                ToolbarItems.Add(new ToolbarItem { Command = new Command(NavigationService.GoToEventDashboardPage), IconImageSource = StringHelper.PrependFolderNameToUwpImageName("ic_home_blue.png") });
            }
            catch (Exception e) { e.LogException(); }
        }

        #endregion

        #region Handlers

        /// <summary>
        /// Called when the page is about to be displayed.
        /// </summary>
        protected override void OnAppearing()
        {
            try
            {
                // This runs each time the page appears, so the poll list is fetched again when
                // coming back from the new-poll page or from a viewed poll.
                base.OnAppearing();

                // Get the poll data.
                _viewModel.GetData();
            }
            catch (Exception e) { e.LogException(); }
        }

        /// <summary>
        /// Called when the user wants to add a new poll.
        /// </summary>
        /// <param name="sender">Object. The object being handled.</param>
        /// <param name="e">EventArgs. The event args from the event.</param>
        private void OnAddNewPollTapped(object sender, EventArgs e)
        {
            try
            {
                // Passes the session on so the new poll is made for the same session.
                NavigationService.GoToNewPollPage(_viewModel.SelectedSessionId, _viewModel.SelectedSessionTitle);
            }
            catch (Exception ex) { ex.LogException(); }
        }

        /// <summary>
        /// Called when the user wants to post a poll.
        /// </summary>
        /// <param name="sender">Object. The object being handled.</param>
        /// <param name="e">EventArgs. The event args from the event.</param>
        private async void OnPostPollTapped(object sender, EventArgs e)
        {
            // As an async void handler, an exception here cannot reach the caller, so the try must
            // enclose the await and everything after it.
            try
            {
                // Any sender that is not a Button yields null here, and nothing is posted.
                var selectedItem = (sender as Button)?.CommandParameter;

                // The && short-circuits, so the confirmation is shown only for a poll item, and
                // PostPoll runs only when the user picks Post, which makes DisplayAlert return
                // true.
                if (selectedItem is PollSummaryViewModel pollSummaryViewModel && await DisplayAlert(LocalizedResources.strings.PostPoll,
                    LocalizedResources.strings.PostPollConfirmationMessage,
                    LocalizedResources.strings.Post,
                    LocalizedResources.strings.Cancel))
                {
                    _viewModel.PostPoll(pollSummaryViewModel);
                }
            }
            catch (Exception ex) { ex.LogException(); }
        }

        /// <summary>
        /// Called when a poll has been tapped to view it.
        /// </summary>
        /// <param name="sender">Object. The object being handled.</param>
        /// <param name="e">EventArgs. The event args from the event.</param>
        private void OnPollTapped(object sender, EventArgs e)
        {
            try
            {
                // Taps whose parameter is not a PollSummaryViewModel are ignored.
                if ((e as TappedEventArgs)?.Parameter is PollSummaryViewModel pollSummaryViewModel)
                {
                    ModeratorPollListViewModel.GoToSelectedItem(pollSummaryViewModel);
                }
            }
            catch (Exception ex) { ex.LogException(); }
        }

        #endregion
    }
}
