using Dalladex.Fentevik.Api.Models.LeadRetrieval;
using Dalladex.Fentevik.LeadRetrieval.PCL.LocalizedResources;

namespace Dalladex.Fentevik.LeadRetrieval.PCL.Models
{
    /// <summary>
    /// An event row of the event list, grouped by the month and year the event starts.
    /// </summary>
    public class EventListItem : EventSummaryModel
    {
        public EventListItem(EventSummaryModel eventSummary)
        {
            EventId = eventSummary.EventId;
            EventName = eventSummary.EventName;
            ExhibitorId = eventSummary.ExhibitorId;
            ExhibitorName = eventSummary.ExhibitorName;
            EventStartDateInUtc = eventSummary.EventStartDateInUtc;
            EventEndDateInUtc = eventSummary.EventEndDateInUtc;
            Status = eventSummary.Status;
            IsLeadsAppEnabled = eventSummary.IsLeadsAppEnabled;
            IsSearchByNameEnabled = eventSummary.IsSearchByNameEnabled;
        }

        /// <summary>
        /// Local month and year of the start, e.g. "Mar 2024".
        /// </summary>
        public string GroupLabel => EventStartDateInUtc.ToLocalTime().ToString("MMM yyyy", strings.Culture);
    }
}
