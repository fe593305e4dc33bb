using System;
using System.Linq;
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.LocalizedResources;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Event.AttendeeList;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Meetings;
using Dalladex.Fentevik.Guide.PCL.Views.Event.Shared;
using Dalladex.Fentevik.Guide.PCL.Views.Shared;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalladex.Fentevik.Guide.PCL.Views.Event.Meetings
{
    public partial class AddMeetingPage : BaseContentPage
    {
        private readonly AddMeetingViewModel _viewModel;

        public AddMeetingPage( string attendeeEmail = null )
        {
            try
            {
                InitializeComponent();

                _viewModel = new AddMeetingViewModel( attendeeEmail );
                _viewModel.ShowErrorMessageEvent += OnShowErrorMessage;
                _viewModel.ScrollToTopEvent += OnScrollToTopEvent;
                _viewModel.ScrollToEndEvent += OnScrollToEndEvent;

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

        private void OnScrollToTopEvent( object sender, EventArgs e )
        {
            try
            {
                AddMeetingPageScrollView.ScrollToAsync( 0, 0, true );
            }
            catch ( Exception ex )
            {
                ex.LogException();
            }
        }

        private void OnScrollToEndEvent( object sender, EventArgs e )
        {
            try
            {
                var lastElement = AddMeetingPageScrollView.Children.LastOrDefault();
                if ( lastElement != null )
                {
                    AddMeetingPageScrollView.ScrollToAsync( lastElement, ScrollToPosition.End, true );
                }
            }
            catch ( Exception ex )
            {
                ex.LogException();
            }
        }

        private async void OnAddParticipantIconTapped( object sender, EventArgs e )
        {
            try
            {
                var attendeeSelectionPage = new AttendeeSelectionPopupPage
                {
                    OnAttendeeSelected = delegate( AttendeeListItemViewModel attendeeListItemViewModel )
                    {
                        _viewModel.AddAttendeeToMeeting( attendeeListItemViewModel );
                    }
                };

                await Navigation.PushPopupAsync( attendeeSelectionPage );
            }
            catch ( Exception ex )
            {
                ex.LogException();
            }
        }

        private async void OnDeleteButtonTapped( object sender, EventArgs e )
        {
            try
            {
                var tappedEventArgs = e as TappedEventArgs;
                if ( tappedEventArgs == null ) return;

                var userEmail = tappedEventArgs.Parameter.ToString();
                if ( string.IsNullOrEmpty( userEmail ) ) return;

                var discardChange = await DisplayAlert(
                    strings.RemoveParticipantTitle,
                    strings.RemoveParticipantMessage,
                    strings.RemoveButtonText,
                    strings.Cancel
                );

                if ( !discardChange ) return;

                _viewModel.RemoveAttendeeFromMeeting( userEmail );
            }
            catch ( Exception ex )
            {
                ex.LogException();
            }
        }

        private void OnDateChanged( object sender, DateChangedEventArgs e )
        {
            try
            {
                if ( _viewModel == null ) return;
                _viewModel.AdjustEndTimeForNewStartDateTime();
            }
            catch ( Exception ex )
            {
                ex.LogException();
            }
        }

        private void OnStartTimeChanged( object sender, System.ComponentModel.PropertyChangedEventArgs args )
        {
            try
            {
                if ( _viewModel == null ) return;
                _viewModel.AdjustEndTimeForNewStartDateTime();
            }
            catch ( Exception ex )
            {
                ex.LogException();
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
