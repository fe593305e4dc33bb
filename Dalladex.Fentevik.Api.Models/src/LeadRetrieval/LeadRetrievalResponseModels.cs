using System;
using System.Collections.Generic;

namespace Dalladex.Fentevik.Api.Models.LeadRetrieval
{
    /// <summary>
    /// One row per event and exhibitor the user is staff of.
    /// </summary>
    public class EventSummaryModel
    {
        public enum EventStatus
        {
            Upcoming = 0,
            InProgress = 1,
            Past = 2
        }

        public int EventId { get; set; }

        public string EventName { get; set; }

        public int ExhibitorId { get; set; }

        public string ExhibitorName { get; set; }

        public DateTime EventStartDateInUtc { get; set; }

        public DateTime EventEndDateInUtc { get; set; }

        public EventStatus Status { get; set; }

        public bool? IsLeadsAppEnabled { get; set; }

        public bool IsSearchByNameEnabled { get; set; }
    }

    /// <summary>
    /// A registrant of the event, as listed for search by name.
    /// </summary>
    public class RegistrationListModel
    {
        public int RegistrationId { get; set; }

        public string RegistrationCode { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string Name => $"{FirstName} {LastName}".Trim();

        public string Email { get; set; }

        public string GroupLabel { get; set; }

        public bool IsLeadCaptured { get; set; }
    }

    /// <summary>
    /// A lead as shown in the exhibitor's lead list.
    /// </summary>
    public class LeadDetailsSummaryModel
    {
        public int LeadId { get; set; }

        public int RegistrationId { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string Email { get; set; }

        public string GroupLabel { get; set; }

        public int Rating { get; set; }
    }

    /// <summary>
    /// A lead with its rating, notes and the registration fields of the attendee.
    /// </summary>
    public class LeadDetailsModel
    {
        public int LeadId { get; set; }

        public int RegistrationId { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public int Rating { get; set; }

        public string Notes { get; set; }

        public Dictionary<string, string> RegistrationFields { get; set; }
    }
}
