/*
 * Shows the polls for one session, identified by the id and title passed in, through a
 * PollListViewModel that this page creates and binds to. The view model's error event is forwarded
 * to the base page's OnShowErrorMessage. Data is requested from the view model every time the page
 * appears. A tapped poll is handed to the view model for navigation.
 */
using Dalladex.Fentevik.Api.Models;
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Polls;
using Dalladex.Fentevik.Guide.PCL.Views.Shared;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalladex.Fentevik.Guide.PCL.Views.Event.Polls
{
    public partial class PollListPage : BaseContentPage
    {
        private readonly PollListViewModel _viewModel;
        public PollListPage(int selectedSessionId, string selectedSessionTitle)
        {
            try
            {
                this.InitializeComponent();
                this._viewModel = new PollListViewModel(selectedSessionId, selectedSessionTitle);
                this._viewModel.ShowErrorMessageEvent += OnShowErrorMessage;
                this.BindingContext = this._viewModel;

                // The profile shortcut is placed in the secondary toolbar only for users
                // registered for the selected event, while the home shortcut below is added in
                // every case.
                if (SelectedEventHelper.Instance.IsUserRegisteredForEvent())
                {
                    this.ToolbarItems.Add(new ToolbarItem
                    {
                        Command = new Command(NavigationService.GoToProfile),
                        IconImageSource = StringHelper.PrependFolderNameToUwpImageName("ic_profile_blue.png"),
                        Order = ToolbarItemOrder.Secondary,
                        Priority = 0
                    });
                }

                this.ToolbarItems.Add(new ToolbarItem
                {
                    Command = new Command(NavigationService.GoToEventDashboardPage),
                    IconImageSource = StringHelper.PrependFolderNameToUwpImageName("ic_home_blue.png")
                });
            }
            catch (Exception ex)
            {
                // Construction failures are logged rather than rethrown, so the page is still
                // created even if setup stopped part way.
                ex.LogException();
            }
        }

        private void OnPollTapped(object sender, EventArgs e)
        {
            try
            {
                // The tap carries the poll as its parameter; anything that is not a
                // PollSummaryViewModel becomes null and the tap is ignored.
                var item = (e as TappedEventArgs)?.Parameter as PollSummaryViewModel;
                if (item == null)
                {
                    return;
                }

                PollListViewModel.GoToSelectedItem(item);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        protected override void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                // This runs on every appearance, including a return from a poll page, so the list
                // is requested again each time the page comes back into view.
                this._viewModel.GetData();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
