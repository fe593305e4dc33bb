using System;
using System.Collections.ObjectModel;
using Dalladex.Fentevik.Api.Models;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.ViewModel.MyEvents;

namespace Dalladex.Fentevik.Guide.PCL.Helpers
{
    /// <summary>
    /// Holder of the signed-in user's event list. The list is fetched on the first read and
    /// cached; null means "not fetched yet" or "the last fetch failed", so the next read tries
    /// again.
    /// </summary>
    public class EventListHelper
    {
        // ReSharper disable once InconsistentNaming
        private static readonly Lazy<EventListHelper> _instance = new Lazy<EventListHelper>(() => new EventListHelper());
        public static EventListHelper Instance => _instance.Value;

        private ObservableCollection<MyEventListItemViewModel> _myEventList;

        public ObservableCollection<MyEventListItemViewModel> MyEventList
        {
            get
            {
                if (_myEventList == null)
                {
                    ReloadMyEventLists();
                }

                return _myEventList;
            }
            set => _myEventList = value;
        }

        /// <summary>
        /// Result code of the last fetch; null before the first one.
        /// </summary>
        public ResultCodes? LastFetchResultCode { get; private set; }

        /// <summary>
        /// Fetches the list again; on failure the list is left null and the code says why.
        /// </summary>
        public bool ReloadMyEventLists()
        {
            try
            {
                _myEventList = null;
                LastFetchResultCode = null;

                var result = GuideApiClient.GetMyEventListItems();
                if (result?.Data == null || result.ResultCode != ResultCodes.Success)
                {
                    LastFetchResultCode = result?.ResultCode ?? ResultCodes.ConnectionError;
                    return false;
                }

                LastFetchResultCode = result.ResultCode;
                _myEventList = ConvertModelHelper.ConvertApiMyEventListItemsToViewModels(result.Data);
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
