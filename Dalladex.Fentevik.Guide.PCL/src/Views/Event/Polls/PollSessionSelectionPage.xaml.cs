/*
 * Lists sessions so the user can pick one, then moves on to whichever page the nextPage value
 * given to the constructor selects. The page creates a PollSessionSelectionViewModel around that
 * value, binds to it, forwards its error event to the base page, and asks it for data each time
 * the page appears. A tapped row is passed to the view model, and the list selection is then
 * cleared.
 */
using Dalladex.Fentevik.Guide.PCL.Views.Shared;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using NavigationService = Dalladex.Fentevik.Guide.PCL.NavigationService;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Polls;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Sessions;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.Helpers;

namespace Dalladex.Fentevik.Guide.PCL.Views.Event.Polls
{
    public partial class PollSessionSelectionPage : BaseContentPage
    {
        private readonly PollSessionSelectionViewModel _viewModel;
        /// <summary>
        /// Unlike the constructor's later handlers, this setup has no try block, so any failure
        /// here propagates to whoever creates the page.
        /// </summary>
        public PollSessionSelectionPage(NavigationService.PollSessionSelectionNextPage nextPage)
        {
            this.InitializeComponent();
            this._viewModel = new PollSessionSelectionViewModel(nextPage);
            this._viewModel.ShowErrorMessageEvent += OnShowErrorMessage;
            this.BindingContext = this._viewModel;
            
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

        protected override void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                this._viewModel.GetData();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                // A row that is not a SessionListItemViewModel becomes null, and that null is
                // still passed to GoToNextPage.
                var item = e.Item as SessionListItemViewModel;

                this._viewModel.GoToNextPage(item);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            finally
            {
                // This runs even when navigation throws, and resetting SelectedItem removes the
                // highlight from the tapped row.
                var listView = (ListView)sender;
                listView.SelectedItem = null;
            }

        }
    }
}
