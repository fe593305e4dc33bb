// Stand-in for the Fentevik web API: the Guide's agenda: sessions with favourites, ratings and self
// check-in; the Q&A that moderators open and speakers answer; polls that moderators draft and post
// and attendees answer once.
using System;
using System.Collections.Generic;
using System.Linq;
using Dalladex.Fentevik.Api.Models;
using Dalladex.Fentevik.Api.Models.Guide;

namespace FentevikApi
{
    public static partial class GuideCommands
    {
        #region Sessions

        private static Session FindSession(ApiRequest r, Event e, int sessionId) =>
            r.Store.Sessions.FirstOrDefault(s => s.EventSessionId == sessionId && s.EventId == e.EventId)
            ?? throw new ApiError(ResultCodes.InvalidParameter, "This session does not exist.");

        private static List<string> OptionTitles(ApiRequest r, List<int> optionIds) =>
            r.Store.RegistrationOptions.Where(o => optionIds.Contains(o.OptionId)).Select(o => o.Title).ToList();

        /// <summary>A registrant may attend a session that needs no option, or whose option they hold.</summary>
        private static bool CanAttend(Session s, Registration reg) =>
            reg != null && (s.RequiredOptionIds.Count == 0 || s.RequiredOptionIds.Intersect(reg.OptionIds).Any());

        private static bool IsSpeaker(ApiRequest r, Session s, Account account) =>
            account != null && r.Store.Speakers.Any(sp => s.SpeakerIds.Contains(sp.EventSpeakerId) && Store.SameEmail(sp.Email, account.Email));

        private static EventSessionSummaryModel SessionSummary(ApiRequest r, Account caller, Session s) => new EventSessionSummaryModel
        {
            EventSessionId = s.EventSessionId,
            EventId = s.EventId,
            Title = s.Title,
            ShortDescription = s.ShortDescription,
            Location = s.Location,
            StartDate = s.StartDate,
            EndDate = s.EndDate,
            IsVisible = !s.IsCancelled,
            IsFavorite = IsFavorite(r, caller, SessionKind, s.EventSessionId),
            TicketNamesForSession = OptionTitles(r, s.RequiredOptionIds),
            Tags = s.SessionTags ?? new List<SessionTagModel>()
        };

        /// <summary>Every session, cancelled ones too (not visible).</summary>
        private static object GetEventSessionList(ApiRequest r)
        {
            var caller = OptionalCaller(r);
            var e = GuideEvent(r, caller);
            return r.Store.Sessions.Where(s => s.EventId == e.EventId).OrderBy(s => s.StartDate)
                .Select(s => SessionSummary(r, caller, s)).ToList();
        }

        private static object GetRegisteredSessionsForAttendee(ApiRequest r)
        {
            var caller = r.Caller();
            var e = GuideEvent(r, caller);
            var reg = Registered(r, e, caller);
            return new RegisteredSessionsForAttendeeModel
            {
                RegisteredSessionIds = r.Store.Sessions.Where(s => s.EventId == e.EventId && CanAttend(s, reg)).Select(s => s.EventSessionId).ToList()
            };
        }

        private static CheckIn OpenCheckIn(ApiRequest r, Session s, Registration reg) =>
            reg == null ? null : r.Store.CheckIns.FirstOrDefault(c => c.SessionId == s.EventSessionId && c.RegistrationId == reg.RegistrationId && c.CheckedOutUtc == null);

        private static object GetEventSessionDetail(ApiRequest r)
        {
            var caller = OptionalCaller(r);
            var e = GuideEvent(r, caller);
            var s = FindSession(r, e, r.Int("sessionId"));
            var reg = r.Store.RegistrationOf(e.EventId, caller);
            var detail = Copy<EventSessionDetailModel>(s);
            detail.SessionDocuments ??= new List<DocumentModel>();
            // As for exhibitors' documents: the app withholds a flagged one, so registrants get the flag cleared.
            detail.SessionDocuments.ForEach(d => { d.DocumentUri = Url(r, d.DocumentUri); d.NotAvailableToUnregistered &= reg == null; });
            detail.SpeakerList = r.Store.Speakers.Where(sp => s.SpeakerIds.Contains(sp.EventSpeakerId)).Select(sp => SpeakerSummary(r, caller, sp)).ToList();
            detail.SponsorList = r.Store.Sponsors.Where(sp => s.SponsorIds.Contains(sp.SponsorId)).Select(sp => SponsorSummary(r, sp)).ToList();
            detail.AttendeeList = r.Store.Registrations.Where(x => x.EventId == e.EventId && CanAttend(s, x)).Select(x => x.RegistrationId).ToList();
            detail.SessionTags ??= new List<SessionTagModel>();
            detail.RequiredTickets = OptionTitles(r, s.RequiredOptionIds);
            detail.CanAttendeeAttendSession = CanAttend(s, reg);
            detail.IsCheckedIn = OpenCheckIn(r, s, reg) != null;
            detail.IsSelfCheckInCodeRequired = !string.IsNullOrEmpty(s.CheckInCode);
            detail.IsSelfCheckOutCodeRequired = !string.IsNullOrEmpty(s.CheckOutCode);
            detail.IsModerator = IsModerator(e, caller);
            detail.IsSpeaker = IsSpeaker(r, s, caller);
            detail.SessionHasPolls = r.Store.Polls.Any(p => p.SessionId == s.EventSessionId && p.PostedOn != null && !p.IsDeleted);
            detail.NotesCount = caller == null ? 0 : r.Store.Notes.Count(n => n.UserId == caller.UserId && n.Kind == SessionKind && n.TargetId == s.EventSessionId);
            detail.Rating = RatingOf(r, caller, SessionKind, s.EventSessionId);
            detail.IsFavorite = IsFavorite(r, caller, SessionKind, s.EventSessionId);
            return detail;
        }

        /// <summary>No event id comes with it: the session tells the event.</summary>
        private static object UpdateFavoriteSession(ApiRequest r)
        {
            var caller = r.Caller();
            var s = r.Store.Sessions.FirstOrDefault(x => x.EventSessionId == r.Int("SessionId"))
                    ?? throw new ApiError(ResultCodes.InvalidParameter, "This session does not exist.");
            GuideEvent(r, caller, s.EventId);
            return SetFavorite(r, caller, SessionKind, s.EventSessionId);
        }

        private static object SaveSessionRating(ApiRequest r)
        {
            var caller = r.Caller();
            var e = GuideEvent(r, caller);
            var s = FindSession(r, e, r.Int("sessionId"));
            return SetRating(r, caller, SessionKind, s.EventSessionId, e.Guide.AllowAttendeesToRateSessions);
        }

        /// <summary>The session and the caller's registration, which must admit them to it.</summary>
        private static (Session, Registration) CheckInTarget(ApiRequest r, Account caller, int eventId, int sessionId)
        {
            var e = GuideEvent(r, caller, eventId);
            var s = FindSession(r, e, sessionId);
            var reg = Registered(r, e, caller);
            if (!CanAttend(s, reg))
                throw new ApiError(ResultCodes.AccessDenied, "Your registration does not include this session.");
            return (s, reg);
        }

        private static void CheckCode(string expected, string given, string what)
        {
            if (!string.IsNullOrEmpty(expected) && !string.Equals(expected, given?.Trim(), StringComparison.OrdinalIgnoreCase))
                throw new ApiError(ResultCodes.InvalidCode, $"The {what} code is not correct.");
        }

        private static object SelfCheckInForSession(ApiRequest r)
        {
            var model = r.BodyAs<SessionSelfCheckInModel>();
            var (s, reg) = CheckInTarget(r, r.Store.Authenticate(model), model.EventId, model.SessionId);
            if (!s.IsSelfCheckInAllowed)
                throw new ApiError(ResultCodes.ActionNotSupported, "Self check-in is not open for this session.");
            CheckCode(s.CheckInCode, model.Code, "check-in");
            if (OpenCheckIn(r, s, reg) != null)
                throw new ApiError(ResultCodes.ActionAlreadyCompleted, "You are already checked in to this session.");
            r.Store.CheckIns.Add(new CheckIn { SessionId = s.EventSessionId, RegistrationId = reg.RegistrationId, CheckedInUtc = DateTime.UtcNow });
            return true;
        }

        private static object SelfCheckOutForSession(ApiRequest r)
        {
            var model = r.BodyAs<SessionSelfCheckOutModel>();
            var (s, reg) = CheckInTarget(r, r.Store.Authenticate(model), model.EventId, model.SessionId);
            if (!s.IsSelfCheckOutAllowed)
                throw new ApiError(ResultCodes.ActionNotSupported, "Self check-out is not open for this session.");
            CheckCode(s.CheckOutCode, model.Code, "check-out");
            var checkIn = OpenCheckIn(r, s, reg) ?? throw new ApiError(ResultCodes.InvalidParameter, "You are not checked in to this session.");
            checkIn.CheckedOutUtc = DateTime.UtcNow;
            return true;
        }

        #endregion

        #region Q&A

        /// <summary>Questions are for the event's moderators and the session's speakers.</summary>
        private static object GetQuestionList(ApiRequest r)
        {
            var caller = r.Caller();
            var e = GuideEvent(r, caller);
            var s = FindSession(r, e, r.Int("sessionId"));
            if (!IsModerator(e, caller) && !IsSpeaker(r, s, caller))
                throw new ApiError(ResultCodes.AccessDenied, "Only moderators and the session's speakers see its questions.");
            return new QuestionsForSessionModel
            {
                IsQAndAEnabled = s.IsQAndAOpen,
                QuestionsForSession = r.Store.Questions.Where(q => q.SessionId == s.EventSessionId).OrderBy(q => q.QuestionId)
                    .Select(q => new QuestionForSessionDetailModel
                    {
                        QuestionId = q.QuestionId, SessionId = q.SessionId, Question = q.Text, AttendeeName = q.AttendeeName, Status = q.Status
                    }).ToList()
            };
        }

        private static object SetQAndAStatusForSession(ApiRequest r)
        {
            var caller = r.Caller();
            var e = GuideEvent(r, caller);
            var s = FindSession(r, e, r.Int("sessionId"));
            RequireModerator(e, caller);
            s.IsQAndAOpen = Flag(r, "isOpen");
            return true;
        }

        private static CanAttendeeAskQuestionResultCode AskState(ApiRequest r, Session s, Registration reg)
        {
            if (!s.IsQAndAOpen || !CanAttend(s, reg)) return CanAttendeeAskQuestionResultCode.NotAvailable;
            if (s.QuestionLimit > 0 && r.Store.Questions.Count(q => q.SessionId == s.EventSessionId && q.RegistrationId == reg.RegistrationId) >= s.QuestionLimit)
                return CanAttendeeAskQuestionResultCode.QuestionLimitReached;
            return CanAttendeeAskQuestionResultCode.Yes;
        }

        /// <summary>The registrationId that the app sends is not trusted: the caller's own counts.</summary>
        private static object CanAttendeeAskQuestionForSession(ApiRequest r)
        {
            var caller = r.Caller();
            var e = GuideEvent(r, caller);
            var s = FindSession(r, e, r.Int("sessionId"));
            return AskState(r, s, Registered(r, e, caller));
        }

        private static object SubmitQuestion(ApiRequest r)
        {
            var caller = r.Caller();
            var e = GuideEvent(r, caller);
            var s = FindSession(r, e, r.Int("sessionId"));
            var reg = Registered(r, e, caller);
            switch (AskState(r, s, reg))
            {
                case CanAttendeeAskQuestionResultCode.NotAvailable:
                    throw new ApiError(ResultCodes.ActionNotSupported, "Q&A is not open for this session.");
                case CanAttendeeAskQuestionResultCode.QuestionLimitReached:
                    throw new ApiError(ResultCodes.ActionNotSupported, $"You can ask at most {s.QuestionLimit} questions in this session.");
            }
            var text = r.Text("question")?.Trim();
            if (string.IsNullOrEmpty(text))
                throw new ApiError(ResultCodes.InvalidParameter, "The question is empty.");
            r.Store.Questions.Add(new Question
            {
                QuestionId = r.Store.NextId(r.Store.Questions, q => q.QuestionId),
                EventId = e.EventId,
                SessionId = s.EventSessionId,
                RegistrationId = reg.RegistrationId,
                AttendeeName = FullName(reg),
                Text = text,
                Status = QuestionsForSessionsHelper.QuestionStatus.Pending
            });
            return true;
        }

        /// <summary>Moderators set any status; a speaker of the session marks questions Answered.</summary>
        private static object UpdateQuestionStatus(ApiRequest r)
        {
            var caller = r.Caller();
            var e = GuideEvent(r, caller);
            var s = FindSession(r, e, r.Int("sessionId"));
            var status = r.Enum<QuestionsForSessionsHelper.QuestionStatus>("newStatus");
            var question = r.Store.Questions.FirstOrDefault(q => q.QuestionId == r.Int("questionId") && q.SessionId == s.EventSessionId)
                           ?? throw new ApiError(ResultCodes.InvalidParameter, "This question does not exist.");
            if (!IsModerator(e, caller) && !(status == QuestionsForSessionsHelper.QuestionStatus.Answered && IsSpeaker(r, s, caller)))
                throw new ApiError(ResultCodes.AccessDenied, "You can't change the status of this question.");
            question.Status = status;
            return true;
        }

        #endregion

        #region Polls

        // QuestionType: SingleCheckbox (0) is a Yes/No poll, MultiselectCheckbox (1) takes several
        // items, Radiobutton (2) one item; the last two may take free text ("other").

        private static readonly string[] ItemSeparator = { "*!*" };

        private static string ItemName(string item) => item.Split(ItemSeparator, StringSplitOptions.None)[0];

        /// <summary>The answers in a response: several for a multi-select poll, else one.</summary>
        private static string[] Answers(Poll p, string response) =>
            p.QuestionType == QuestionType.MultiselectCheckbox ? response.Split(ItemSeparator, StringSplitOptions.RemoveEmptyEntries) : new[] { response };

        private static Poll FindPoll(ApiRequest r, Event e, int pollId, bool postedOnly) =>
            r.Store.Polls.FirstOrDefault(p => p.PollId == pollId && p.EventId == e.EventId && !p.IsDeleted && (!postedOnly || p.PostedOn != null))
            ?? throw new ApiError(ResultCodes.InvalidParameter, "This poll does not exist.");

        private static PollResponse ResponseOf(ApiRequest r, Poll p, Registration reg) =>
            reg == null ? null : r.Store.PollResponses.FirstOrDefault(x => x.PollId == p.PollId && x.RegistrationId == reg.RegistrationId);

        private static string SessionTitle(ApiRequest r, int sessionId) => r.Store.Sessions.FirstOrDefault(s => s.EventSessionId == sessionId)?.Title;

        private static PollSummaryModel PollSummary(ApiRequest r, Registration reg, Poll p)
        {
            var response = ResponseOf(r, p, reg);
            return new PollSummaryModel
            {
                EventId = p.EventId,
                PollId = p.PollId,
                Question = p.Question,
                QuestionType = p.QuestionType,
                SessionId = p.SessionId,
                SessionTitle = SessionTitle(r, p.SessionId),
                PostedOn = p.PostedOn,
                HasResponded = response != null,
                ResponseDate = response?.RespondedUtc,
                Response = response?.Response
            };
        }

        /// <summary>The sessions; allSessions: first an entry with session id 0, the whole event ("All Sessions", the event's days).</summary>
        private static PollSessionSelectionModel SessionSelection(ApiRequest r, Event e, Account caller, IEnumerable<Session> sessions, bool allSessions) => new PollSessionSelectionModel
        {
            IsUserModeratorForEvent = IsModerator(e, caller),
            AllowedSessionList = (allSessions ? new[] { new EventSessionSummaryModel { EventId = e.EventId, Title = "All Sessions", IsVisible = true,
                    StartDate = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(e.StartUtc, e.Guide.EventTimeZone), EndDate = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(e.EndUtc, e.Guide.EventTimeZone) } }
                : new EventSessionSummaryModel[0])
                .Concat(sessions.OrderBy(s => s.StartDate).Select(s => SessionSummary(r, caller, s))).ToList()
        };

        /// <summary>Sessions with posted polls that the caller may attend; the whole event (session id 0) if it has posted polls.</summary>
        private static object GetAllowedSessionsForUser(ApiRequest r)
        {
            var caller = OptionalCaller(r);
            var e = GuideEvent(r, caller);
            var reg = r.Store.RegistrationOf(e.EventId, caller);
            return SessionSelection(r, e, caller, r.Store.Sessions.Where(s => s.EventId == e.EventId && !s.IsCancelled && (reg == null || CanAttend(s, reg)) &&
                r.Store.Polls.Any(p => p.SessionId == s.EventSessionId && p.PostedOn != null && !p.IsDeleted)),
                r.Store.Polls.Any(p => p.EventId == e.EventId && p.SessionId == 0 && p.PostedOn != null && !p.IsDeleted));
        }

        /// <summary>Moderators get every session, and no whole-event entry: the moderator's poll list takes only session ids above 0; others none (IsUserModeratorForEvent false).</summary>
        private static object GetAllowedSessionsForModerator(ApiRequest r)
        {
            var caller = r.Caller();
            var e = GuideEvent(r, caller);
            return SessionSelection(r, e, caller, r.Store.Sessions.Where(s => s.EventId == e.EventId && !s.IsCancelled && IsModerator(e, caller)), false);
        }

        /// <summary>Posted polls of a session (sessionId 0: of the whole event).</summary>
        private static List<PollSummaryModel> PostedPolls(ApiRequest r, int sessionId)
        {
            var caller = OptionalCaller(r);
            var e = GuideEvent(r, caller);
            if (sessionId > 0) FindSession(r, e, sessionId);
            var reg = r.Store.RegistrationOf(e.EventId, caller);
            return r.Store.Polls.Where(p => p.EventId == e.EventId && p.SessionId == sessionId && p.PostedOn != null && !p.IsDeleted)
                .OrderBy(p => p.PostedOn).Select(p => PollSummary(r, reg, p)).ToList();
        }

        private static object GetUserPollListForSession(ApiRequest r) => PostedPolls(r, r.Int("selectedSessionId"));

        private static object GetUserPollListForEntireEvent(ApiRequest r) => PostedPolls(r, 0);

        /// <summary>Drafts and posted polls of the session.</summary>
        private static object GetModeratorPollListForSession(ApiRequest r)
        {
            var caller = r.Caller();
            var e = GuideEvent(r, caller);
            RequireModerator(e, caller);
            var sessionId = r.Int("selectedSessionId");
            if (sessionId > 0) FindSession(r, e, sessionId);
            return r.Store.Polls.Where(p => p.EventId == e.EventId && p.SessionId == sessionId && !p.IsDeleted)
                .OrderBy(p => p.PollId).Select(p => PollSummary(r, null, p)).ToList();
        }

        /// <summary>The posted poll with the caller's response taken apart: items ticked, free text.</summary>
        private static object GetPollDetailForRegistrant(ApiRequest r)
        {
            var caller = OptionalCaller(r);
            var e = GuideEvent(r, caller);
            var p = FindPoll(r, e, r.Int("pollId"), true);
            var response = ResponseOf(r, p, r.Store.RegistrationOf(e.EventId, caller));
            var names = p.Items.Select(ItemName).ToList();
            var answers = response == null ? new string[0] : Answers(p, response.Response);
            return new PollDetailModel
            {
                PollId = p.PollId,
                SessionId = p.SessionId,
                SessionTitle = SessionTitle(r, p.SessionId),
                QuestionType = p.QuestionType,
                Question = p.Question,
                HasResponded = response != null,
                ResponseDate = response?.RespondedUtc,
                Response = response?.Response,
                DefaultValue = p.DefaultValue,
                IncludeOtherOption = p.IncludeOtherOption,
                Items = p.Items.ToList(),
                IsSelected = names.Select(n => answers.Contains(n)).ToList(),
                OtherValue = p.IncludeOtherOption ? answers.FirstOrDefault(a => !names.Contains(a)) : null
            };
        }

        private static object GetPollDetailForModerator(ApiRequest r)
        {
            var caller = r.Caller();
            var e = GuideEvent(r, caller);
            RequireModerator(e, caller);
            var p = FindPoll(r, e, r.Int("pollId"), false);
            return new ModeratorPollDetailModel
            {
                PollId = p.PollId,
                SessionId = p.SessionId,
                SessionTitle = SessionTitle(r, p.SessionId),
                QuestionType = p.QuestionType,
                Question = p.Question,
                PostedOn = p.PostedOn,
                ResponsesCount = r.Store.PollResponses.Count(x => x.PollId == p.PollId),
                DefaultValue = p.DefaultValue,
                IncludeOtherOption = p.IncludeOtherOption,
                Items = p.Items.ToList()
            };
        }

        /// <summary>How often each answer was given (each ticked item of a multi-select counts), and by how many.</summary>
        private static object GetPollResponsesCounts(ApiRequest r)
        {
            var caller = r.Caller();
            var e = GuideEvent(r, caller);
            RequireModerator(e, caller);
            var p = FindPoll(r, e, r.Int("pollId"), false);
            var responses = r.Store.PollResponses.Where(x => x.PollId == p.PollId).ToList();
            return new GuidePollResponsesCountsModel
            {
                TotalCountOfAllResponses = responses.Count,
                ResponsesCounts = responses.SelectMany(x => Answers(p, x.Response)).GroupBy(a => a)
                    .Select(g => new GuidePollResponseCountModel { Response = g.Key, ResponseCount = g.Count() }).ToList()
            };
        }

        /// <summary>A registrant answers a posted poll once.</summary>
        private static object SubmitPollResponse(ApiRequest r)
        {
            var caller = r.Caller();
            var e = GuideEvent(r, caller);
            var p = FindPoll(r, e, r.Int("pollId"), true);
            var reg = Registered(r, e, caller);
            if (ResponseOf(r, p, reg) != null)
                throw new ApiError(ResultCodes.ActionAlreadyCompleted, "You have already answered this poll.");
            var response = r.Text("pollResponse")?.Trim();
            if (string.IsNullOrEmpty(response))
                throw new ApiError(ResultCodes.InvalidParameter, "Choose an answer first.");
            var names = p.Items.Select(ItemName).ToList();
            if (p.QuestionType == QuestionType.SingleCheckbox ? response != "Yes" && response != "No"
                    : !p.IncludeOtherOption && Answers(p, response).Any(a => !names.Contains(a)))
                throw new ApiError(ResultCodes.InvalidParameter, "This answer is not one of the poll's choices.");
            r.Store.PollResponses.Add(new PollResponse { PollId = p.PollId, RegistrationId = reg.RegistrationId, Response = response, RespondedUtc = DateTime.UtcNow });
            return true;
        }

        /// <summary>The event of a moderator's poll request, checked; and the poll's fields, checked.</summary>
        private static Event ModeratedPollEvent(ApiRequest r, AddPollModel model)
        {
            var caller = r.Store.Authenticate(model);
            var e = GuideEvent(r, caller, model.EventId);
            RequireModerator(e, caller);
            if (model.SessionId > 0) FindSession(r, e, model.SessionId);
            if (string.IsNullOrWhiteSpace(model.Question))
                throw new ApiError(ResultCodes.InvalidParameter, "The poll needs a question.");
            var options = (model.AnswerOptions ?? new List<string>()).Where(o => !string.IsNullOrWhiteSpace(o)).ToList();
            var most = model.QuestionType == QuestionType.MultiselectCheckbox ? 4 : 6;
            if (model.QuestionType != QuestionType.SingleCheckbox && (options.Count == 0 || options.Count > most))
                throw new ApiError(ResultCodes.InvalidParameter, $"This kind of poll takes from 1 to {most} answers.");
            return e;
        }

        private static void SetPoll(Poll p, AddPollModel model)
        {
            p.SessionId = model.SessionId;
            p.Question = model.Question.Trim();
            p.QuestionType = model.QuestionType;
            p.Items = model.QuestionType == QuestionType.SingleCheckbox ? new List<string>()
                : model.AnswerOptions.Where(o => !string.IsNullOrWhiteSpace(o)).Select(o => o.Trim()).ToList();
            p.IncludeOtherOption = model.IncludeOtherOption && model.QuestionType != QuestionType.SingleCheckbox;
            p.DefaultValue = model.DefaultAnswer;
        }

        /// <summary>A new draft; Data: its PollId.</summary>
        private static object AddPoll(ApiRequest r)
        {
            var model = r.BodyAs<AddPollModel>();
            var e = ModeratedPollEvent(r, model);
            var poll = new Poll { PollId = r.Store.NextId(r.Store.Polls, p => p.PollId), EventId = e.EventId };
            SetPoll(poll, model);
            r.Store.Polls.Add(poll);
            return (int?)poll.PollId;
        }

        private static object UpdatePoll(ApiRequest r)
        {
            var model = r.BodyAs<UpdatePollModel>();
            var poll = FindPoll(r, ModeratedPollEvent(r, model), model.PollId, false);
            if (poll.PostedOn != null)
                throw new ApiError(ResultCodes.ActionNotSupported, "A posted poll can't be changed.");
            SetPoll(poll, model);
            return true;
        }

        private static object DeletePoll(ApiRequest r)
        {
            var model = r.BodyAs<DeletePollModel>();
            var caller = r.Store.Authenticate(model);
            var e = GuideEvent(r, caller, model.EventId);
            RequireModerator(e, caller);
            FindPoll(r, e, model.PollId, false).IsDeleted = true;
            return true;
        }

        /// <summary>Posts a draft to the attendees. Data tells how it went (AccessDenied for a non-moderator).</summary>
        private static object PostPollWithResultCode(ApiRequest r)
        {
            var caller = r.Caller();
            var e = GuideEvent(r, caller);
            if (!IsModerator(e, caller)) return PostPollResultCode.AccessDenied;
            var poll = r.Store.Polls.FirstOrDefault(p => p.PollId == r.Int("pollId") && p.EventId == e.EventId && !p.IsDeleted);
            if (poll == null) return PostPollResultCode.GeneralError;
            poll.PostedOn ??= DateTime.UtcNow;
            return PostPollResultCode.Success;
        }

        #endregion
    }
}
