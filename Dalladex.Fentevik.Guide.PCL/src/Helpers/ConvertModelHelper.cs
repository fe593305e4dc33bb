/*
 * Converts API data models into the view models that the guide's screens bind to, and turns one
 * meeting view model back into an API model for sending. Nearly every method follows the same
 * shape. A null or empty input yields a new empty collection. Otherwise each model is wrapped by
 * the matching view model constructor, in input order. Any exception is logged and replaced by an
 * empty result rather than a partial one. The meeting and conversation conversions also read the
 * shared SelectedEventHelper.Instance state, so the selected event's info and attendee list must
 * be loaded before they are called.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Dalladex.Fentevik.Api.Models.Guide;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.LocalizedResources;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Event.AttendeeList;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Exhibitors;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Meetings;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Messages;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Notes;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Notifications;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Polls;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Event.GamesAndPrizes;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Questions;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Sessions;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Speakers;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Sponsors;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Surveys;
using Dalladex.Fentevik.Guide.PCL.ViewModel.MyEvents;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Shared;

namespace Dalladex.Fentevik.Guide.PCL.Helpers
{
    /// <summary>
    /// Holds no fields of its own and every method builds new output, so callers may keep or change
    /// what they get back without affecting later calls.
    /// </summary>
    public static class ConvertModelHelper
    {
        /// <summary>
        /// Wraps each event list model in an EventListItemViewModel and keeps the input order, so a
        /// list of three models gives a collection of three view models in the same sequence.
        /// </summary>
        public static ObservableCollection<EventListItemViewModel> ConvertApiEventListItemsToViewModels(List<EventListItemModel> eventListItemModels)
        {
            // The try also covers the view model constructors. If one of them throws, the whole
            // batch is dropped and the caller receives an empty collection, never the items
            // converted before the failure.
            try
            {
                // Null and empty input share one path, so callers can bind the result directly
                // without a null check of their own.
                if (eventListItemModels == null || eventListItemModels.Count <= 0)
                {
                    return new ObservableCollection<EventListItemViewModel>();
                }

                var viewModels = new ObservableCollection<EventListItemViewModel>();
                foreach (var apiEvent in eventListItemModels)
                {
                    viewModels.Add(new EventListItemViewModel(apiEvent));
                }

                return viewModels;
            }
            catch (Exception ex)
            {
                // LogException is the only record of a failure, because the return value alone
                // cannot tell a failed conversion from an empty input.
                ex.LogException();
                return new ObservableCollection<EventListItemViewModel>();
            }
        }

        /// <summary>
        /// Uses the same pattern as the event list conversion, but produces the view model type for
        /// the user's own events list.
        /// </summary>
        public static ObservableCollection<MyEventListItemViewModel> ConvertApiMyEventListItemsToViewModels(List<MyEventListItemModel> myEventListItemModels)
        {
            try
            {
                if (myEventListItemModels == null || myEventListItemModels.Count <= 0)
                {
                    return new ObservableCollection<MyEventListItemViewModel>();
                }

                var viewModels = new ObservableCollection<MyEventListItemViewModel>();
                foreach (var apiEvent in myEventListItemModels)
                {
                    viewModels.Add(new MyEventListItemViewModel(apiEvent));
                }

                return viewModels;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return new ObservableCollection<MyEventListItemViewModel>();
            }
        }

        /// <summary>
        /// Each MeetingModel becomes one MeetingListItemViewModel. Nothing is filtered or sorted
        /// here, so meetings appear in the order the input list holds them.
        /// </summary>
        public static ObservableCollection<MeetingListItemViewModel> ConvertApiMeetingListItemsToViewModels(List<MeetingModel> meetingModels)
        {
            try
            {
                if (meetingModels == null || meetingModels.Count <= 0)
                {
                    return new ObservableCollection<MeetingListItemViewModel>();
                }

                ObservableCollection<MeetingListItemViewModel> viewModels = new ObservableCollection<MeetingListItemViewModel>();
                foreach (MeetingModel apiMeeting in meetingModels)
                {
                    viewModels.Add(new MeetingListItemViewModel(apiMeeting));
                }

                return viewModels;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return new ObservableCollection<MeetingListItemViewModel>();
            }
        }

        /// <summary>
        /// Produces the participant entries for a meeting. ConvertMeetingViewModelToApiModel reads
        /// this same AttendeeForMeetingViewModel type back from MeetingAttendees when it builds a
        /// new meeting.
        /// </summary>
        public static ObservableCollection<AttendeeForMeetingViewModel> ConvertApiUsersForMeetingToViewModels(List<MeetingUserModel> usersForMeeting)
        {
            try
            {
                if (usersForMeeting == null || usersForMeeting.Count <= 0)
                {
                    return new ObservableCollection<AttendeeForMeetingViewModel>();
                }

                var viewModels = new ObservableCollection<AttendeeForMeetingViewModel>();

                foreach (MeetingUserModel apiUserForMeeting in usersForMeeting)
                {
                    var newItem = new AttendeeForMeetingViewModel(apiUserForMeeting);
                    viewModels.Add(newItem);
                }

                return viewModels;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return new ObservableCollection<AttendeeForMeetingViewModel>();
            }
        }

        /// <summary>
        /// Builds the API payload for saving a meeting. With meetingAlreadyExists left at its
        /// default of true, only the scalar fields are filled and MeetingUsers is not assigned
        /// here. Passing false also copies the attendee list. A null view model, or any exception,
        /// gives null, so callers must check the result before using it.
        /// </summary>
        public static MeetingModel ConvertMeetingViewModelToApiModel(MeetingViewModel viewModel, bool meetingAlreadyExists = true)
        {
            try
            {
                if(viewModel == null)
                {
                    return null;
                }

                // EventId comes from the shared selected event, not from the view model, so a
                // missing EventInfo throws and ends in the null return. Each date joins the day
                // part of Date with a time span. For example, a Date of some day at 09:30 plus a
                // StartTime of 14:00 gives that day at 14:00, because .Date first resets the time
                // to midnight. Both ends use the same day, so an EndTime earlier than StartTime
                // yields an EndDate before StartDate.
                MeetingModel apiModel = new MeetingModel
                {
                    MeetingId = viewModel.MeetingId,
                    EventId = SelectedEventHelper.Instance.EventInfo.EventId,
                    Title = viewModel.Title,
                    Location = viewModel.Location,
                    Description = viewModel.Description,
                    StartDate = viewModel.Date.Date + viewModel.StartTime,
                    EndDate = viewModel.Date.Date + viewModel.EndTime
                };

                // On this path the returned model carries no attendee data taken from the view
                // model.
                if (meetingAlreadyExists)
                {
                    return apiModel;
                }

                // A new list is created even when MeetingAttendees is empty, so a meeting with no
                // attendees carries an empty list. If MeetingAttendees itself is null, the foreach
                // throws and the method returns null.
                apiModel.MeetingUsers = new List<MeetingUserModel>();
                foreach (AttendeeForMeetingViewModel attendee in viewModel.MeetingAttendees)
                {
                    // Only UserId and Email are copied for each attendee. Any other attendee
                    // details in the view model are not part of the payload.
                    apiModel.MeetingUsers.Add(new MeetingUserModel
                    {
                        UserId = attendee.UserId,
                        Email = attendee.Email
                    });
                }

                return apiModel;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return null;
            }
        }

        /// <summary>
        /// Declared as an extension on List&lt;EventSessionSummaryModel&gt;, so it can be called as
        /// sessions.ConvertApiEventSessionSummaryToViewModels(). The null check still applies,
        /// because calling an extension method on a null reference does not throw by itself.
        /// </summary>
        public static ObservableCollection<SessionListItemViewModel> ConvertApiEventSessionSummaryToViewModels(this List<EventSessionSummaryModel> apiEventSessions)
        {
            try
            {
                if (apiEventSessions == null || apiEventSessions.Count <= 0)
                {
                    return new ObservableCollection<SessionListItemViewModel>();
                }

                var viewModels = new ObservableCollection<SessionListItemViewModel>();
                foreach (EventSessionSummaryModel apiEventSessionSummary in apiEventSessions)
                {
                    viewModels.Add(new SessionListItemViewModel(apiEventSessionSummary));
                }

                return viewModels;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return new ObservableCollection<SessionListItemViewModel>();
            }
        }

        /// <summary>
        /// Wraps survey list items one to one. A list of five surveys yields five
        /// SurveySummaryViewModel entries, or none at all if any constructor fails.
        /// </summary>
        public static ObservableCollection<SurveySummaryViewModel> ConvertApiEventSurveySummaryToViewModels(List<EventSurveyListItemModel> eventSurveyListItemModels)
        {
            try
            {
                if (eventSurveyListItemModels == null || eventSurveyListItemModels.Count <= 0)
                {
                    return new ObservableCollection<SurveySummaryViewModel>();
                }

                var viewModels = new ObservableCollection<SurveySummaryViewModel>();
                foreach (var apiEventSurvey in eventSurveyListItemModels)
                {
                    viewModels.Add(new SurveySummaryViewModel(apiEventSurvey));
                }

                return viewModels;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return new ObservableCollection<SurveySummaryViewModel>();
            }
        }

        /// <summary>
        /// Speaker summaries are wrapped in input order, with the same empty-on-failure rule as the
        /// other list conversions.
        /// </summary>
        public static ObservableCollection<EventSpeakerSummaryViewModel> ConvertApiEventSpeakerListToViewModels(List<EventSpeakerSummaryModel> apiEventSpeakerList)
        {
            try
            {
                if (apiEventSpeakerList == null || apiEventSpeakerList.Count <= 0)
                {
                    return new ObservableCollection<EventSpeakerSummaryViewModel>();
                }

                var viewModels = new ObservableCollection<EventSpeakerSummaryViewModel>();
                foreach (var apiEventSpeaker in apiEventSpeakerList)
                {
                    viewModels.Add(new EventSpeakerSummaryViewModel(apiEventSpeaker));
                }

                return viewModels;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return new ObservableCollection<EventSpeakerSummaryViewModel>();
            }
        }

        /// <summary>
        /// The conversation conversion reads FirstName, LastName, PhotoUri and Email from entries
        /// of this same view model type held in SelectedEventHelper.Instance.AttendeeList.
        /// </summary>
        public static ObservableCollection<AttendeeListItemViewModel> ConvertApiEventAttendeeListToViewModel(List<EventAttendeeListItemModel> eventAttendeeList)
        {
            try
            {
                if (eventAttendeeList == null || eventAttendeeList.Count <= 0)
                {
                    return new ObservableCollection<AttendeeListItemViewModel>();
                }

                var viewModels = new ObservableCollection<AttendeeListItemViewModel>();
                foreach (var apiEventAttendee in eventAttendeeList)
                {
                    viewModels.Add(new AttendeeListItemViewModel(apiEventAttendee));
                }

                return viewModels;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return new ObservableCollection<AttendeeListItemViewModel>();
            }
        }

        /// <summary>
        /// Exhibitor summaries are converted one to one, and their order is preserved.
        /// </summary>
        public static ObservableCollection<EventExhibitorSummaryViewModel> ConvertApiEventExhibitorListToViewModels(List<EventExhibitorSummaryModel> apiEventExhibitorList)
        {
            try
            {
                if (apiEventExhibitorList == null || apiEventExhibitorList.Count <= 0)
                {
                    return new ObservableCollection<EventExhibitorSummaryViewModel>();
                }

                var viewModels = new ObservableCollection<EventExhibitorSummaryViewModel>();
                foreach (var apiEventExhibitor in apiEventExhibitorList)
                {
                    viewModels.Add(new EventExhibitorSummaryViewModel(apiEventExhibitor));
                }

                return viewModels;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return new ObservableCollection<EventExhibitorSummaryViewModel>();
            }
        }

        /// <summary>
        /// Sponsor summaries are converted one to one. A failure in any item returns an empty
        /// collection, not the sponsors converted so far.
        /// </summary>
        public static ObservableCollection<EventSponsorSummaryViewModel> ConvertApiEventSponsorListToViewModels(List<EventSponsorSummaryModel> apiEventSponsorList)
        {
            try
            {
                if (apiEventSponsorList == null || apiEventSponsorList.Count <= 0)
                {
                    return new ObservableCollection<EventSponsorSummaryViewModel>();
                }

                var viewModels = new ObservableCollection<EventSponsorSummaryViewModel>();
                foreach (var apiEventSponsor in apiEventSponsorList)
                {
                    viewModels.Add(new EventSponsorSummaryViewModel(apiEventSponsor));
                }

                return viewModels;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return new ObservableCollection<EventSponsorSummaryViewModel>();
            }
        }

        /// <summary>
        /// Also an extension method, on List&lt;PollSummaryModel&gt;. Calling it on a null list
        /// returns an empty collection instead of throwing.
        /// </summary>
        public static ObservableCollection<PollSummaryViewModel> ConvertApiPollListToViewModels(this List<PollSummaryModel> apiPollList)
        {
            try
            {
                if (apiPollList == null || apiPollList.Count <= 0)
                {
                    return new ObservableCollection<PollSummaryViewModel>();
                }

                var viewModels = new ObservableCollection<PollSummaryViewModel>();
                foreach (var apiPoll in apiPollList)
                {
                    viewModels.Add(new PollSummaryViewModel(apiPoll));
                }

                return viewModels;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return new ObservableCollection<PollSummaryViewModel>();
            }
        }

        /// <summary>
        /// Questions for a session's detail become list items in the order they are given. Nothing
        /// here sorts them.
        /// </summary>
        public static ObservableCollection<QuestionListItemViewModel> ConvertApiQuestionsListToViewModels(List<QuestionForSessionDetailModel> apiQuestionsList)
        {
            try
            {
                if (apiQuestionsList == null || apiQuestionsList.Count <= 0)
                {
                    return new ObservableCollection<QuestionListItemViewModel>();
                }

                var viewModels = new ObservableCollection<QuestionListItemViewModel>();
                foreach (var apiQuestion in apiQuestionsList)
                {
                    viewModels.Add(new QuestionListItemViewModel(apiQuestion));
                }

                return viewModels;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return new ObservableCollection<QuestionListItemViewModel>();
            }
        }

        /// <summary>
        /// Unlike most methods here it returns a plain List, and it may return fewer items than it
        /// receives. Each summary goes through the private helper, which returns null for a null
        /// entry, for a recipient not found among the event's attendees, or for a failed
        /// conversion. For example, four summaries where one recipient is unknown give a list of
        /// three.
        /// </summary>
        public static List<UserConversationSummaryViewModel> ConvertApiUserConversationSummaryModelsToViewModels(List<UserConversationSummaryModel> userConversationSummaryModels)
        {
            try
            {
                if (userConversationSummaryModels == null || userConversationSummaryModels.Count <= 0)
                {
                    return new List<UserConversationSummaryViewModel>();
                }

                var viewModels = new List<UserConversationSummaryViewModel>();
                foreach (var model in userConversationSummaryModels)
                {
                    var viewModel = ConvertApiUserConversationSummaryModelToViewModel(model);
                    // Null results are skipped rather than added, so the returned list never holds
                    // null entries.
                    if (viewModel != null)
                    {
                        viewModels.Add(viewModel);
                    }
                }

                return viewModels;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return new List<UserConversationSummaryViewModel>();
            }
        }

        /// <summary>
        /// recipientPhotoUri is passed unchanged to every message cell, so all cells built in one
        /// call share the same recipient photo value.
        /// </summary>
        public static ObservableCollection<MessageViewCellModel> ConvertApiMessageModelsToViewModels(List<MessageModel> messageModels, string recipientPhotoUri)
        {
            try
            {
                if (messageModels == null || messageModels.Count <= 0)
                {
                    return new ObservableCollection<MessageViewCellModel>();
                }

                var viewModels = new ObservableCollection<MessageViewCellModel>();
                foreach (var message in messageModels)
                {
                    viewModels.Add(new MessageViewCellModel(message, recipientPhotoUri));
                }

                return viewModels;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return new ObservableCollection<MessageViewCellModel>();
            }
        }

        /// <summary>
        /// The session, speaker and exhibitor note conversions differ only in the note and view
        /// model types. Each keeps the input order and falls back to an empty collection on null,
        /// empty or failing input.
        /// </summary>
        public static ObservableCollection<SessionNotesSummaryViewModel> ConvertApiSessionNoteListToViewModels(List<SessionNote> apiSessionNoteList)
        {
            try
            {
                if (apiSessionNoteList == null || apiSessionNoteList.Count <= 0)
                {
                    return new ObservableCollection<SessionNotesSummaryViewModel>();
                }

                var viewModels = new ObservableCollection<SessionNotesSummaryViewModel>();
                foreach (var apiSessionNote in apiSessionNoteList)
                {
                    viewModels.Add(new SessionNotesSummaryViewModel(apiSessionNote));
                }

                return viewModels;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return new ObservableCollection<SessionNotesSummaryViewModel>();
            }
        }

        /// <summary>
        /// Speaker notes follow the same pattern, one SpeakerNotesSummaryViewModel per note.
        /// </summary>
        public static ObservableCollection<SpeakerNotesSummaryViewModel> ConvertApiSpeakerNoteListToViewModels(List<SpeakerNote> apiSpeakerNoteList)
        {
            try
            {
                if (apiSpeakerNoteList == null || apiSpeakerNoteList.Count <= 0)
                {
                    return new ObservableCollection<SpeakerNotesSummaryViewModel>();
                }

                var viewModels = new ObservableCollection<SpeakerNotesSummaryViewModel>();
                foreach (var apiSpeakerNote in apiSpeakerNoteList)
                {
                    viewModels.Add(new SpeakerNotesSummaryViewModel(apiSpeakerNote));
                }

                return viewModels;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return new ObservableCollection<SpeakerNotesSummaryViewModel>();
            }
        }

        /// <summary>
        /// Exhibitor notes follow the same pattern, one ExhibitorNotesSummaryViewModel per note.
        /// </summary>
        public static ObservableCollection<ExhibitorNotesSummaryViewModel> ConvertApiExhibitorNoteListToViewModels(List<ExhibitorNote> apiExhibitorNoteList)
        {
            try
            {
                if (apiExhibitorNoteList == null || apiExhibitorNoteList.Count <= 0)
                {
                    return new ObservableCollection<ExhibitorNotesSummaryViewModel>();
                }

                var viewModels = new ObservableCollection<ExhibitorNotesSummaryViewModel>();
                foreach (var apiExhibitorNote in apiExhibitorNoteList)
                {
                    viewModels.Add(new ExhibitorNotesSummaryViewModel(apiExhibitorNote));
                }

                return viewModels;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return new ObservableCollection<ExhibitorNotesSummaryViewModel>();
            }
        }

        /// <summary>
        /// On a List, Any() gives the same test as the Count &lt;= 0 checks used elsewhere, so null
        /// and empty input still return a new empty collection.
        /// </summary>
        public static ObservableCollection<RegistrationOptionViewModel> ConvertApiRegistrationOptionListToViewModels(List<RegistrationOptionModel> apiRegistrationOptionsList)
        {
            try
            {
                if (apiRegistrationOptionsList == null || !apiRegistrationOptionsList.Any())
                {
                    return new ObservableCollection<RegistrationOptionViewModel>();
                }

                var viewModels = new ObservableCollection<RegistrationOptionViewModel>();
                foreach (var apiRegistration in apiRegistrationOptionsList)
                {
                    viewModels.Add(new RegistrationOptionViewModel(apiRegistration));
                }

                return viewModels;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return new ObservableCollection<RegistrationOptionViewModel>();
            }
        }

        /// <summary>
        /// Returns a List instead of an ObservableCollection, so adding or removing entries later
        /// raises no change notifications to a bound view.
        /// </summary>
        public static List<NotificationListItemViewModel> ConvertApiNotificationListToViewModels(List<NotificationModel> apiNotifications)
        {
            try
            {
                if (apiNotifications == null || !apiNotifications.Any())
                {
                    return new List<NotificationListItemViewModel>();
                }

                var viewModels = new List<NotificationListItemViewModel>();
                foreach (var apiNotification in apiNotifications)
                {
                    viewModels.Add(new NotificationListItemViewModel(apiNotification));
                }

                return viewModels;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return new List<NotificationListItemViewModel>();
            }
        }

        /// <summary>
        /// Game scores keep the order given. No ranking or sorting is done here.
        /// </summary>
        public static ObservableCollection<GameScoreListItemViewModel> ConvertApiGameScoresToViewModels(List<GameScoresListItemModel> apiGameScores)
        {
            try
            {
                if (apiGameScores == null || !apiGameScores.Any())
                {
                    return new ObservableCollection<GameScoreListItemViewModel>();
                }

                var viewModels = new ObservableCollection<GameScoreListItemViewModel>();
                foreach (var apiScore in apiGameScores)
                {
                    viewModels.Add(new GameScoreListItemViewModel(apiScore));
                }

                return viewModels;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return new ObservableCollection<GameScoreListItemViewModel>();
            }
        }

        /// <summary>
        /// Builds one conversation summary by joining the API summary with the matching attendee
        /// from the selected event. It then formats the full name and a short timestamp label. It
        /// returns null instead of throwing when the input is null, when the recipient is not an
        /// event attendee, or when any step fails. The list method relies on that null to skip the
        /// entry.
        /// </summary>
        private static UserConversationSummaryViewModel ConvertApiUserConversationSummaryModelToViewModel(UserConversationSummaryModel apiConversationSummary)
        {
            try
            {
                if (apiConversationSummary == null)
                {
                    return null;
                }

                // The email comparison ignores letter case and uses the invariant culture.
                // FirstOrDefault picks the first attendee in list order if several share an email.
                // A null RecipientEmail matches the first attendee whose Email is also null, since
                // string.Equals treats two nulls as equal.
                AttendeeListItemViewModel attendee = SelectedEventHelper.Instance.AttendeeList.FirstOrDefault(m => string.Equals(m.Email, apiConversationSummary.RecipientEmail, StringComparison.InvariantCultureIgnoreCase));
                // A recipient missing from the loaded attendee list gets no conversation entry, so
                // an empty AttendeeList drops every conversation.
                if (attendee == null)
                {
                    return null;
                }

                // Name and photo come from the attendee record, and the rest comes from the API
                // summary. A null LastMessage throws here, and the catch returns null. ToLocalTime
                // treats a CreationDate of Unspecified kind as UTC, so all later date comparisons
                // use the device's local time.
                UserConversationSummaryViewModel viewModel = new UserConversationSummaryViewModel
                {
                    LastMessageId = apiConversationSummary.LastMessage.MessageId,
                    RecipientUserId = apiConversationSummary.RecipientUserId,
                    RecipientEmail = apiConversationSummary.RecipientEmail,
                    FirstName = attendee.FirstName,
                    LastName = attendee.LastName,
                    PhotoUri = attendee.PhotoUri,
                    LatestMessage = apiConversationSummary.LastMessage.MessageText,
                    LatestMessageDateTime = apiConversationSummary.LastMessage.CreationDate.ToLocalTime(),
                    UnreadMessageCount = apiConversationSummary.UnreadMessageCount
                };

                // The event's SortAttendeesByFirstNameLastName setting picks the name order. First
                // name "Ana" and last name "Ruiz" give "Ana Ruiz" when it is true and "Ruiz, Ana"
                // when it is false.
                viewModel.UserFullName = SelectedEventHelper.Instance.EventInfo.SortAttendeesByFirstNameLastName ? viewModel.FirstName + " " + viewModel.LastName : viewModel.LastName + ", " + viewModel.FirstName;

                // DateTime.Today is midnight, so the difference counts back from midnight and Days
                // truncates it. A message from yesterday at 15:00 is 9 hours back and gives 0. One
                // from three days ago at 10:00 is 2 days 14 hours back and gives 2.
                int daysSinceMessage = (DateTime.Today - viewModel.LatestMessageDateTime).Days;
                // A message from the same calendar day shows only its time, using the short time
                // pattern "t" of strings.Culture.
                if (DateTime.Today == viewModel.LatestMessageDateTime.Date)
                {
                    viewModel.LastMessageDateTimeToDisplay = viewModel.LatestMessageDateTime.ToString("t", strings.Culture);
                }
                else if (daysSinceMessage < 6)
                {
                    // Messages from the previous six calendar days show the abbreviated weekday.
                    // Six days ago at 10:00 gives 5 and qualifies, while seven days ago at 10:00
                    // gives 6 and does not. A message exactly at midnight six days back also gives
                    // 6 and falls through. A message dated after today gives a negative count and
                    // also lands here.
                    viewModel.LastMessageDateTimeToDisplay = viewModel.LatestMessageDateTime.ToString("ddd", strings.Culture);
                }
                else if (DateTime.Today.Year == viewModel.LatestMessageDateTime.Year)
                {
                    // Older messages from the current year show the abbreviated month and a
                    // two-digit day, so the third of a month prints as "03".
                    viewModel.LastMessageDateTimeToDisplay = viewModel.LatestMessageDateTime.ToString("MMM dd", strings.Culture);
                }
                else
                {
                    // Messages from earlier years add the four-digit year, so the same month and
                    // day in different years stay distinguishable.
                    viewModel.LastMessageDateTimeToDisplay = viewModel.LatestMessageDateTime.ToString("MMM dd, yyyy", strings.Culture);
                }

                return viewModel;
            }
            catch (Exception ex)
            {
                // Logging and returning null here means one bad conversation is skipped by the
                // list method instead of emptying the whole list.
                ex.LogException();
                return null;
            }
        }
    }
}
