/*
 * Two filter choices for an event list: upcoming or past events.
 */
namespace Dalladex.Fentevik.LeadRetrieval.PCL.ViewModel {

    public enum EventListFilters {
        UpcomingEvents,
        PastEvents
    }
}
