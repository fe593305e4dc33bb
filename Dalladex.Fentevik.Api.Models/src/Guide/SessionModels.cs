/*
 * Holds the guide app's session data: a summary row for lists, a full detail record, tags,
 * documents and Q&A questions. It also defines two request bodies, for self check-in and
 * check-out, that extend the guide credentials. The detail record carries the session's speakers,
 * sponsors and documents, together with flags about what the signed-in user may do there.
 */
using System;
using System.Collections.Generic;

namespace Dalladex.Fentevik.Api.Models.Guide
{
    /// <summary>
    /// StartDate and EndDate are in the event's time zone.
    /// </summary>
    public class EventSessionSummaryModel
    {
        public int EventSessionId { get; set; }
        public int EventId { get; set; }
        public string Title { get; set; }
        public string ShortDescription { get; set; }
        public string Location { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public bool IsVisible { get; set; }
        public bool IsFavorite { get; set; }
        public List<string> TicketNamesForSession { get; set; }
        public List<SessionTagModel> Tags { get; set; }
    }

    /// <summary>
    /// StartDate and EndDate are in the event's time zone; AttendeeList holds the registration ids
    /// of the attendees allowed into the session.
    /// </summary>
    public class EventSessionDetailModel
    {
        public int EventSessionId { get; set; }
        public string Title { get; set; }
        public string ShortDescription { get; set; }
        public string LongDescription { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public string Location { get; set; }
        public List<DocumentModel> SessionDocuments { get; set; }
        public List<EventSpeakerSummaryModel> SpeakerList { get; set; }
        public List<EventSponsorSummaryModel> SponsorList { get; set; }
        /// <summary>
        /// Typed as a read-only collection, so code holding the model cannot add or remove ids
        /// through this interface; it can only replace the whole collection through the setter.
        /// </summary>
        public IReadOnlyCollection<int> AttendeeList { get; set; }
        public List<SessionTagModel> SessionTags { get; set; }
        public List<string> RequiredTickets { get; set; }
        public bool CanAttendeeAttendSession { get; set; }
        public bool IsCheckedIn { get; set; }
        public bool IsSelfCheckInAllowed { get; set; }
        public bool IsSelfCheckOutAllowed { get; set; }
        /// <summary>
        /// The *CodeRequired flags go with the Code field sent in SessionSelfCheckInModel and
        /// SessionSelfCheckOutModel.
        /// </summary>
        public bool IsSelfCheckInCodeRequired { get; set; }
        public bool IsSelfCheckOutCodeRequired { get; set; }
        public bool IsModerator { get; set; }
        public bool IsSpeaker { get; set; }
        public bool IsQAndAOpen { get; set; }
        public bool SessionHasPolls { get; set; }
        public int NotesCount { get; set; }
        /// <summary>
        /// An int here, while EventSpeakerSummaryModel carries a double Rating.
        /// </summary>
        public int Rating { get; set; }
        public bool IsFavorite { get; set; }
        /// <summary>
        /// The three VirtualSession* strings go with this switch: the link to join, plus a caption
        /// and instructions for joining.
        /// </summary>
        public bool EnableVirtualSession { get; set; }
        public string VirtualSessionExternalUri { get; set; }
        public string VirtualSessionJoinCaption { get; set; }
        public string VirtualSessionJoinInstructions { get; set; }
    }

    /// <summary>
    /// Colours are hex strings; empty ones fall back to the app's defaults.
    /// </summary>
    public class SessionTagModel
    {
        public string TagName { get; set; }
        public string BackgroundColor { get; set; }
        public string TextColor { get; set; }
    }

    public class DocumentModel
    {
        public string DocumentName { get; set; }
        public string FileName { get; set; }
        public string DocumentUri { get; set; }
        /// <summary>
        /// Two independent conditions on a document; each is only a flag, so this class hides
        /// nothing by itself.
        /// </summary>
        public bool NotAvailableToUnregistered { get; set; }
        public bool NotAvailableUntilSessionStarts { get; set; }
    }

    public class RegisteredSessionsForAttendeeModel
    {
        public List<int> RegisteredSessionIds { get; set; }
    }

    /// <summary>
    /// Has the same fields as SessionSelfCheckOutModel; the separate types keep check-in and
    /// check-out requests apart.
    /// </summary>
    public class SessionSelfCheckInModel : GuideCredentialsModel
    {
        public int EventId { get; set; }
        public int SessionId { get; set; }
        public string Code { get; set; }

        /// <summary>
        /// Sends the login to the base constructor and stores the event id, session id and code as
        /// given; Code may be null or empty, and nothing here checks it.
        /// </summary>
        public SessionSelfCheckInModel(string email, string password, int eventId, int sessionId, string code) : base(email, password)
        {
            EventId = eventId;
            SessionId = sessionId;
            Code = code;
        }
    }

    public class SessionSelfCheckOutModel : GuideCredentialsModel
    {
        public int EventId { get; set; }
        public int SessionId { get; set; }
        public string Code { get; set; }

        public SessionSelfCheckOutModel(string email, string password, int eventId, int sessionId, string code) : base(email, password)
        {
            EventId = eventId;
            SessionId = sessionId;
            Code = code;
        }
    }

    public class QuestionsForSessionModel
    {
        public bool IsQAndAEnabled { get; set; }
        /// <summary>
        /// IsQAndAEnabled is sent next to the list, so an empty list can be told apart from Q&amp;A
        /// being switched off.
        /// </summary>
        public List<QuestionForSessionDetailModel> QuestionsForSession { get; set; }
    }

    public class QuestionForSessionDetailModel
    {
        public int QuestionId { get; set; }
        public int SessionId { get; set; }
        public string Question { get; set; }
        public string AttendeeName { get; set; }
        public QuestionsForSessionsHelper.QuestionStatus Status { get; set; }
    }
}
