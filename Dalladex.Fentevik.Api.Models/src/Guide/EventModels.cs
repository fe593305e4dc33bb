/*
 * Carries event data between the guide app and its api. It covers list rows for all events and for
 * the user's own events, the full settings of one event, unread counts, photos, registration
 * options, notifications and the games leaderboard. Only SendNotificationModel carries
 * credentials, since it extends the guide credentials so the login travels in the same body. Its
 * RegistrationOptionIds take ids of the kind that RegistrationOptionModel lists.
 */
using System;
using System.Collections.Generic;

namespace Dalladex.Fentevik.Api.Models.Guide
{
    public class EventListItemModel
    {
        public int EventId { get; set; }
        public string EventName { get; set; }
    }

    public class MyEventListItemModel
    {
        public int EventId { get; set; }
        public string EventName { get; set; }
        /// <summary>
        /// Both dates are nullable here, while EventInfoModel always has a start; the dates are UTC
        /// and EventTimeZone is a separate string, so local times have to be worked out from both.
        /// </summary>
        public DateTime? EventStartDateInUtc { get; set; }
        public DateTime? EventEndDateInUtc { get; set; }
        public string EventTimeZone { get; set; }
        /// <summary>
        /// A flag sent with the row, not computed from the dates anywhere in this class.
        /// </summary>
        public bool IsEventOver { get; set; }
    }

    /// <summary>
    /// The selected event with its settings; the Show*, Allow* and Has* flags switch parts of the
    /// app on or off. MoreInfo is HTML.
    /// </summary>
    public class EventInfoModel
    {
        public int EventId { get; set; }
        public string EventName { get; set; }
        /// <summary>
        /// The start is required and the end optional; both are UTC, with EventTimeZone kept
        /// alongside as a string.
        /// </summary>
        public DateTime EventStartDateInUtc { get; set; }
        public DateTime? EventEndDateInUtc { get; set; }
        public string EventTimeZone { get; set; }
        public string LocationSummary { get; set; }
        public string EventWebsite { get; set; }
        public string ContactEmail { get; set; }
        public string MoreInfo { get; set; }
        public bool IsGuideAppEnabled { get; set; }
        public bool IsUserModeratorForEvent { get; set; }
        public bool GuideAppShowWelcomeImage { get; set; }
        public string GuideAppWelcomeImageUri { get; set; }
        public string ExhibitorsFloorPlanUri { get; set; }
        /// <summary>
        /// The four *DisplayName strings hold the event's own labels for the agenda, speakers,
        /// exhibitors and sponsors sections.
        /// </summary>
        public string AgendaDisplayName { get; set; }
        public string SpeakersDisplayName { get; set; }
        public string ExhibitorsDisplayName { get; set; }
        public string SponsorsDisplayName { get; set; }
        public bool AllowAttendeesToRateSessions { get; set; }
        public bool AllowAttendeesToRateSpeakers { get; set; }
        public bool AllowAttendeesToRateExhibitors { get; set; }
        public bool AreGamesEnabled { get; set; }
        public bool ShowAllNotesInApp { get; set; }
        public bool ShowQAndAInApp { get; set; }
        public bool ShowAttendeeList { get; set; }
        public bool ShowAttendeesForRestrictedSessions { get; set; }
        public bool ShowEventMessagesInApp { get; set; }
        public bool ShowEventMeetingsInApp { get; set; }
        public bool IsDeclineMeetingDisabled { get; set; }
        public bool SortAttendeesByFirstNameLastName { get; set; }
        public bool HasSessions { get; set; }
        public bool HasSpeakers { get; set; }
        public bool HasExhibitors { get; set; }
    }

    public class EventUnreadCountsModel
    {
        public int UnreadNotificationsCount { get; set; }
        public int UnreadMessagesCount { get; set; }
        public int PendingMeetingsCount { get; set; }
    }

    public class EventPhotoModel
    {
        public int EventPhotoId { get; set; }
        public string PhotoUrl { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// An integer order key; the class only stores it, so sorting by it is up to whoever shows
        /// the photos.
        /// </summary>
        public int DisplayOrder { get; set; }
    }

    public class RegistrationOptionModel
    {
        public int RegistrationOptionId { get; set; }
        public string Title { get; set; }
        /// <summary>
        /// Holds the same kind of group title that MyTicketModel.Tickets uses as its keys.
        /// </summary>
        public string RegistrationOptionGroupTitle { get; set; }
    }

    public class NotificationModel
    {
        public int NotificationId { get; set; }
        public string NotificationName { get; set; }
        public string NotificationText { get; set; }
        /// <summary>
        /// UTC.
        /// </summary>
        public DateTime SentDate { get; set; }
        public bool IsRead { get; set; }
    }

    /// <summary>
    /// Sends a notification to the attendees holding any of the given registration options.
    /// </summary>
    public class SendNotificationModel : GuideCredentialsModel
    {
        public int EventId { get; set; }
        public string NotificationName { get; set; }
        public string NotificationText { get; set; }
        /// <summary>
        /// The constructor stores the caller's list reference, not a copy, so changing that list
        /// before the request is sent changes the options it names.
        /// </summary>
        public List<int> RegistrationOptionIds { get; set; }

        /// <summary>
        /// Passes the email and password to the guide credentials base and assigns the remaining
        /// arguments one to one, with no checks on empty text or ids.
        /// </summary>
        public SendNotificationModel(string email, string password, int eventId, string notificationName, string notificationText, List<int> registrationOptionIds) : base(email, password)
        {
            EventId = eventId;
            NotificationName = notificationName;
            NotificationText = notificationText;
            RegistrationOptionIds = registrationOptionIds;
        }
    }

    public class GamesAndPrizesListModel
    {
        public string Description { get; set; }
        public List<GameScoresListItemModel> Scores { get; set; }
    }

    public class GameScoresListItemModel
    {
        public int Rank { get; set; }
        public string Name { get; set; }
        public string PhotoUri { get; set; }
        public int Score { get; set; }
        /// <summary>
        /// Marks the signed-in user's own row among the scores.
        /// </summary>
        public bool IsCurrentUser { get; set; }
    }
}
