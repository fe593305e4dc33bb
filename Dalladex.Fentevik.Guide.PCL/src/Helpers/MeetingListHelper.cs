using System;
using System.Collections.ObjectModel;
using Dalladex.Fentevik.Api.Models;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Meetings;

namespace Dalladex.Fentevik.Guide.PCL.Helpers
{
    /// <summary>
    /// Holder of the user's meetings for the selected event. The list is fetched on the first read
    /// and cached; null means "not fetched yet" or "the last fetch failed".
    /// </summary>
    public class MeetingListHelper
    {
        // ReSharper disable once InconsistentNaming
        private static readonly Lazy<MeetingListHelper> _instance = new Lazy<MeetingListHelper>(() => new MeetingListHelper());
        public static MeetingListHelper Instance => _instance.Value;

        private ObservableCollection<MeetingListItemViewModel> _meetingList;

        public ObservableCollection<MeetingListItemViewModel> MeetingList
        {
            get
            {
                if (_meetingList == null)
                {
                    ReloadMeetingList();
                }

                return _meetingList;
            }
            set => _meetingList = value;
        }

        public ResultCodes? LastFetchResultCode { get; private set; }

        /// <summary>
        /// Fetches the meetings of the selected event again; without a selected event, or on
        /// failure, the list is left null.
        /// </summary>
        public bool ReloadMeetingList()
        {
            try
            {
                _meetingList = null;
                LastFetchResultCode = null;

                if (!SelectedEventHelper.Instance.IsLoaded())
                {
                    return false;
                }

                var result = GuideApiClient.GetMyMeetingListForEvent(SelectedEventHelper.Instance.EventInfo.EventId);
                if (result?.Data == null || result.ResultCode != ResultCodes.Success)
                {
                    LastFetchResultCode = result?.ResultCode ?? ResultCodes.ConnectionError;
                    return false;
                }

                LastFetchResultCode = result.ResultCode;
                _meetingList = ConvertModelHelper.ConvertApiMeetingListItemsToViewModels(result.Data);
                return true;
            }
            catch (Exception e)
            {
                e.LogException();
                LastFetchResultCode = ResultCodes.GeneralError;
                return false;
            }
        }
    }
}
