/*
 * Holds one row of a meeting's attendee list: identity, display details, invitation status and
 * whether the person created the meeting. Rows are filled either by object initializers, as in
 * AddMeetingViewModel, or from an API meeting user combined with the matching entry in
 * SelectedEventHelper's attendee list.
 */
using Dalladex.Fentevik.Api.Models.Guide;
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.LocalizedResources;
using System;
using System.Linq;

namespace Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Meetings
{
    public class AttendeeForMeetingViewModel
    {
        public int MeetingId { get; set; }
        public int UserId { get; set; }
        public string AttendeeFirstName { get; set; }
        public string AttendeeLastName { get; set; }
        /// <summary>
        /// Gives the not-available text when either name is empty. Otherwise it follows the event's
        /// sort setting, so First Ana, Last Ruiz yields Ana Ruiz or Ruiz, Ana. It reads
        /// SelectedEventHelper on every get, so the event info must be loaded.
        /// </summary>
        public string AttendeeFullName {
            get
            {
                if (string.IsNullOrEmpty(AttendeeFirstName) || string.IsNullOrEmpty(AttendeeLastName))
                {
                    return strings.NotAvailableTitle;
                }

                return (SelectedEventHelper.Instance.EventInfo.SortAttendeesByFirstNameLastName) 
                    ? $"{AttendeeFirstName} {AttendeeLastName}".Trim()
                    : $"{AttendeeLastName}, {AttendeeFirstName}".Trim();
            }
        }
        public string Email { get; set; }
        public string AttendeeOrganization { get; set; }
        public string AttendeeTitle { get; set; }
        public string PhotoUri { get; set; }
        public MeetingUserStatuses MeetingUserStatus { get; set; }
        public bool IsMeetingCreator { get; set; }

        public AttendeeForMeetingViewModel()
        {
        }

        /// <summary>
        /// Matches the meeting user to the event attendee list by UserId. If the meeting user is
        /// null or has no match, every property keeps its default, so UserId stays 0 and the name
        /// shows as not available. Email, status and creator flag come from the meeting user, while
        /// names, organization, title and photo come from the event list.
        /// </summary>
        public AttendeeForMeetingViewModel(MeetingUserModel userForMeeting)
        {
            try
            {
                ViewModel.Event.AttendeeList.AttendeeListItemViewModel attendeeForMeeting =
                    SelectedEventHelper.Instance.AttendeeList.FirstOrDefault(x => x.UserId == userForMeeting?.UserId);

                if (userForMeeting == null || attendeeForMeeting == null)
                {
                    return;
                }

                MeetingId = userForMeeting.MeetingId;
                UserId = userForMeeting.UserId;
                Email = userForMeeting.Email;
                AttendeeFirstName = attendeeForMeeting.FirstName;
                AttendeeLastName = attendeeForMeeting.LastName;
                AttendeeOrganization = attendeeForMeeting.Organization;
                AttendeeTitle = attendeeForMeeting.Title;
                PhotoUri = attendeeForMeeting.PhotoUri;
                MeetingUserStatus = userForMeeting.MeetingUserStatus;
                IsMeetingCreator = userForMeeting.IsMeetingCreator;
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }
    }
}
