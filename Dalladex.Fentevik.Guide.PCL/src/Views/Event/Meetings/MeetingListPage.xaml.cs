using System;
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.LocalizedResources;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Meetings;
using Dalladex.Fentevik.Guide.PCL.Views.Shared;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalladex.Fentevik.Guide.PCL.Views.Event.Meetings
{
    public partial class MeetingListPage : BaseContentPage
    {
        private readonly MeetingListViewModel _viewModel;

        public MeetingListPage()
        {
            try
            {
                InitializeComponent();

                _viewModel = new MeetingListViewModel();
                _viewModel.ShowErrorMessageEvent += OnShowErrorMessage;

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

        protected override void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                _viewModel.GetData();
            }
            catch ( Exception e )
            {
                e.LogException();
            }
        }

        private void OnItemTapped( object sender, ItemTappedEventArgs e )
        {
            try
            {
                var selectedItem = e.Item as MeetingListItemViewModel;
                if ( selectedItem == null )
                {
                    return;
                }

                _viewModel.GoToSelectedItem( selectedItem );
            }
            catch ( Exception ex )
            {
                ex.LogException();
            }
        }

        private void OnAddMeetingIconTapped( object sender, EventArgs args )
        {
            try
            {
                NavigationService.GoToAddMeeting( null );
            }
            catch ( Exception e )
            {
                e.LogException();
            }
        }

        private void OnDisabledAddMeetingIconTapped( object sender, EventArgs e )
        {
            try
            {
                DisplayAlert(
                    strings.EventEndedTitle,
                    strings.EventEndedMeetingsDescription,
                    strings.Ok
                );
            }
            catch ( Exception ex )
            {
                ex.LogException();
            }
        }
    }
}
