/*
 * Base row for event lists. It holds the event id, the name, and a group label that this class
 * never sets and that derived classes fill in.
 */
namespace Dalladex.Fentevik.Guide.PCL.ViewModel.Shared
{
    using Dalladex.Fentevik.Api.Models.Guide;
    using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;

    public class EventListItemViewModel
    {
        public int EventId { get; set; }
        public string EventName { get; set; }
        public string GroupLabel { get; set; }

        public EventListItemViewModel()
        {
        }
        public EventListItemViewModel(EventListItemModel apiEventSummary)
        {
            try
            {
                // A null summary leaves the id at 0 and the name null.
                if (apiEventSummary == null)
                {
                    return;
                }

                EventId = apiEventSummary.EventId;
                EventName = apiEventSummary.EventName;
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
