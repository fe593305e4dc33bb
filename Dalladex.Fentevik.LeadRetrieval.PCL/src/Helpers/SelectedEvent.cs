using System;
using System.Collections.ObjectModel;
using System.Linq;
using Dalladex.Fentevik.Api.Models;
using Dalladex.Fentevik.Api.Models.LeadRetrieval;
using Dalladex.Fentevik.LeadRetrieval.PCL.Helpers.Extensions;
using Dalladex.Fentevik.LeadRetrieval.PCL.Models;

namespace Dalladex.Fentevik.LeadRetrieval.PCL.Helpers
{
    /// <summary>
    /// The event (and exhibitor) the user captures leads for, with its lead list and registrant
    /// list. A list set to null is fetched again on its next read.
    /// </summary>
    public class SelectedEvent
    {
        private static readonly Lazy<SelectedEvent> _instance = new Lazy<SelectedEvent>(() => new SelectedEvent());

        public static SelectedEvent Instance => _instance.Value;

        private SelectedEvent()
        {
        }

        private EventListItem _event;

        /// <summary>
        /// Picking another event drops the lists of the previous one and remembers the pick for
        /// the next start.
        /// </summary>
        public EventListItem Event
        {
            get => _event;
            set
            {
                _event = value;
                _leadList = null;
                _registrationList = null;
                Settings.Instance.LastEventId = value?.EventId;
            }
        }

        /// <summary>
        /// Result code of the last lead or registrant fetch; ConnectionError when no answer came.
        /// </summary>
        public ResultCodes? LastFetchResultCode { get; private set; }

        public bool IsLoaded()
        {
            return Event != null;
        }

        /// <summary>
        /// Selects the event with this id from the user's event list; stays unloaded when the list
        /// has none.
        /// </summary>
        public void Load(int eventId)
        {
            var eventListItem = EventList.Instance.Events?.FirstOrDefault(x => x.EventId == eventId);
            if (eventListItem != null)
            {
                Event = eventListItem;
            }
        }

        private ObservableCollection<LeadDetailsSummaryModel> _leadList;

        public ObservableCollection<LeadDetailsSummaryModel> LeadList
        {
            get
            {
                if (_leadList == null && IsLoaded())
                {
                    LoadLeadList();
                }
                return _leadList;
            }
            set => _leadList = value;
        }

        /// <summary>
        /// Fetches the exhibitor's leads for the event; on failure the list stays null and
        /// LastFetchResultCode tells why.
        /// </summary>
        public void LoadLeadList()
        {
            try
            {
                if (!IsLoaded())
                {
                    return;
                }

                var result = ApiClient.GetLeadList(Event.EventId, Event.ExhibitorId);
                LastFetchResultCode = result?.ResultCode ?? ResultCodes.ConnectionError;
                _leadList = result?.Data != null && result.ResultCode == ResultCodes.Success
                    ? new ObservableCollection<LeadDetailsSummaryModel>(result.Data)
                    : null;
            }
            catch (Exception ex)
            {
                ex.LogException();
                _leadList = null;
            }
        }

        private ObservableCollection<RegistrationListModel> _registrationList;

        public ObservableCollection<RegistrationListModel> RegistrationList
        {
            get
            {
                if (_registrationList == null && IsLoaded())
                {
                    LoadRegistrationList();
                }
                return _registrationList;
            }
            set => _registrationList = value;
        }

        private void LoadRegistrationList()
        {
            try
            {
                var result = ApiClient.GetRegistrationList(Event.EventId, Event.ExhibitorId);
                LastFetchResultCode = result?.ResultCode ?? ResultCodes.ConnectionError;
                _registrationList = result?.Data != null && result.ResultCode == ResultCodes.Success
                    ? new ObservableCollection<RegistrationListModel>(result.Data)
                    : null;
            }
            catch (Exception ex)
            {
                ex.LogException();
                _registrationList = null;
            }
        }
    }
}
