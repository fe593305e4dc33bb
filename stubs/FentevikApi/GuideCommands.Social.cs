// Stand-in for the Fentevik web API: the Guide's exchanges between people at an event: messages
// between attendees, meetings with their participants' answers, notifications that organisers send
// to registration options, and surveys. Mails and push messages go to the outbox.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Dalladex.Fentevik.Api.Models;
using Dalladex.Fentevik.Api.Models.Common.FormElements;
using Dalladex.Fentevik.Api.Models.Guide;

namespace FentevikApi
{
    public static partial class GuideCommands
    {
        #region Messages

        private static MessageModel MessageFor(Message m, Account viewer, Account other) => new MessageModel
        {
            MessageId = m.MessageId,
            MessageText = m.Text,
            CreationDate = m.SentUtc,
            Read = m.IsRead,
            IsOutgoingMessage = m.FromUserId == viewer.UserId,
            RecipientEmail = other.Email,
            RecipientUserId = other.UserId
        };

        private static IEnumerable<Message> MessagesOf(ApiRequest r, Event e, Account caller) =>
            r.Store.Messages.Where(m => m.EventId == e.EventId && (m.FromUserId == caller.UserId || m.ToUserId == caller.UserId));

        /// <summary>One row per counterpart; with lastMessageId only those with a newer message.</summary>
        private static object GetConversationsForUser(ApiRequest r)
        {
            var caller = r.Caller();
            var e = GuideEvent(r, caller);
            Registered(r, e, caller);
            var after = OptionalInt(r, "lastMessageId") ?? 0;
            return MessagesOf(r, e, caller)
                .GroupBy(m => m.FromUserId == caller.UserId ? m.ToUserId : m.FromUserId)
                .Select(g => (Other: r.Store.FindAccount(g.Key), Last: g.OrderBy(m => m.MessageId).Last(), Unread: g.Count(m => m.ToUserId == caller.UserId && !m.IsRead)))
                .Where(c => c.Other != null && c.Last.MessageId > after)
                .OrderByDescending(c => c.Last.MessageId)
                .Select(c => new UserConversationSummaryModel
                {
                    RecipientUserId = c.Other.UserId, RecipientEmail = c.Other.Email, LastMessage = MessageFor(c.Last, caller, c.Other), UnreadMessageCount = c.Unread
                }).ToList();
        }

        /// <summary>The messages with that person (after lastMessageId); the caller has now read them.</summary>
        private static object GetMessagesForConversation(ApiRequest r)
        {
            var caller = r.Caller();
            var e = GuideEvent(r, caller);
            Registered(r, e, caller);
            var other = r.Store.FindAccount(r.Text("recipientEmail"))
                        ?? throw new ApiError(ResultCodes.InvalidParameter, "No attendee has this email address.");
            var after = OptionalInt(r, "lastMessageId") ?? 0;
            var messages = MessagesOf(r, e, caller).Where(m => (m.FromUserId == other.UserId || m.ToUserId == other.UserId) && m.MessageId > after)
                .OrderBy(m => m.MessageId).ToList();
            var result = new EventMessagesForConversationModel
            {
                RecipientUserId = other.UserId, RecipientEmail = other.Email, Messages = messages.Select(m => MessageFor(m, caller, other)).ToList()
            };
            messages.Where(m => m.ToUserId == caller.UserId).ToList().ForEach(m => m.IsRead = true);
            return result;
        }

        /// <summary>To another registrant of the event who has an account; pushed to their devices.</summary>
        private static object SendMessage(ApiRequest r)
        {
            var model = r.BodyAs<SendMessageModel>();
            var caller = r.Store.Authenticate(model);
            var e = GuideEvent(r, caller, model.EventId);
            var from = Registered(r, e, caller);
            var text = model.Message?.MessageText?.Trim();
            if (string.IsNullOrEmpty(text))
                throw new ApiError(ResultCodes.InvalidParameter, "The message is empty.");
            var to = (model.Message.RecipientUserId > 0 ? r.Store.FindAccount(model.Message.RecipientUserId) : null)
                     ?? r.Store.FindAccount(model.Message.RecipientEmail);
            if (to == null || to.UserId == caller.UserId || r.Store.RegistrationOf(e.EventId, to) == null)
                throw new ApiError(ResultCodes.InvalidParameter, "This person can't receive messages at this event.");
            r.Store.Messages.Add(new Message
            {
                MessageId = r.Store.NextId(r.Store.Messages, m => m.MessageId),
                EventId = e.EventId,
                FromUserId = caller.UserId,
                ToUserId = to.UserId,
                Text = text,
                SentUtc = DateTime.UtcNow
            });
            Push(r, new[] { to }, $"{FullName(from)}: {text}");
            return true;
        }

        #endregion

        #region Meetings

        private static MeetingUserModel MeetingUserOf(MeetingModel m, Account account) =>
            m.MeetingUsers.FirstOrDefault(u => Store.SameEmail(u.Email, account.Email));

        /// <summary>The meeting as this participant sees it: their own answer, whether they set it up.</summary>
        private static MeetingModel MeetingFor(ApiRequest r, MeetingModel m, Account viewer)
        {
            var copy = Copy<MeetingModel>(m);
            copy.MeetingUsers.ForEach(u => u.UserId = r.Store.FindAccount(u.Email)?.UserId ?? 0);
            var me = MeetingUserOf(m, viewer);
            copy.MeetingUserStatus = me.MeetingUserStatus;
            copy.IsMeetingCreatedByCurrentUser = me.IsMeetingCreator;
            return copy;
        }

        private static MeetingModel FindMeeting(ApiRequest r, Event e, Account caller, int meetingId)
        {
            var m = r.Store.Meetings.FirstOrDefault(x => x.MeetingId == meetingId && (e == null || x.EventId == e.EventId))
                    ?? throw new ApiError(ResultCodes.InvalidParameter, "This meeting does not exist.");
            if (MeetingUserOf(m, caller) == null)
                throw new ApiError(ResultCodes.AccessDenied, "You are not taking part in this meeting.");
            return m;
        }

        private static void RequireCreator(MeetingModel m, Account caller)
        {
            if (!MeetingUserOf(m, caller).IsMeetingCreator)
                throw new ApiError(ResultCodes.AccessDenied, "Only the one who set up the meeting can change it.");
        }

        /// <summary>
        /// Checks the meeting's fields and resolves its participants other than the caller to
        /// registrants of the event (by UserId or email); at least one is required. Each needs an
        /// account, as a participant signs in to see the meeting and answer.
        /// </summary>
        private static List<Registration> MeetingGuests(ApiRequest r, Event e, Account caller, MeetingModel info)
        {
            if (string.IsNullOrWhiteSpace(info.Title))
                throw new ApiError(ResultCodes.InvalidParameter, "The meeting needs a title.");
            if (info.EndDate <= info.StartDate)
                throw new ApiError(ResultCodes.InvalidParameter, "The meeting must end after it starts.");
            var guests = new List<Registration>();
            foreach (var user in info.MeetingUsers ?? new List<MeetingUserModel>())
            {
                var email = (user.UserId > 0 ? r.Store.FindAccount(user.UserId)?.Email : null) ?? user.Email;
                if (Store.SameEmail(email, caller.Email) || guests.Any(g => Store.SameEmail(g.Email, email))) continue;
                guests.Add(r.Store.Registrations.FirstOrDefault(x => x.EventId == e.EventId && Store.SameEmail(x.Email, email))
                           ?? throw new ApiError(ResultCodes.InvalidParameter, $"{email} is not an attendee of this event."));
                if (r.Store.FindAccount(email) == null)
                    throw new ApiError(ResultCodes.InvalidParameter, $"{email} has no account and can't take part in meetings.");
            }
            if (guests.Count == 0)
                throw new ApiError(ResultCodes.InvalidParameter, "A meeting needs at least one participant besides you.");
            return guests;
        }

        private static void SetMeeting(MeetingModel m, MeetingModel info)
        {
            m.Title = info.Title.Trim();
            m.Description = info.Description;
            m.Location = info.Location;
            m.StartDate = info.StartDate;
            m.EndDate = info.EndDate;
        }

        /// <summary>Mails the participants other than the caller, and pushes to those with an account.</summary>
        private static void NotifyParticipants(ApiRequest r, MeetingModel m, Account caller, string subject)
        {
            var others = m.MeetingUsers.Where(u => !Store.SameEmail(u.Email, caller.Email)).ToList();
            var when = $"{m.StartDate:ddd d MMM yyyy HH:mm}–{m.EndDate:HH:mm}";
            foreach (var u in others)
                r.Outbox.SendMail(u.Email, $"{subject}: {m.Title}", $"{m.Title}\n{when}, {m.Location}\n\n{m.Description}\n\nOpen the event's guide to answer.");
            Push(r, others.Select(u => r.Store.FindAccount(u.Email)), $"{subject}: {m.Title}, {when}");
        }

        private static object GetMyMeetingListForEvent(ApiRequest r)
        {
            var caller = r.Caller();
            var e = GuideEvent(r, caller);
            return r.Store.Meetings.Where(m => m.EventId == e.EventId && MeetingUserOf(m, caller) != null).OrderBy(m => m.StartDate)
                .Select(m => MeetingFor(r, m, caller)).ToList();
        }

        private static object GetMeeting(ApiRequest r)
        {
            var caller = r.Caller();
            var e = GuideEvent(r, caller);
            return MeetingFor(r, FindMeeting(r, e, caller, r.Int("meetingId")), caller);
        }

        /// <summary>The caller sets up a meeting (accepted by them) and invites the others. Data: its id.</summary>
        private static object AddMeeting(ApiRequest r)
        {
            var model = r.BodyAs<MeetingInfoWithCredentialsModel>();
            var caller = r.Store.Authenticate(model);
            var info = model.MeetingInfo ?? throw new ApiError(ResultCodes.InvalidParameter, "The meeting is missing.");
            var e = GuideEvent(r, caller, info.EventId);
            Registered(r, e, caller);
            var guests = MeetingGuests(r, e, caller, info);
            var meeting = new MeetingModel { MeetingId = r.Store.NextId(r.Store.Meetings, m => m.MeetingId), EventId = e.EventId };
            SetMeeting(meeting, info);
            meeting.MeetingUsers = new[] { new MeetingUserModel { Email = caller.Email, IsMeetingCreator = true, MeetingUserStatus = MeetingUserStatuses.Accepted } }
                .Concat(guests.Select(g => new MeetingUserModel { Email = g.Email, MeetingUserStatus = MeetingUserStatuses.Invited }))
                .ToList();
            meeting.MeetingUsers.ForEach(u => u.MeetingId = meeting.MeetingId);
            r.Store.Meetings.Add(meeting);
            NotifyParticipants(r, meeting, caller, "Meeting invitation");
            return (int?)meeting.MeetingId;
        }

        /// <summary>Participants who stay keep their answer; new ones are invited. MeetingUsers null keeps them all.</summary>
        private static object UpdateMeeting(ApiRequest r)
        {
            var model = r.BodyAs<MeetingInfoWithCredentialsModel>();
            var caller = r.Store.Authenticate(model);
            var info = model.MeetingInfo ?? throw new ApiError(ResultCodes.InvalidParameter, "The meeting is missing.");
            var meeting = FindMeeting(r, null, caller, info.MeetingId);
            var e = GuideEvent(r, caller, meeting.EventId);
            RequireCreator(meeting, caller);
            info.MeetingUsers ??= meeting.MeetingUsers;
            var guests = MeetingGuests(r, e, caller, info);
            var notify = Flag(r, "sendUpdateNotifications");
            SetMeeting(meeting, info);
            meeting.MeetingUsers = meeting.MeetingUsers.Where(u => u.IsMeetingCreator)
                .Concat(guests.Select(g => meeting.MeetingUsers.FirstOrDefault(u => Store.SameEmail(u.Email, g.Email))
                                           ?? new MeetingUserModel { MeetingId = meeting.MeetingId, Email = g.Email, MeetingUserStatus = MeetingUserStatuses.Invited }))
                .ToList();
            if (notify) NotifyParticipants(r, meeting, caller, "Meeting changed");
            return true;
        }

        private static object DeleteMeeting(ApiRequest r)
        {
            var caller = r.Caller();
            var e = GuideEvent(r, caller);
            var meeting = FindMeeting(r, e, caller, r.Int("meetingId"));
            RequireCreator(meeting, caller);
            r.Store.Meetings.Remove(meeting);
            NotifyParticipants(r, meeting, caller, "Meeting cancelled");
            return true;
        }

        /// <summary>An invited participant accepts or declines.</summary>
        private static object SetMeetingUserStatus(ApiRequest r)
        {
            var caller = r.Caller();
            var e = GuideEvent(r, caller);
            var meeting = FindMeeting(r, e, caller, r.Int("meetingId"));
            var status = r.Enum<MeetingUserStatuses>("status");
            var me = MeetingUserOf(meeting, caller);
            if (me.IsMeetingCreator)
                throw new ApiError(ResultCodes.ActionNotSupported, "You set up this meeting; you can change or cancel it instead.");
            if (status == MeetingUserStatuses.Declined && e.Guide.IsDeclineMeetingDisabled)
                throw new ApiError(ResultCodes.ActionNotSupported, "Meetings can't be declined at this event.");
            me.MeetingUserStatus = status;
            return true;
        }

        #endregion

        #region Notifications

        /// <summary>The notifications sent to the caller's registration (to all, or to an option they hold).</summary>
        private static IEnumerable<Notification> NotificationsFor(ApiRequest r, Event e, Account caller)
        {
            var reg = r.Store.RegistrationOf(e.EventId, caller);
            return reg == null
                ? Enumerable.Empty<Notification>()
                : r.Store.Notifications.Where(n => n.EventId == e.EventId && (n.OptionIds.Count == 0 || n.OptionIds.Intersect(reg.OptionIds).Any()));
        }

        private static object GetNotificationListForRegistrant(ApiRequest r)
        {
            var caller = r.Caller();
            var e = GuideEvent(r, caller);
            return NotificationsFor(r, e, caller).OrderByDescending(n => n.SentUtc).Select(n => new NotificationModel
            {
                NotificationId = n.NotificationId, NotificationName = n.Name, NotificationText = n.Text, SentDate = n.SentUtc, IsRead = n.ReadByUserIds.Contains(caller.UserId)
            }).ToList();
        }

        private static object MarkSelectedNotificationAsReadForUser(ApiRequest r)
        {
            var caller = r.Caller();
            var e = GuideEvent(r, caller);
            var n = NotificationsFor(r, e, caller).FirstOrDefault(x => x.NotificationId == r.Int("NotificationId"))
                    ?? throw new ApiError(ResultCodes.InvalidParameter, "This notification does not exist.");
            if (!n.ReadByUserIds.Contains(caller.UserId)) n.ReadByUserIds.Add(caller.UserId);
            return true;
        }

        /// <summary>An organiser or moderator sends to the holders of the options (none: everyone); pushed to their devices.</summary>
        private static object SendNotification(ApiRequest r)
        {
            var model = r.BodyAs<SendNotificationModel>();
            var caller = r.Store.Authenticate(model);
            var e = GuideEvent(r, caller, model.EventId);
            if (!IsModerator(e, caller))
                throw new ApiError(ResultCodes.AccessDenied, "Only the event's organisers and moderators can send notifications.");
            var name = model.NotificationName?.Trim();
            var text = model.NotificationText?.Trim();
            if (string.IsNullOrEmpty(name) || name.Length > 55)
                throw new ApiError(ResultCodes.InvalidParameter, "The title is required and can be at most 55 characters long.");
            if (string.IsNullOrEmpty(text) || text.Length > 255)
                throw new ApiError(ResultCodes.InvalidParameter, "The message is required and can be at most 255 characters long.");
            var optionIds = (model.RegistrationOptionIds ?? new List<int>()).Distinct().ToList();
            if (optionIds.Any(id => !r.Store.RegistrationOptions.Any(o => o.OptionId == id && o.EventId == e.EventId)))
                throw new ApiError(ResultCodes.InvalidParameter, "A chosen registration option does not belong to this event.");
            r.Store.Notifications.Add(new Notification
            {
                NotificationId = r.Store.NextId(r.Store.Notifications, n => n.NotificationId),
                EventId = e.EventId,
                Name = name,
                Text = text,
                SentUtc = DateTime.UtcNow,
                OptionIds = optionIds
            });
            var recipients = r.Store.Registrations.Where(x => x.EventId == e.EventId && (optionIds.Count == 0 || optionIds.Intersect(x.OptionIds).Any()));
            Push(r, recipients.Select(x => r.Store.FindAccount(x.Email)), $"{name}: {text}");
            return true;
        }

        #endregion

        #region Surveys

        private static Survey FindSurvey(ApiRequest r, Event e, int surveyId) =>
            r.Store.Surveys.FirstOrDefault(s => s.SurveyId == surveyId && s.EventId == e.EventId)
            ?? throw new ApiError(ResultCodes.InvalidParameter, "This survey does not exist.");

        private static SurveyResponse SurveyResponseOf(ApiRequest r, Survey s, Registration reg) =>
            reg == null ? null : r.Store.SurveyResponses.FirstOrDefault(x => x.SurveyId == s.SurveyId && x.RegistrationId == reg.RegistrationId);

        private static object GetEventSurveyList(ApiRequest r)
        {
            var caller = OptionalCaller(r);
            var e = GuideEvent(r, caller);
            var reg = r.Store.RegistrationOf(e.EventId, caller);
            return r.Store.Surveys.Where(s => s.EventId == e.EventId).Select(s =>
            {
                var response = SurveyResponseOf(r, s, reg);
                return new EventSurveyListItemModel
                {
                    EventId = s.EventId, SurveyId = s.SurveyId, SurveyName = s.Name, SessionTitle = SessionTitle(r, s.SessionId),
                    CloseDate = s.CloseDate, HasResponded = response != null, ResponseDate = response?.RespondedUtc
                };
            }).ToList();
        }

        /// <summary>The empty form, or the caller's answers once they have responded.</summary>
        private static object GetEventSurveyDetail(ApiRequest r)
        {
            var caller = OptionalCaller(r);
            var e = GuideEvent(r, caller);
            var survey = FindSurvey(r, e, r.Int("surveyId"));
            var response = SurveyResponseOf(r, survey, r.Store.RegistrationOf(e.EventId, caller));
            return new EventSurveyDetailModel
            {
                SurveyId = survey.SurveyId,
                SurveyName = survey.Name,
                SessionTitle = SessionTitle(r, survey.SessionId),
                HasResponded = response != null,
                ResponseDate = response?.RespondedUtc ?? default,
                SurveyForm = Copy<ObservableCollection<MobileFormElements>>(response?.Form ?? survey.Form)
            };
        }

        /// <summary>The question and the answer of a form element; (null, null) for one that takes no answer.</summary>
        private static (MobileDataFormElement Element, string Value) AnswerOf(MobileFormElements f)
        {
            switch (f.ElementType)
            {
                case MobileFormElementType.ShortText: return (f.MobileShortTextFormElement, f.MobileShortTextFormElement?.Value);
                case MobileFormElementType.LongText: return (f.MobileLongTextFormElement, f.MobileLongTextFormElement?.Value);
                case MobileFormElementType.DropDownList: return (f.MobileDropDownListFormElement, f.MobileDropDownListFormElement?.Value);
                case MobileFormElementType.SingleCheckbox: return (f.MobileSingleCheckboxFormElement, f.MobileSingleCheckboxFormElement?.Value);
                case MobileFormElementType.MultiSelectCheckbox: return (f.MobileMultiSelectCheckboxFormElement, f.MobileMultiSelectCheckboxFormElement?.Value);
                case MobileFormElementType.RadioButton: return (f.MobileRadioButtonFormElement, f.MobileRadioButtonFormElement?.Value);
                case MobileFormElementType.Date: return (f.MobileDateFormElement, f.MobileDateFormElement?.Value);
                case MobileFormElementType.DateTime: return (f.MobileDateTimeFormElement, f.MobileDateTimeFormElement?.Value);
                case MobileFormElementType.Slider: return (f.MobileSliderFormElement, f.MobileSliderFormElement?.Value);
                default: return (null, null);
            }
        }

        /// <summary>A registrant answers an open survey once, every required question answered.</summary>
        private static object SubmitEventSurveyResponse(ApiRequest r)
        {
            var model = r.BodyAs<EventSurveyResponseModel>();
            var caller = r.Store.Authenticate(model);
            var e = GuideEvent(r, caller, model.EventId);
            var reg = Registered(r, e, caller);
            var survey = FindSurvey(r, e, model.SurveyId);
            if (survey.CloseDate < DateTime.UtcNow)
                throw new ApiError(ResultCodes.ActionNotSupported, "This survey is closed.");
            if (SurveyResponseOf(r, survey, reg) != null)
                throw new ApiError(ResultCodes.ActionAlreadyCompleted, "You have already answered this survey.");
            if (model.SurveyForm == null || model.SurveyForm.Count == 0)
                throw new ApiError(ResultCodes.InvalidParameter, "The survey's answers are missing.");
            var missing = model.SurveyForm.Where(f => f != null).Select(AnswerOf)
                .FirstOrDefault(a => a.Element != null && a.Element.IsRequired && string.IsNullOrWhiteSpace(a.Value));
            if (missing.Element != null)
                throw new ApiError(ResultCodes.InvalidParameter, $"Please answer the required question \"{missing.Element.Caption}\".");
            r.Store.SurveyResponses.Add(new SurveyResponse { SurveyId = survey.SurveyId, RegistrationId = reg.RegistrationId, RespondedUtc = DateTime.UtcNow, Form = model.SurveyForm });
            return true;
        }

        #endregion
    }
}
