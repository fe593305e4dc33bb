/*
 * Shows one conversation with a recipient identified by email, sends new messages and polls for
 * newer ones. GetData does a full load and records the highest message id shown. LoadNewMessages
 * then asks the server only for messages after that id, appends the ones not already listed and
 * moves the id forward. A single StoppableTimer drives RefreshMessages every five seconds, and
 * each tick re-arms the timer unless StopTimer set _pollingStopped in the meantime. SendMessage
 * posts through the API and then pulls new messages at once. Polling continues until StopTimer is
 * called.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Dalladex.Fentevik.Api.Models;
using Dalladex.Fentevik.Api.Models.Guide;
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.LocalizedResources;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Event.AttendeeList;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Shared;
using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Messages
{
    /// <summary>
    /// One conversation between the signed-in attendee and another attendee of the selected event.
    /// After the full load it asks every five seconds for messages newer than the last one shown.
    /// </summary>
    public class ConversationDetailViewModel : BaseViewModel
    {
        private readonly string _recipientEmail;
        private readonly AttendeeListItemViewModel _recipient;
        private ObservableCollection<MessageViewCellModel> _messageHistory = new ObservableCollection<MessageViewCellModel>();
        private string _newMessageText;
        private string _recipientName;
        /// <summary>
        /// The highest message id in MessageHistory. It is null until a load finds messages and is
        /// passed to the API as the point after which to return messages.
        /// </summary>
        private int? _lastMessageId;
        private StoppableTimer _refreshMessagesTimer;
        /// <summary>
        /// Set by StopTimer and cleared by RestartTimer. A tick that finishes after StopTimer reads
        /// it and does not re-arm.
        /// </summary>
        private bool _pollingStopped;

        public delegate void ConversationChangedEventHandler();
        public delegate void NewMessageAddedToConversationEventHandler();

        /// <summary>
        /// Raised after a full load, so the page can scroll to the first unread message.
        /// </summary>
        public event ConversationChangedEventHandler ConversationChangedEvent;

        /// <summary>
        /// Raised when newer messages were appended, so the page can scroll to the latest one.
        /// </summary>
        public event NewMessageAddedToConversationEventHandler NewMessageAddedToConversationEvent;

        public ObservableCollection<MessageViewCellModel> MessageHistory
        {
            get => _messageHistory;
            set => SetProperty(ref _messageHistory, value);
        }

        public string NewMessageText
        {
            get => _newMessageText;
            set => SetProperty(ref _newMessageText, value);
        }

        public string RecipientName
        {
            get => _recipientName;
            set => SetProperty(ref _recipientName, value);
        }

        public ICommand SendMessageCommand { get; }
        public ICommand ShowUserProfileCommand { get; }

        public ConversationDetailViewModel(string recipientEmail)
        {
            _recipientEmail = recipientEmail;

            // Name and photo come from the event attendee list, as on the conversation list.
            _recipient = SelectedEventHelper.Instance.AttendeeList?.FirstOrDefault(a => string.Equals(a.Email, recipientEmail, StringComparison.InvariantCultureIgnoreCase));
            // Falls back to the email when no attendee matches, so the header shows the raw
            // address.
            RecipientName = _recipient == null ? recipientEmail : _recipient.FullNameString;

            SendMessageCommand = new Command(SendMessage);
            ShowUserProfileCommand = new Command(() =>
            {
                // Without a matching attendee, tapping the profile does nothing.
                if (_recipient != null)
                {
                    NavigationService.GoToEventAttendeeDetailPage(_recipient);
                }
            });
        }

        /// <summary>
        /// Full reload of the conversation; polling restarts afterwards on every path.
        /// </summary>
        public async void GetData()
        {
            try
            {
                IsBusy = true;
                // Polling pauses during the full load, so no tick can append messages to a list
                // that is about to be replaced.
                StopTimer();

                if (!SettingsHelper.Instance.IsUserSignedIn())
                {
                    ShowErrorMessage(strings.LogInRequired, strings.LogInRequiredToAccessMessagesMessage);
                    return;
                }

                // A null after-id asks for the whole conversation.
                var apiResult = await Task.Run(() => GuideApiClient.GetMessagesForConversation(_recipientEmail, null));
                if (apiResult == null || apiResult.ResultCode != ResultCodes.Success)
                {
                    GeneralErrorApiResultHandle(apiResult?.ResultCode);
                    return;
                }

                MessageHistory = ConvertModelHelper.ConvertApiMessageModelsToViewModels(apiResult.Data?.Messages, _recipient?.PhotoUri);
                // Uses Max instead of the last item, so list order does not matter; ids 12, 15, 14
                // give 15.
                _lastMessageId = MessageHistory.Count > 0 ? MessageHistory.Max(m => m.MessageId) : (int?)null;
                IsLoaded = true;

                ConversationChangedEvent?.Invoke();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            finally
            {
                IsBusy = false;
                // Sits in finally, so polling resumes after a sign-in failure, an API error or an
                // exception as well as after success.
                RestartTimer();
            }
        }

        public void StopTimer()
        {
            try
            {
                _pollingStopped = true;
                _refreshMessagesTimer?.Stop();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Blank text is not sent; the text is cleared only once the server took the message.
        /// </summary>
        private async void SendMessage()
        {
            try
            {
                // Surrounding whitespace is trimmed, so "  hi " sends "hi", and whitespace-only
                // text sends nothing.
                var messageText = NewMessageText?.Trim();
                if (string.IsNullOrEmpty(messageText))
                {
                    return;
                }

                IsBusy = true;
                var messageToSend = new MessageModel
                {
                    MessageText = messageText,
                    RecipientEmail = _recipientEmail,
                    RecipientUserId = _recipient?.UserId ?? 0,
                    IsOutgoingMessage = true
                };

                var apiResult = await Task.Run(() => GuideApiClient.SendMessage(messageToSend));
                // The send needs both a success code and Data true. Otherwise the text is kept so
                // the user can retry.
                if (apiResult == null || apiResult.ResultCode != ResultCodes.Success || !apiResult.Data)
                {
                    GeneralErrorApiResultHandle(apiResult?.ResultCode);
                    return;
                }

                NewMessageText = string.Empty;
                // Fetches at once, so the sent message appears without waiting for the next tick.
                // Exceptions from this call land in the catch below.
                await LoadNewMessages();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Appends the messages newer than the last one shown; failures are left for the next tick.
        /// </summary>
        private async Task LoadNewMessages()
        {
            // Has no try of its own, so exceptions reach the callers' catch blocks.
            var apiResult = await Task.Run(() => GuideApiClient.GetMessagesForConversation(_recipientEmail, _lastMessageId));
            if (apiResult?.Data?.Messages == null || apiResult.ResultCode != ResultCodes.Success)
            {
                return;
            }

            // Messages whose id is already in MessageHistory are skipped, so one appended by
            // another fetch is not added twice.
            var newMessages = ConvertModelHelper.ConvertApiMessageModelsToViewModels(apiResult.Data.Messages, _recipient?.PhotoUri)
                .Where(m => MessageHistory.All(shown => shown.MessageId != m.MessageId)).ToList();
            if (newMessages.Count == 0)
            {
                return;
            }

            foreach (var message in newMessages)
            {
                MessageHistory.Add(message);
            }

            // Recomputed over the whole list, so the next request starts after the newest message
            // shown.
            _lastMessageId = MessageHistory.Max(m => m.MessageId);
            NewMessageAddedToConversationEvent?.Invoke();
        }

        private async void RefreshMessages()
        {
            try
            {
                await LoadNewMessages();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            finally
            {
                // Every tick ends by re-arming the timer unless StopTimer ran during the fetch.
                if (!_pollingStopped)
                    RestartTimer();
            }
        }

        /// <summary>
        /// One timer is reused, so repeated calls never stack several pollers.
        /// </summary>
        private void RestartTimer()
        {
            try
            {
                _pollingStopped = false;
                // The timer is created only on first use, and later calls stop and start that same
                // instance.
                _refreshMessagesTimer?.Stop();
                if (_refreshMessagesTimer == null)
                {
                    _refreshMessagesTimer = new StoppableTimer(TimeSpan.FromMilliseconds(5000), RefreshMessages);
                }

                _refreshMessagesTimer.Start();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
