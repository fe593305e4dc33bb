using System;
using System.Collections.ObjectModel;
using System.Linq;
using Dalladex.Fentevik.Api.Models;
using Dalladex.Fentevik.LeadRetrieval.PCL.Helpers.Extensions;
using Dalladex.Fentevik.LeadRetrieval.PCL.Models;

namespace Dalladex.Fentevik.LeadRetrieval.PCL.Helpers
{
    /// <summary>
    /// The events (one row per event and exhibitor) the signed-in user is staff of. Set to null,
    /// the list is fetched again on its next read.
    /// </summary>
    public class EventList
    {
        private static readonly Lazy<EventList> _instance = new Lazy<EventList>(() => new EventList());

        public static EventList Instance => _instance.Value;

        private EventList()
        {
        }

        /// <summary>
        /// Result code of the last fetch; ConnectionError when no answer came.
        /// </summary>
        public ResultCodes? LastFetchResultCode { get; private set; }

        private ObservableCollection<EventListItem> _events;

        public ObservableCollection<EventListItem> Events
        {
            get
            {
                if (_events == null && Settings.Instance.IsUserSignedIn())
                {
                    ReloadEventList();
                }
                return _events;
            }
            set => _events = value;
        }

        /// <summary>
        /// Fetches the list anew; on failure it is null and LastFetchResultCode tells why.
        /// </summary>
        public void ReloadEventList()
        {
            try
            {
                var result = ApiClient.GetEventList();
                LastFetchResultCode = result?.ResultCode ?? ResultCodes.ConnectionError;
                _events = result?.Data != null && result.ResultCode == ResultCodes.Success
                    ? new ObservableCollection<EventListItem>(result.Data.Select(x => new EventListItem(x)))
                    : null;
            }
            catch (Exception ex)
            {
                ex.LogException();
                _events = null;
            }
        }
    }
}
