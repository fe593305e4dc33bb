/*
 * Keeps one shared meeting and its sorted attendee list for the guide's views. Load clears the
 * previous state, fetches the meeting by id through GuideApiClient, records the outcome in
 * LastFetchResultCode and then builds attendee view models from the meeting's users. While a
 * meeting is set, the attendee list is rebuilt on read whenever it is null. The sort order comes
 * from the event held by SelectedEventHelper, so that event must be set before attendees are
 * built.
 */
using System;
using System.Linq;
using Dalladex.Fentevik.Api.Models;
using Dalladex.Fentevik.Api.Models.Guide;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Meetings;
using System.Collections.ObjectModel;

namespace Dalladex.Fentevik.Guide.PCL.Helpers
{
    public class SelectedMeetingHelper
    {
        #region Singleton
        /// <summary>
        /// Lazy creates the single shared instance on the first read of Instance.
        /// </summary>
        static readonly Lazy<SelectedMeetingHelper> _instance = new Lazy<SelectedMeetingHelper>(() => new SelectedMeetingHelper());

        public static SelectedMeetingHelper Instance { get { return _instance.Value; } }

        #endregion Singleton

        #region Meeting Vars

        MeetingModel _meetingInfo;
        public MeetingModel MeetingInfo {
            get { return _meetingInfo; }
            set
            {
                // The list is cleared only when the meeting is cleared or when no meeting was set
                // before, so replacing one meeting with another keeps the current list.
                if (value == null || _meetingInfo == null)
                    AttendeesForMeeting = null;
                _meetingInfo = value;
            }
        }

        public int AttendeesForMeetingCount { get; set; }

        #region Attendees
        ObservableCollection<AttendeeForMeetingViewModel> _attendeesForMeeting;
        /// <summary>
        /// Returns null while no meeting is set; otherwise a null list is built from MeetingInfo on
        /// read, so a failed build is tried again on each read.
        /// </summary>
        public ObservableCollection<AttendeeForMeetingViewModel> AttendeesForMeeting { get { if (!IsLoaded()) return null; if (_attendeesForMeeting == null) LoadAttendeesForMeeting(MeetingInfo); return _attendeesForMeeting; } set { _attendeesForMeeting = value; } }

        #endregion Attendees

        public ResultCodes? LastFetchResultCode { get; set; }

        #endregion Meeting Vars

        #region Load

        public bool Load(int meetingId)
        {
            try
            {
                // Clearing first makes IsLoaded false and drops the old attendees, so a failed
                // fetch leaves no earlier meeting behind.
                MeetingInfo = null;
                LastFetchResultCode = null;

                ApiCommandResult<MeetingModel> result = GuideApiClient.GetMeeting(meetingId);
                if (result?.Data == null || result.ResultCode != ResultCodes.Success)
                {
                    // A missing result is reported as GeneralError.
                    LastFetchResultCode = result?.ResultCode ?? ResultCodes.GeneralError;
                    return false;
                }
                else
                    LastFetchResultCode = result?.ResultCode ?? ResultCodes.GeneralError;

                MeetingInfo = result.Data;

                // The return value is ignored, so Load reports success even when the attendees
                // could not be built.
                LoadAttendeesForMeeting(MeetingInfo);

                return true;
            }
            catch (Exception ex)
            {
                ex.LogException();
                // Exceptions are reported as GeneralError rather than as a server result code.
                LastFetchResultCode = ResultCodes.GeneralError;
                return false;
            }
        }

        private bool LoadAttendeesForMeeting(MeetingModel meetingInfo)
        {
            try
            {
                AttendeesForMeeting = null;

                // With no user list the attendees stay null and the getter retries later; an empty
                // user list gives an empty collection instead.
                if(meetingInfo?.MeetingUsers == null)
                    return false;

                if(meetingInfo.MeetingUsers.Count == 0)
                {
                    AttendeesForMeeting = new ObservableCollection<AttendeeForMeetingViewModel>();
                    return true;
                }    

                // The converted list is copied into a new sorted collection: with the event's
                // first-name setting, Ann Smith and Ann Brown put Ann Brown first, because equal
                // first names fall back to last name.
                ObservableCollection<AttendeeForMeetingViewModel> attendees = ConvertModelHelper.ConvertApiUsersForMeetingToViewModels(meetingInfo.MeetingUsers);
                if (attendees == null)
                    return false;

                //Sort setup is based off the selected event information
                AttendeesForMeeting = SelectedEventHelper.Instance.EventInfo.SortAttendeesByFirstNameLastName ?
                    new ObservableCollection<AttendeeForMeetingViewModel>(attendees.OrderBy(u => u.AttendeeFirstName).ThenBy(u => u.AttendeeLastName)) :
                    new ObservableCollection<AttendeeForMeetingViewModel>(attendees.OrderBy(u => u.AttendeeLastName).ThenBy(u => u.AttendeeFirstName));

                return true;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return false;
            }
        }

        #endregion Load

        #region Methods

        public bool IsLoaded()
        {
            // A meeting counts as loaded once MeetingInfo is set, even if its attendee list could
            // not be built.
            return MeetingInfo != null;
        }

        #endregion Methods
    }
}
