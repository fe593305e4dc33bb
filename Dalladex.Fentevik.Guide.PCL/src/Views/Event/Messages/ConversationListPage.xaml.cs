/*
 * Code-behind for a Xamarin.Forms page that lists message conversations. The constructor creates a
 * ConversationListViewModel, subscribes to its error event and makes it the binding context.
 * OnAppearing asks it to load data and OnDisappearing stops its conversation list timer. Tapping a
 * conversation, or picking an attendee from the popup opened by the add icon, both open a
 * conversation through ConversationListViewModel.GoToConversation with a recipient email. Every
 * handler catches and logs exceptions instead of letting them escape.
 */
using System;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.LocalizedResources;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Event.AttendeeList;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Messages;
using Dalladex.Fentevik.Guide.PCL.Views.Event.Shared;
using Dalladex.Fentevik.Guide.PCL.Views.Shared;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Dalladex.Fentevik.Guide.PCL.Helpers;

namespace Dalladex.Fentevik.Guide.PCL.Views.Event.Messages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConversationListPage : BaseContentPage
    {
        /// <summary>
        /// Assigned only in the constructor and then used by the lifecycle overrides.
        /// </summary>
        private readonly ConversationListViewModel _viewModel;

        public ConversationListPage()
        {
            try
            {
                InitializeComponent();
                _viewModel = new ConversationListViewModel();
                _viewModel.ShowErrorMessageEvent += OnShowErrorMessage;
                BindingContext = _viewModel;

                // The profile item appears only for users registered for the selected event, while
                // the dashboard item below is always added. Priority 0 puts the profile item ahead
                // of it in the secondary menu.
                if (SelectedEventHelper.Instance.IsUserRegisteredForEvent())
                {
                    ToolbarItems.Add(new ToolbarItem
                    {
                        Order = ToolbarItemOrder.Secondary,
                        Priority = 0,
                        Command = new Command(NavigationService.GoToProfile),
                        IconImageSource = StringHelper.PrependFolderNameToUwpImageName("ic_profile_blue.png")
                    });
                }

                ToolbarItems.Add(new ToolbarItem
                {
                    Order = ToolbarItemOrder.Secondary,
                    Priority = 1,
                    Command = new Command(NavigationService.GoToEventDashboardPage),
                    IconImageSource = StringHelper.PrependFolderNameToUwpImageName("ic_home_blue.png")
                });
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
                // Runs on every appearance, so the list is refreshed each time the user returns to
                // the page.
                _viewModel.GetData();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        protected override void OnDisappearing()
        {
            try
            {
                // Stops the view model's timer while the page is hidden.
                _viewModel.StopConversationListTimer();
                base.OnDisappearing();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void OnConversationTapped(object sender, EventArgs eventArgs)
        {
            try
            {
                // The tapped element's parameter must be a UserConversationSummaryViewModel, and
                // any other parameter or event argument type is silently ignored.
                if ((eventArgs as TappedEventArgs)?.Parameter is UserConversationSummaryViewModel conversation)
                {
                    ConversationListViewModel.GoToConversation(conversation.RecipientEmail);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private async void OnAddNewConversationIconTapped(object sender, EventArgs e)
        {
            try
            {
                // The popup's callback opens a conversation with the email of the attendee the
                // user chose.
                AttendeeSelectionPopupPage selectAttendeePopupPage = new AttendeeSelectionPopupPage
                {
                    OnAttendeeSelected = (AttendeeListItemViewModel attendeeListItemViewModel) => { ConversationListViewModel.GoToConversation(attendeeListItemViewModel.Email); }
                };

                await Navigation.PushPopupAsync(selectAttendeePopupPage);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void OnAddNewConversationIconDisabledTapped(object sender, EventArgs e)
        {
            try
            {
                // The returned task is not awaited, so the handler returns while the alert is
                // still shown.
                DisplayAlert(
                    title: strings.EventEndedTitle,
                    message: strings.EventEndedMessagesDescription,
                    cancel: strings.Ok);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
