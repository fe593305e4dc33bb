// Stand-in for the Fentevik web API: its data. An in-memory store, seeded at start from seed.json
// beside the program. Commands lock the store while they run (ApiServer does that).
// Paths such as "files/floor-plan.pdf" in the data are served by this server (GET /files/{name});
// the commands turn them into full addresses.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Dalladex.Fentevik.Api.Models;
using Dalladex.Fentevik.Api.Models.Common.FormElements;
using Dalladex.Fentevik.Api.Models.Guide;
using Newtonsoft.Json;

namespace FentevikApi
{
    public class Account
    {
        public int UserId { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }
        public bool IsActivated { get; set; }
        public bool IsDisabled { get; set; }
        public string ActivationToken { get; set; }
        public string ResetToken { get; set; }
        /// <summary>The push tags of the account's devices, as UpdateAzureNotificationsTags last set them.</summary>
        public List<string> PushTags { get; set; } = new List<string>();
    }

    public class Event
    {
        public int EventId { get; set; }
        public string EventName { get; set; }
        public DateTime StartUtc { get; set; }
        public DateTime EndUtc { get; set; }
        public bool IsLeadsAppEnabled { get; set; }
        public bool IsSearchByNameEnabled { get; set; }
        /// <summary>Private events are found by search, but only their registrants and staff open them.</summary>
        public bool IsPrivate { get; set; }
        /// <summary>Organisers moderate everything and may send notifications.</summary>
        public List<string> OrganiserEmails { get; set; } = new List<string>();
        /// <summary>Moderators run the Q&amp;A and polls of every session, and may send notifications.</summary>
        public List<string> ModeratorEmails { get; set; } = new List<string>();
        /// <summary>The Guide's settings of the event; null: no guide.</summary>
        public EventInfoModel Guide { get; set; }
        public string GamesDescription { get; set; }
    }

    public class Exhibitor
    {
        public int ExhibitorId { get; set; }
        public int EventId { get; set; }
        public string Name { get; set; }
        public List<string> StaffEmails { get; set; } = new List<string>();
        /// <summary>What the Guide shows of the exhibitor; null: not in the Guide.</summary>
        public EventExhibitorDetailModel Profile { get; set; }
    }

    public class Registration
    {
        public int RegistrationId { get; set; }
        public int EventId { get; set; }
        public string RegistrationCode { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        /// <summary>Answers of the registration form, label to value, as the exhibitor sees them.</summary>
        public Dictionary<string, string> Fields { get; set; } = new Dictionary<string, string>();
        public string Organization { get; set; }
        public string Title { get; set; }
        public string PhotoUri { get; set; }
        public bool ShareProfile { get; set; } = true;
        /// <summary>The registration options (tickets) the registration holds.</summary>
        public List<int> OptionIds { get; set; } = new List<int>();

        /// <summary>Lists are grouped by the first letter of the first name.</summary>
        public string GroupLabel => string.IsNullOrEmpty(FirstName) ? "#" : FirstName.Substring(0, 1).ToUpperInvariant();
    }

    public class Lead
    {
        public int LeadId { get; set; }
        public int EventId { get; set; }
        public int ExhibitorId { get; set; }
        public int RegistrationId { get; set; }
        public string CapturedBy { get; set; }
        public DateTime CapturedOnUtc { get; set; }
        public int Rating { get; set; }
        public string Notes { get; set; } = "";
    }

    public class RegistrationOption
    {
        public int OptionId { get; set; }
        public int EventId { get; set; }
        public string GroupTitle { get; set; }
        public string Title { get; set; }
        /// <summary>Holders of this option (e.g. staff) are not meant for the attendee list.</summary>
        public bool HideFromAttendeeList { get; set; }
    }

    /// <summary>A session: the detail that every user sees, and what decides the per-user parts.</summary>
    public class Session : EventSessionDetailModel
    {
        public int EventId { get; set; }
        public bool IsCancelled { get; set; }
        public List<int> SpeakerIds { get; set; } = new List<int>();
        public List<int> SponsorIds { get; set; } = new List<int>();
        /// <summary>Holding any of these options admits to the session; none: open to every registrant.</summary>
        public List<int> RequiredOptionIds { get; set; } = new List<int>();
        /// <summary>At most this many questions per attendee; 0: no limit.</summary>
        public int QuestionLimit { get; set; }
        public string CheckInCode { get; set; }
        public string CheckOutCode { get; set; }
    }

    public class Speaker : EventSpeakerDetailModel
    {
        public int EventId { get; set; }
        public bool IsVisible { get; set; } = true;
    }

    public class Sponsor : EventSponsorDetailModel
    {
        public int EventId { get; set; }
    }

    public class EventPhoto : EventPhotoModel
    {
        public int EventId { get; set; }
    }

    /// <summary>A user's favourite (Value unused) or rating of an event, session, speaker or exhibitor.</summary>
    public class UserMark
    {
        public int UserId { get; set; }
        public string Kind { get; set; }
        public int TargetId { get; set; }
        public int Value { get; set; }
    }

    /// <summary>A private note of a user on a session, speaker or exhibitor (Kind) of an event.</summary>
    public class Note
    {
        public int NoteId { get; set; }
        public string Kind { get; set; }
        public int EventId { get; set; }
        public int UserId { get; set; }
        public int TargetId { get; set; }
        public string Text { get; set; }
        public DateTime AddedOn { get; set; }
    }

    public class CheckIn
    {
        public int SessionId { get; set; }
        public int RegistrationId { get; set; }
        public DateTime CheckedInUtc { get; set; }
        public DateTime? CheckedOutUtc { get; set; }
    }

    /// <summary>SessionId 0: a poll of the whole event. PostedOn null: a draft. Items read "text*!*description".</summary>
    public class Poll
    {
        public int PollId { get; set; }
        public int EventId { get; set; }
        public int SessionId { get; set; }
        public QuestionType QuestionType { get; set; }
        public string Question { get; set; }
        public List<string> Items { get; set; } = new List<string>();
        public bool IncludeOtherOption { get; set; }
        public string DefaultValue { get; set; }
        public DateTime? PostedOn { get; set; }
        public bool IsDeleted { get; set; }
    }

    /// <summary>Response as the app sends it: "Yes"/"No", an item, or items joined by "*!*".</summary>
    public class PollResponse
    {
        public int PollId { get; set; }
        public int RegistrationId { get; set; }
        public string Response { get; set; }
        public DateTime RespondedUtc { get; set; }
    }

    public class Question
    {
        public int QuestionId { get; set; }
        public int EventId { get; set; }
        public int SessionId { get; set; }
        public int RegistrationId { get; set; }
        public string AttendeeName { get; set; }
        public string Text { get; set; }
        public QuestionsForSessionsHelper.QuestionStatus Status { get; set; }
    }

    public class Message
    {
        public int MessageId { get; set; }
        public int EventId { get; set; }
        public int FromUserId { get; set; }
        public int ToUserId { get; set; }
        public string Text { get; set; }
        public DateTime SentUtc { get; set; }
        public bool IsRead { get; set; }
    }

    /// <summary>Sent to the holders of any of OptionIds; none: to every registrant.</summary>
    public class Notification
    {
        public int NotificationId { get; set; }
        public int EventId { get; set; }
        public string Name { get; set; }
        public string Text { get; set; }
        public DateTime SentUtc { get; set; }
        public List<int> OptionIds { get; set; } = new List<int>();
        public List<int> ReadByUserIds { get; set; } = new List<int>();
    }

    public class Survey
    {
        public int SurveyId { get; set; }
        public int EventId { get; set; }
        public int SessionId { get; set; }
        public string Name { get; set; }
        public DateTime? CloseDate { get; set; }
        public ObservableCollection<MobileFormElements> Form { get; set; }
    }

    public class SurveyResponse
    {
        public int SurveyId { get; set; }
        public int RegistrationId { get; set; }
        public DateTime RespondedUtc { get; set; }
        public ObservableCollection<MobileFormElements> Form { get; set; }
    }

    public class GameScore
    {
        public int EventId { get; set; }
        public int RegistrationId { get; set; }
        public int Score { get; set; }
    }

    /// <summary>A failed command: the envelope carries this code and message.</summary>
    public class ApiError : Exception
    {
        public ResultCodes Code { get; }

        public ApiError(ResultCodes code, string message) : base(message)
        {
            Code = code;
        }
    }

    public class Store
    {
        public List<Account> Accounts { get; set; } = new List<Account>();
        public List<Event> Events { get; set; } = new List<Event>();
        public List<Exhibitor> Exhibitors { get; set; } = new List<Exhibitor>();
        public List<Registration> Registrations { get; set; } = new List<Registration>();
        public List<Lead> Leads { get; set; } = new List<Lead>();
        public List<RegistrationOption> RegistrationOptions { get; set; } = new List<RegistrationOption>();
        public List<Session> Sessions { get; set; } = new List<Session>();
        public List<Speaker> Speakers { get; set; } = new List<Speaker>();
        public List<Sponsor> Sponsors { get; set; } = new List<Sponsor>();
        public List<EventPhoto> Photos { get; set; } = new List<EventPhoto>();
        public List<UserMark> Favorites { get; set; } = new List<UserMark>();
        public List<UserMark> Ratings { get; set; } = new List<UserMark>();
        public List<Note> Notes { get; set; } = new List<Note>();
        public List<CheckIn> CheckIns { get; set; } = new List<CheckIn>();
        public List<Poll> Polls { get; set; } = new List<Poll>();
        public List<PollResponse> PollResponses { get; set; } = new List<PollResponse>();
        public List<Question> Questions { get; set; } = new List<Question>();
        public List<Message> Messages { get; set; } = new List<Message>();
        public List<Notification> Notifications { get; set; } = new List<Notification>();
        public List<Survey> Surveys { get; set; } = new List<Survey>();
        public List<SurveyResponse> SurveyResponses { get; set; } = new List<SurveyResponse>();
        public List<MeetingModel> Meetings { get; set; } = new List<MeetingModel>();
        public List<GameScore> GameScores { get; set; } = new List<GameScore>();
        /// <summary>Files uploaded while running (profile photos), served beside the files folder.</summary>
        [JsonIgnore]
        public Dictionary<string, byte[]> Files { get; } = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);

        public static string SeedFile => Path.Combine(AppContext.BaseDirectory, "seed.json");

        public static Store Load(string path = null)
        {
            return JsonConvert.DeserializeObject<Store>(File.ReadAllText(path ?? SeedFile));
        }

        public static bool SameEmail(string a, string b) => string.Equals(a?.Trim(), b?.Trim(), StringComparison.OrdinalIgnoreCase);

        public Account FindAccount(string email) => Accounts.FirstOrDefault(a => SameEmail(a.Email, email));

        /// <summary>
        /// The account whose email and password these are, else ApiError: unknown email, wrong
        /// password, disabled, not activated (in that order).
        /// </summary>
        public Account Authenticate(CredentialsModel credentials)
        {
            if (string.IsNullOrEmpty(credentials?.Email))
                throw new ApiError(ResultCodes.InvalidCredentials, "Email and password are required.");
            var account = FindAccount(credentials.Email);
            if (account == null)
                throw new ApiError(ResultCodes.UserDoesNotExist, "No account exists for this email address.");
            if (account.Password != credentials.Password)
                throw new ApiError(ResultCodes.InvalidCredentials, "The password is incorrect.");
            if (account.IsDisabled)
                throw new ApiError(ResultCodes.AccountDisabled, "This account is disabled.");
            if (!account.IsActivated)
                throw new ApiError(ResultCodes.AccountNotActivated, "This account has not been activated yet.");
            return account;
        }

        public bool IsStaff(Exhibitor exhibitor, Account account) => exhibitor.StaffEmails.Any(e => SameEmail(e, account.Email));

        /// <summary>The exhibitor of that event on whose staff the account is, else ApiError AccessDenied.</summary>
        public Exhibitor StaffExhibitor(Account account, int eventId, int exhibitorId)
        {
            var exhibitor = Exhibitors.FirstOrDefault(x => x.ExhibitorId == exhibitorId && x.EventId == eventId);
            if (exhibitor == null || !IsStaff(exhibitor, account))
                throw new ApiError(ResultCodes.AccessDenied, "You have no access to this exhibitor's leads.");
            return exhibitor;
        }

        public Event FindEvent(int eventId) => Events.FirstOrDefault(e => e.EventId == eventId);

        public Account FindAccount(int userId) => Accounts.FirstOrDefault(a => a.UserId == userId);

        /// <summary>The account's registration for the event, else null.</summary>
        public Registration RegistrationOf(int eventId, Account account) =>
            account == null ? null : Registrations.FirstOrDefault(x => x.EventId == eventId && SameEmail(x.Email, account.Email));

        public int NextId<T>(IEnumerable<T> items, Func<T, int> id) => items.Select(id).DefaultIfEmpty(0).Max() + 1;
    }
}
