/*
 * Holds poll data in three views: PollSummaryModel for lists, PollDetailModel for an attendee
 * answering, and ModeratorPollDetailModel for a moderator, which carries a response count instead
 * of the user's own answer. Results arrive as GuidePollResponsesCountsModel.
 * PollSessionSelectionModel lists the sessions a moderator may choose and reuses
 * EventSessionSummaryModel for them.
 */
using System;
using System.Collections.Generic;

namespace Dalladex.Fentevik.Api.Models.Guide
{
    /// <summary>
    /// SessionId 0 means a poll for the whole event; a null PostedOn means a draft.
    /// </summary>
    public class PollSummaryModel
    {
        public int EventId { get; set; }
        public int PollId { get; set; }
        public string Question { get; set; }
        public QuestionType QuestionType { get; set; }
        public int SessionId { get; set; }
        public string SessionTitle { get; set; }
        public DateTime? PostedOn { get; set; }
        public bool HasResponded { get; set; }
        public DateTime? ResponseDate { get; set; }
        public string Response { get; set; }
    }

    /// <summary>
    /// Each of Items reads "text*!*description"; IsSelected runs parallel to Items.
    /// </summary>
    public class PollDetailModel
    {
        public int PollId { get; set; }
        public int SessionId { get; set; }
        public string SessionTitle { get; set; }
        public QuestionType QuestionType { get; set; }
        public string Question { get; set; }
        public bool HasResponded { get; set; }
        public DateTime? ResponseDate { get; set; }
        public string Response { get; set; }
        public string DefaultValue { get; set; }
        public bool IncludeOtherOption { get; set; }
        public List<string> Items { get; set; }
        /// <summary>
        /// Read by index with Items: with Items ["Red*!*warm", "Blue*!*cool"] and IsSelected
        /// [false, true], Blue is chosen and its description is "cool".
        /// </summary>
        public List<bool> IsSelected { get; set; }
        public string OtherValue { get; set; }
    }

    public class ModeratorPollDetailModel
    {
        public int PollId { get; set; }
        public int SessionId { get; set; }
        public string SessionTitle { get; set; }
        public QuestionType QuestionType { get; set; }
        public string Question { get; set; }
        public DateTime? PostedOn { get; set; }
        public int ResponsesCount { get; set; }
        public string DefaultValue { get; set; }
        public bool IncludeOtherOption { get; set; }
        /// <summary>
        /// The same kind of item list as the attendee view, but with no IsSelected list, since this
        /// view holds no answer of its own.
        /// </summary>
        public List<string> Items { get; set; }
    }

    public class GuidePollResponsesCountsModel
    {
        /// <summary>
        /// Sent as its own field next to the per-response counts, so a share is ResponseCount
        /// divided by this total; for example, 3 of 12 gives 25%.
        /// </summary>
        public int TotalCountOfAllResponses { get; set; }
        public List<GuidePollResponseCountModel> ResponsesCounts { get; set; }
    }

    public class GuidePollResponseCountModel
    {
        public string Response { get; set; }
        public int ResponseCount { get; set; }
    }

    /// <summary>
    /// The sessions whose polls the user may moderate.
    /// </summary>
    public class PollSessionSelectionModel
    {
        public bool IsUserModeratorForEvent { get; set; }
        public List<EventSessionSummaryModel> AllowedSessionList { get; set; }
    }
}
