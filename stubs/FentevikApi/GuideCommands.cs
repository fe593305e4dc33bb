// Stand-in for the Fentevik web API: the Guide commands (guide/v1/), as the Guide app's
// GuideApiClient sends them. Attendees use an event's guide; its organisers and moderators run it.
// Most commands carry the credentials in the body; where they are empty the caller is a guest, who
// may read a public event. This file: the command table, the rules shared by the commands, the
// account and the event commands. GuideCommands.*.cs hold the rest, by area.
// Seed (seed.json): event 105 Fjord Developer Days 2035 (public, guide on: sessions, speakers,
// exhibitors, polls, surveys...), 106 its 2024 edition (over), 107 a private event, 101 with the guide
// off. Accounts: maria@attendee.example / Attend-1 (attendee of 101, 105, 106), noah@attendee.example /
// Attend-2 (not activated), mod@fjorddevdays.example / Moderate-1 (moderator of 105),
// priya@speakers.example / Speak-1 (speaker), olivia@fjorddevdays.example / Organise-1 (organiser:
// sends notifications), ben.carter@harbourline.example / Harbour-1 and ana.silva@fjord.example /
// Fjord-1 (attendees, also of 107). chloe.martin@atelier.example is registered but has no account.
using System;
using System.Collections.Generic;
using System.Linq;
using Dalladex.Fentevik.Api.Models;
using Dalladex.Fentevik.Api.Models.Guide;
using Newtonsoft.Json;

namespace FentevikApi
{
    public static partial class GuideCommands
    {
        public static CommandTable Table()
        {
            return new CommandTable
            {
                // Account (the first three as in Lead Retrieval)
                { "GetUserAccountStatus", null, LeadCommands.GetUserAccountStatus },
                { "SendActivationEmail", false, LeadCommands.SendActivationEmail },
                { "SendResetPasswordEmail", false, LeadCommands.SendResetPasswordEmail },
                { "LogIn", 0, LogIn },
                { "RegisterNewUser", false, RegisterNewUser },
                { "UpdateAzureNotificationsTags", false, UpdateAzureNotificationsTags },
                // Events
                { "GetEventListItems", null, GetEventListItems },
                { "GetMyEventListItems", null, GetMyEventListItems },
                { "GetEventInfo", null, GetEventInfo },
                { "GetEventUnreadCounts", null, GetEventUnreadCounts },
                { "SaveEventRating", false, SaveEventRating },
                { "GetEventRegistrationOptions", null, GetEventRegistrationOptions },
                { "GetEventPhotos", null, GetEventPhotos },
                { "GetGameScores", null, GetGameScores },
                { "GetMyTicket", null, GetMyTicket },
                // Sessions
                { "GetEventSessionList", null, GetEventSessionList },
                { "GetRegisteredSessionsForAttendee", null, GetRegisteredSessionsForAttendee },
                { "GetEventSessionDetail", null, GetEventSessionDetail },
                { "UpdateFavoriteSession", false, UpdateFavoriteSession },
                { "SaveSessionRating", false, SaveSessionRating },
                { "SelfCheckInForSession", false, SelfCheckInForSession },
                { "SelfCheckOutForSession", false, SelfCheckOutForSession },
                // Q&A
                { "GetQuestionList", null, GetQuestionList },
                { "SetQAndAStatusForSession", false, SetQAndAStatusForSession },
                { "CanAttendeeAskQuestionForSession", CanAttendeeAskQuestionResultCode.UnknownError, CanAttendeeAskQuestionForSession },
                { "SubmitQuestion", false, SubmitQuestion },
                { "UpdateQuestionStatus", false, UpdateQuestionStatus },
                // Polls
                { "GetAllowedSessionsForUser", null, GetAllowedSessionsForUser },
                { "GetAllowedSessionsForModerator", null, GetAllowedSessionsForModerator },
                { "GetUserPollListForSession", null, GetUserPollListForSession },
                { "GetUserPollListForEntireEvent", null, GetUserPollListForEntireEvent },
                { "GetModeratorPollListForSession", null, GetModeratorPollListForSession },
                { "GetPollDetailForRegistrant", null, GetPollDetailForRegistrant },
                { "GetPollDetailForModerator", null, GetPollDetailForModerator },
                { "GetPollResponsesCounts", null, GetPollResponsesCounts },
                { "SubmitPollResponse", false, SubmitPollResponse },
                { "AddPoll", null, AddPoll },
                { "UpdatePoll", false, UpdatePoll },
                { "DeletePoll", false, DeletePoll },
                { "PostPollWithResultCode", null, PostPollWithResultCode },
                // Notes
                { "GetNotesSummary", null, GetNotesSummary },
                { "GetNotesForSession", null, r => NoteList(r, SessionKind, "sessionId", SessionNoteOf) },
                { "GetNotesForSpeaker", null, r => NoteList(r, SpeakerKind, "speakerId", SpeakerNoteOf) },
                { "GetNotesForExhibitor", null, r => NoteList(r, ExhibitorKind, "exhibitorId", ExhibitorNoteOf) },
                { "GetSessionNote", null, r => OneNote(r, SessionKind, "sessionNoteId", SessionNoteOf) },
                { "GetSpeakerNote", null, r => OneNote(r, SpeakerKind, "speakerNoteId", SpeakerNoteOf) },
                { "GetExhibitorNote", null, r => OneNote(r, ExhibitorKind, "exhibitorNoteId", ExhibitorNoteOf) },
                { "SaveSessionNote", false, SaveSessionNote },
                { "SaveSpeakerNote", false, SaveSpeakerNote },
                { "SaveExhibitorNote", false, SaveExhibitorNote },
                { "UpdateSessionNote", false, UpdateSessionNote },
                { "UpdateSpeakerNote", false, UpdateSpeakerNote },
                { "UpdateExhibitorNote", false, UpdateExhibitorNote },
                { "DeleteSessionNote", false, r => DeleteNote(r, SessionKind, "sessionNoteId") },
                { "DeleteSpeakerNote", false, r => DeleteNote(r, SpeakerKind, "speakerNoteId") },
                { "DeleteExhibitorNote", false, r => DeleteNote(r, ExhibitorKind, "exhibitorNoteId") },
                { "SendExportedEventNotesEmail", false, SendExportedEventNotesEmail },
                // Speakers, exhibitors, sponsors
                { "GetEventSpeakerList", null, GetEventSpeakerList },
                { "GetEventSpeakerDetail", null, GetEventSpeakerDetail },
                { "UpdateFavoriteSpeaker", false, UpdateFavoriteSpeaker },
                { "SaveSpeakerRating", false, SaveSpeakerRating },
                { "GetEventExhibitorList", null, GetEventExhibitorList },
                { "GetEventExhibitorDetail", null, GetEventExhibitorDetail },
                { "UpdateFavoriteExhibitor", false, UpdateFavoriteExhibitor },
                { "SaveExhibitorRating", false, SaveExhibitorRating },
                { "GetEventSponsorList", null, GetEventSponsorList },
                { "GetEventSponsorDetail", null, GetEventSponsorDetail },
                // Attendees and the user's profile
                { "GetEventAttendeeList", null, GetEventAttendeeList },
                { "GetAttendee", null, GetAttendee },
                { "UpdateAttendee", false, UpdateAttendee },
                { "UpdateProfileImage", null, UpdateProfileImage },
                // Messages
                { "GetConversationsForUser", null, GetConversationsForUser },
                { "GetMessagesForConversation", null, GetMessagesForConversation },
                { "SendMessage", false, SendMessage },
                // Meetings
                { "GetMyMeetingListForEvent", null, GetMyMeetingListForEvent },
                { "GetMeeting", null, GetMeeting },
                { "AddMeeting", null, AddMeeting },
                { "UpdateMeeting", false, UpdateMeeting },
                { "DeleteMeeting", false, DeleteMeeting },
                { "SetMeetingUserStatus", false, SetMeetingUserStatus },
                // Notifications
                { "GetNotificationListForRegistrant", null, GetNotificationListForRegistrant },
                { "MarkSelectedNotificationAsReadForUser", false, MarkSelectedNotificationAsReadForUser },
                { "SendNotification", false, SendNotification },
                // Surveys
                { "GetEventSurveyList", null, GetEventSurveyList },
                { "GetEventSurveyDetail", null, GetEventSurveyDetail },
                { "SubmitEventSurveyResponse", false, SubmitEventSurveyResponse },
            };
        }

        #region Rules shared by the commands

        private const string EventKind = "Event", SessionKind = "Session", SpeakerKind = "Speaker", ExhibitorKind = "Exhibitor";

        /// <summary>The signed-in caller, or null for a guest (no body, or no email in it).</summary>
        private static Account OptionalCaller(ApiRequest r)
        {
            var credentials = r.BodyAs<GuideCredentialsModel>();
            return string.IsNullOrEmpty(credentials?.Email) ? null : r.Store.Authenticate(credentials);
        }

        private static Event GuideEvent(ApiRequest r, Account caller) => GuideEvent(r, caller, r.Int("eventId"));

        /// <summary>
        /// The event, if the caller may open it: a private one only its registrants and staff; and
        /// (guideRequired) only if its guide is enabled.
        /// </summary>
        private static Event GuideEvent(ApiRequest r, Account caller, int eventId, bool guideRequired = true)
        {
            var e = r.Store.FindEvent(eventId) ?? throw new ApiError(ResultCodes.InvalidParameter, "This event does not exist.");
            if (e.IsPrivate && r.Store.RegistrationOf(eventId, caller) == null && !IsModerator(e, caller))
                throw new ApiError(ResultCodes.AccessDenied, "This is a private event: only its registered attendees can open it.");
            if (guideRequired && e.Guide?.IsGuideAppEnabled != true)
                throw new ApiError(ResultCodes.ActionNotSupported, "The guide is not available for this event.");
            return e;
        }

        private static Registration Registered(ApiRequest r, Event e, Account caller) =>
            r.Store.RegistrationOf(e.EventId, caller)
            ?? throw new ApiError(ResultCodes.NotRegistered, "This needs a registration for the event, and you are not registered.");

        private static bool IsIn(IEnumerable<string> emails, Account account) => account != null && emails.Any(m => Store.SameEmail(m, account.Email));

        private static bool IsOrganiser(Event e, Account account) => IsIn(e.OrganiserEmails, account);

        private static bool IsModerator(Event e, Account account) => IsOrganiser(e, account) || IsIn(e.ModeratorEmails, account);

        private static void RequireModerator(Event e, Account account)
        {
            if (!IsModerator(e, account))
                throw new ApiError(ResultCodes.AccessDenied, "Only the event's moderators can do this.");
        }

        private static string FullName(Registration reg) => $"{reg.FirstName} {reg.LastName}".Trim();

        /// <summary>Paths of this server's files become full addresses; other addresses stay.</summary>
        private static string Url(ApiRequest r, string path) =>
            string.IsNullOrEmpty(path) || path.Contains(":") ? path : r.BaseUrl + path.TrimStart('/');

        /// <summary>A copy of the stored item as type T, so that per-user values can be filled in.</summary>
        private static T Copy<T>(object item) => JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(item));

        private static bool Flag(ApiRequest r, string key)
        {
            if (!bool.TryParse(r.Text(key), out var value))
                throw new ApiError(ResultCodes.InvalidParameter, $"'{key}' must be True or False.");
            return value;
        }

        private static int? OptionalInt(ApiRequest r, string key) => string.IsNullOrEmpty(r.Text(key)) ? (int?)null : r.Int(key);

        private static UserMark Mark(List<UserMark> marks, Account account, string kind, int id) =>
            account == null ? null : marks.FirstOrDefault(m => m.UserId == account.UserId && m.Kind == kind && m.TargetId == id);

        private static bool IsFavorite(ApiRequest r, Account account, string kind, int id) => Mark(r.Store.Favorites, account, kind, id) != null;

        private static int RatingOf(ApiRequest r, Account account, string kind, int id) => Mark(r.Store.Ratings, account, kind, id)?.Value ?? 0;

        private static object SetFavorite(ApiRequest r, Account account, string kind, int id)
        {
            var isFavorite = Flag(r, "IsFavorite");
            r.Store.Favorites.RemoveAll(m => m.UserId == account.UserId && m.Kind == kind && m.TargetId == id);
            if (isFavorite) r.Store.Favorites.Add(new UserMark { UserId = account.UserId, Kind = kind, TargetId = id });
            return true;
        }

        /// <summary>Sets the caller's rating (query key rating) from 1 to 5; 0 takes it back.</summary>
        private static object SetRating(ApiRequest r, Account account, string kind, int id, bool allowed)
        {
            if (!allowed)
                throw new ApiError(ResultCodes.ActionNotSupported, "Ratings are not open at this event.");
            var rating = r.Int("rating");
            if (rating < 0 || rating > 5)
                throw new ApiError(ResultCodes.InvalidParameter, "The rating must be from 1 to 5.");
            r.Store.Ratings.RemoveAll(m => m.UserId == account.UserId && m.Kind == kind && m.TargetId == id);
            if (rating > 0) r.Store.Ratings.Add(new UserMark { UserId = account.UserId, Kind = kind, TargetId = id, Value = rating });
            return true;
        }

        /// <summary>A push message to the devices of these accounts (their u-UserId tags), if any.</summary>
        private static void Push(ApiRequest r, IEnumerable<Account> to, string message)
        {
            var tags = to.Where(a => a != null).Select(a => "u-" + a.UserId).Distinct().ToList();
            if (tags.Count > 0) r.Outbox.SendPush(tags, message);
        }

        #endregion

        #region Account

        /// <summary>Data: the account's UserId (0 when it fails).</summary>
        private static object LogIn(ApiRequest r) => (int?)r.Caller().UserId;

        /// <summary>Creates an account that has to be activated by the link mailed to it.</summary>
        private static object RegisterNewUser(ApiRequest r)
        {
            var model = r.BodyAs<RegisterNewUserApiModel>();
            var email = model?.Email?.Trim();
            if (string.IsNullOrEmpty(email) || !email.Contains("@"))
                throw new ApiError(ResultCodes.InvalidParameter, "A valid email address is required.");
            if (string.IsNullOrEmpty(model.Password))
                throw new ApiError(ResultCodes.InvalidParameter, "A password is required.");
            if (r.Store.FindAccount(email) != null)
                throw new ApiError(ResultCodes.ActionAlreadyCompleted, "An account already exists for this email address.");
            var account = new Account { UserId = r.Store.NextId(r.Store.Accounts, a => a.UserId), Email = email, Password = model.Password };
            r.Store.Accounts.Add(account);
            LeadCommands.MailActivation(r, account);
            return true;
        }

        /// <summary>Records the tags the caller's devices listen on: the user and each event of theirs.</summary>
        private static object UpdateAzureNotificationsTags(ApiRequest r)
        {
            var caller = r.Caller();
            caller.PushTags = new[] { "u-" + caller.UserId }
                .Concat(r.Store.Registrations.Where(x => Store.SameEmail(x.Email, caller.Email)).Select(x => "e-" + x.EventId).Distinct())
                .ToList();
            return true;
        }

        #endregion

        #region Events

        /// <summary>Events whose name holds the search term (all of them for an empty term); private ones too, which only their registrants and staff open.</summary>
        private static object GetEventListItems(ApiRequest r)
        {
            var term = r.Text("searchTerm")?.Trim() ?? "";
            return r.Store.Events
                .Where(e => e.EventName.IndexOf(term, StringComparison.OrdinalIgnoreCase) >= 0)
                .OrderBy(e => e.StartUtc)
                .Select(e => new EventListItemModel { EventId = e.EventId, EventName = e.EventName })
                .ToList();
        }

        /// <summary>The events the caller is registered for or runs.</summary>
        private static object GetMyEventListItems(ApiRequest r)
        {
            var caller = r.Caller();
            return r.Store.Events
                .Where(e => r.Store.RegistrationOf(e.EventId, caller) != null || IsModerator(e, caller))
                .OrderBy(e => e.StartUtc)
                .Select(e => new MyEventListItemModel
                {
                    EventId = e.EventId,
                    EventName = e.EventName,
                    EventStartDateInUtc = e.StartUtc,
                    EventEndDateInUtc = e.EndUtc,
                    EventTimeZone = e.Guide?.EventTimeZone,
                    IsEventOver = e.EndUtc < DateTime.UtcNow
                })
                .ToList();
        }

        /// <summary>Also for an event whose guide is off: IsGuideAppEnabled tells the app.</summary>
        private static object GetEventInfo(ApiRequest r)
        {
            var caller = OptionalCaller(r);
            var e = GuideEvent(r, caller, r.Int("eventId"), false);
            var info = e.Guide == null ? new EventInfoModel() : Copy<EventInfoModel>(e.Guide);
            info.EventId = e.EventId;
            info.EventName = e.EventName;
            info.EventStartDateInUtc = e.StartUtc;
            info.EventEndDateInUtc = e.EndUtc;
            info.IsUserModeratorForEvent = IsModerator(e, caller);
            info.GuideAppWelcomeImageUri = Url(r, info.GuideAppWelcomeImageUri);
            info.ExhibitorsFloorPlanUri = Url(r, info.ExhibitorsFloorPlanUri);
            info.HasSessions = r.Store.Sessions.Any(s => s.EventId == e.EventId);
            info.HasSpeakers = r.Store.Speakers.Any(s => s.EventId == e.EventId);
            info.HasExhibitors = GuideExhibitors(r, e).Any();
            return info;
        }

        /// <summary>The caller's unread notifications and messages, and meetings awaiting their answer.</summary>
        private static object GetEventUnreadCounts(ApiRequest r)
        {
            var caller = OptionalCaller(r);
            var e = GuideEvent(r, caller);
            var counts = new EventUnreadCountsModel();
            if (caller == null) return counts;
            counts.UnreadNotificationsCount = NotificationsFor(r, e, caller).Count(n => !n.ReadByUserIds.Contains(caller.UserId));
            counts.UnreadMessagesCount = r.Store.Messages.Count(m => m.EventId == e.EventId && m.ToUserId == caller.UserId && !m.IsRead);
            counts.PendingMeetingsCount = r.Store.Meetings.Count(m => m.EventId == e.EventId &&
                m.MeetingUsers.Any(u => Store.SameEmail(u.Email, caller.Email) && !u.IsMeetingCreator && u.MeetingUserStatus == MeetingUserStatuses.Invited));
            return counts;
        }

        private static object SaveEventRating(ApiRequest r)
        {
            var caller = r.Caller();
            var e = GuideEvent(r, caller);
            return SetRating(r, caller, EventKind, e.EventId, true);
        }

        /// <summary>The event's registration options, to address notifications: organisers and moderators only.</summary>
        private static object GetEventRegistrationOptions(ApiRequest r)
        {
            var caller = r.Caller();
            var e = GuideEvent(r, caller);
            if (!IsModerator(e, caller))
                throw new ApiError(ResultCodes.AccessDenied, "Only the event's organisers and moderators can send notifications.");
            return r.Store.RegistrationOptions.Where(o => o.EventId == e.EventId)
                .Select(o => new RegistrationOptionModel { RegistrationOptionId = o.OptionId, Title = o.Title, RegistrationOptionGroupTitle = o.GroupTitle })
                .ToList();
        }

        private static object GetEventPhotos(ApiRequest r)
        {
            var e = GuideEvent(r, OptionalCaller(r));
            return r.Store.Photos.Where(p => p.EventId == e.EventId).OrderBy(p => p.DisplayOrder).Select(p =>
            {
                var photo = Copy<EventPhotoModel>(p);
                photo.PhotoUrl = Url(r, photo.PhotoUrl);
                return photo;
            }).ToList();
        }

        /// <summary>The leaderboard: highest score first, equal scores share a rank.</summary>
        private static object GetGameScores(ApiRequest r)
        {
            var caller = OptionalCaller(r);
            var e = GuideEvent(r, caller);
            if (!e.Guide.AreGamesEnabled)
                throw new ApiError(ResultCodes.ActionNotSupported, "This event has no games.");
            var scores = r.Store.GameScores.Where(s => s.EventId == e.EventId).ToList();
            var me = r.Store.RegistrationOf(e.EventId, caller);
            return new GamesAndPrizesListModel
            {
                Description = e.GamesDescription,
                Scores = (from s in scores
                    join reg in r.Store.Registrations on s.RegistrationId equals reg.RegistrationId
                    orderby s.Score descending, reg.FirstName
                    select new GameScoresListItemModel
                    {
                        Rank = 1 + scores.Count(o => o.Score > s.Score),
                        Name = FullName(reg),
                        PhotoUri = Url(r, reg.PhotoUri),
                        Score = s.Score,
                        IsCurrentUser = me != null && me.RegistrationId == reg.RegistrationId
                    }).ToList()
            };
        }

        /// <summary>The caller's registration: its code and its options by group.</summary>
        private static object GetMyTicket(ApiRequest r)
        {
            var caller = r.Caller();
            var e = GuideEvent(r, caller);
            var reg = Registered(r, e, caller);
            return new MyTicketModel
            {
                RegistrationId = reg.RegistrationId,
                RegistrationCode = reg.RegistrationCode,
                FirstName = reg.FirstName,
                LastName = reg.LastName,
                Email = reg.Email,
                Tickets = r.Store.RegistrationOptions.Where(o => reg.OptionIds.Contains(o.OptionId))
                    .GroupBy(o => o.GroupTitle)
                    .ToDictionary(g => g.Key, g => g.Select(o => o.Title).ToList())
            };
        }

        #endregion
    }
}
