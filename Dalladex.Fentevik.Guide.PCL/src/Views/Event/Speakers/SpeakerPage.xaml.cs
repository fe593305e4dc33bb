/*
 * Displays one speaker's details for the given event person id, using a view model that is bound
 * once and asked for data on every appearance. The constructor also sets the title from the
 * selected event's speaker label and builds the toolbar. The message and meeting buttons pass the
 * speaker's email to navigation, and session taps run the tapped item's own command. Every handler
 * catches and logs its exceptions.
 */
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.LocalizedResources;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Sessions;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Speakers;
using Dalladex.Fentevik.Guide.PCL.Views.Shared;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalladex.Fentevik.Guide.PCL.Views.Event.Speakers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SpeakerPage : BaseContentPage
    {
        private readonly SpeakerViewModel _viewModel;

        /// <summary>
        /// Here eventPersonId is only passed to the view model constructor.
        /// </summary>
        public SpeakerPage(int eventPersonId)
        {
            try
            {
                InitializeComponent();

                _viewModel = new SpeakerViewModel(eventPersonId);
                _viewModel.ShowErrorMessageEvent += OnShowErrorMessage;
                BindingContext = _viewModel;

                var eventSpeaker = SelectedEventHelper.Instance.EventInfo?.SpeakersDisplayName;
                // Falls back to the localized label when there is no event info or its speaker
                // name is null or empty; for example, a null EventInfo makes eventSpeaker null,
                // which gives strings.Speakers.
                Title = !string.IsNullOrEmpty(eventSpeaker) ? eventSpeaker : strings.Speakers;

                // The profile shortcut is added only for registered users, while the home shortcut
                // below is added for everyone.
                if (SelectedEventHelper.Instance.IsUserRegisteredForEvent())
                {
                    ToolbarItems.Add(new ToolbarItem
                    {
                        Command = new Command(NavigationService.GoToProfile),
                        IconImageSource = StringHelper.PrependFolderNameToUwpImageName("ic_profile_blue.png"),
                        Priority = 0,
                        Order = ToolbarItemOrder.Primary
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

        protected override void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                // Called on every appearance with no loaded check, so returning to the page
                // fetches the data again.
                _viewModel.GetData();
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        private void SendMessageButton_OnClicked(object sender, System.EventArgs e)
        {
            try
            {
                // Uses whatever Email the view model holds at the moment of the click; the meeting
                // button below does the same.
                NavigationService.GoToConversationDetailPage(_viewModel.Email);
            }
            catch (Exception exception)
            {
                exception.LogException();
            }
        }
        
        private void AddMeetingButton_OnClicked(object sender, System.EventArgs e)
        {
            try
            {
                NavigationService.GoToAddMeeting(_viewModel.Email);
            }
            catch (Exception exception)
            {
                exception.LogException();
            }
        }
        
        private void SessionListItem_OnTapped(object sender, System.EventArgs eventArgs)
        {
            try
            {
                if ((eventArgs as TappedEventArgs)?.Parameter is SessionListItemViewModel chosenSession)
                {
                    // Opening the session is left to the item's own command, which runs with a
                    // null parameter; taps that carry any other parameter are ignored.
                    chosenSession.ShowSessionDetailsCommand.Execute(null);
                }
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }
    }
}
