/*
 * Shows one attendee. The view model is built from the tapped list item, asked for its data and
 * bound. The toolbar gets a profile item only for users registered for the selected event, and a
 * dashboard item in every case. The button handlers pass the view model's Email to navigation to
 * open a conversation or add a meeting. A tapped session row runs that session's own details
 * command. Each handler logs any exception instead of letting it escape.
 */
using System;
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Event.AttendeeList;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Attendee;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Sessions;
using Dalladex.Fentevik.Guide.PCL.Views.Shared;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalladex.Fentevik.Guide.PCL.Views.Event.Attendee
{

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Attendee : BaseContentPage
    {
        readonly AttendeeViewModel _viewModel;

        public Attendee(AttendeeListItemViewModel attendeeListItemViewModel)
        {
            InitializeComponent();
            _viewModel = new AttendeeViewModel(attendeeListItemViewModel);
            _viewModel.ShowErrorMessageEvent += OnShowErrorMessage;

            _viewModel.GetData();
            BindingContext = _viewModel;

            // The profile entry uses Secondary order, so it goes to the secondary toolbar area,
            // and it is only added when the user is registered for the selected event.
            if (SelectedEventHelper.Instance.IsUserRegisteredForEvent())
                ToolbarItems.Add(new ToolbarItem
                {
                    Command = new Command(NavigationService.GoToProfile),
                    Priority = 0,
                    Order = ToolbarItemOrder.Secondary,
                    IconImageSource = StringHelper.PrependFolderNameToUwpImageName("ic_profile_blue.png")
                });

            ToolbarItems.Add(new ToolbarItem
            {
                Command = new Command(NavigationService.GoToEventDashboardPage),
                IconImageSource = StringHelper.PrependFolderNameToUwpImageName("ic_home_blue.png")
            });
        }

        private void SendMessageButton_OnClicked(object sender, EventArgs e)
        {
            try
            {
                // Email selects the attendee the conversation is opened with; if navigation
                // throws, the error is only logged and the user stays on this page.
                NavigationService.GoToConversationDetailPage(_viewModel.Email);
            }
            catch (Exception exception)
            {
                exception.LogException();
            }
        }

        private void AddMeetingButton_OnClicked(object sender, EventArgs e)
        {
            try
            {
                // Same pattern as the message button, but it opens the meeting form for this
                // attendee's email.
                NavigationService.GoToAddMeeting(_viewModel.Email);
            }
            catch (Exception exception)
            {
                exception.LogException();
            }
        }

        void SessionListItem_OnTapped(object sender, EventArgs eventArgs)
        {
            try
            {
                // A tap whose args are not TappedEventArgs, or whose parameter is not a session
                // item, yields null and is ignored.
                var parameter = (eventArgs as TappedEventArgs)?.Parameter as SessionListItemViewModel;
                if (parameter == null)
                    return;

                parameter.ShowSessionDetailsCommand.Execute(null);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

    }
}
