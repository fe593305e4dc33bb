using System;
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Meetings;
using Dalladex.Fentevik.Guide.PCL.Views.Shared;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalladex.Fentevik.Guide.PCL.Views.Event.Meetings
{
    public partial class MeetingDetailsPage : BaseContentPage
    {
        private readonly MeetingDetailsViewModel _viewModel;

        public MeetingDetailsPage()
        {
            try
            {
                InitializeComponent();

                _viewModel = new MeetingDetailsViewModel();
                _viewModel.ShowErrorMessageEvent += OnShowErrorMessage;
                _viewModel.GetData();

                BindingContext = _viewModel;

                if ( SelectedEventHelper.Instance.IsUserRegisteredForEvent() )
                {
                    ToolbarItems.Add(
                        new ToolbarItem
                        {
                            Order = ToolbarItemOrder.Secondary,
                            Priority = 0,
                            Command = new Command( NavigationService.GoToProfile ),
                            IconImageSource = StringHelper.PrependFolderNameToUwpImageName( "ic_profile_blue.png" )
                        }
                    );
                }

                ToolbarItems.Add(
                    new ToolbarItem
                    {
                        Command = new Command( NavigationService.GoToEventDashboardPage ),
                        IconImageSource = StringHelper.PrependFolderNameToUwpImageName( "ic_home_blue.png" )
                    }
                );
            }
            catch ( Exception e )
            {
                e.LogException();
            }
        }

        private void AttendeeListItem_OnTapped( object sender, EventArgs eventArgs )
        {
            var attendee = ( eventArgs as TappedEventArgs )?.Parameter as AttendeeForMeetingViewModel;
            if ( attendee == null )
            {
                return;
            }

            _viewModel.GoToSelectedAttendee( attendee );
        }
    }
}
