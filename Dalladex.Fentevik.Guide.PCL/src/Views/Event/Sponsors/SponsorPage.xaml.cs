/*
 * Code-behind for the detail screen of one sponsor, chosen by the event sponsor id passed to the
 * constructor. The constructor creates the SponsorViewModel, starts its data fetch, binds it, and
 * sets the same title and toolbar as the sponsor list. The message and meeting buttons both
 * navigate with the sponsor's Email, taken from the view model.
 */
using System;

using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Sponsors;
using Dalladex.Fentevik.Guide.PCL.Views.Shared;
using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.Views.Event.Sponsors
{
    public partial class SponsorPage : BaseContentPage
    {
        private readonly SponsorViewModel _viewModel;

        public SponsorPage(int eventSponsorId)
        {
            try
            {
                InitializeComponent();

                _viewModel = new SponsorViewModel(eventSponsorId);
                _viewModel.ShowErrorMessageEvent += OnShowErrorMessage;
                // The fetch starts once per page instance, here rather than on each appearance,
                // and binding goes ahead without waiting on it.
                _viewModel.GetData();

                BindingContext = _viewModel;

                var sponsorsDisplayName = SelectedEventHelper.Instance.EventInfo?.SponsorsDisplayName;
                // Uses the localized Sponsors text when there is no event info or when its display
                // name is null or empty.
                Title = !string.IsNullOrEmpty(sponsorsDisplayName) ? sponsorsDisplayName : LocalizedResources.strings.Sponsors;
                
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
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void SendMessageButton_OnClicked(object sender, EventArgs e)
        {
            try
            {
                // Email is read at tap time, so it holds whatever value the view model has when
                // the button is pressed.
                NavigationService.GoToConversationDetailPage(_viewModel.Email);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void AddMeetingButton_OnClicked(object sender, EventArgs e)
        {
            try
            {
                // Passes the same Email to the add-meeting flow.
                NavigationService.GoToAddMeeting(_viewModel.Email);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
