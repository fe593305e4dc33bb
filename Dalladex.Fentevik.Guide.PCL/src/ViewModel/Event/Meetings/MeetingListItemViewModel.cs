/*
 * Turns one API meeting into a read-only row for the meeting list. Every stored value is fixed in
 * the constructor, including the creator's name, which is looked up in SelectedEventHelper's
 * attendee list. The formatted date, invite message and status flags are computed on each read.
 */
using System;
using Dalladex.Fentevik.Api.Models.Guide;
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.LocalizedResources;
using System.Linq;

namespace Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Meetings
{
    public class MeetingListItemViewModel
    {
        public int EventId { get; }
        public int MeetingId { get; }
        public string MeetingTitle { get; }
        public string Description { get; }
        public string Location { get; }
        public DateTime StartDate { get; }
        public DateTime EndDate { get; }

        public string FormattedMeetingDate => StringHelper.GetMeetingTimeString(StartDate, EndDate);
        public MeetingUserStatuses MeetingUserStatus { get; }
        public bool IsMeetingCreatedByCurrentUser { get; }
        public string MeetingCreatorFullName { get; }
        public int ParticipantCount { get; }
        public string GroupLabel { get; }

        /// <summary>
        /// Uses the created-by text when declining is disabled for the event and the invited-by
        /// text otherwise. MeetingCreatorFullName stays null for meetings the current user created
        /// or when no creator is found, and string.Format then fills the placeholder with an empty
        /// string.
        /// </summary>
        public string InvitedByMessage => string.Format(
            SelectedEventHelper.Instance.EventInfo.IsDeclineMeetingDisabled ? strings.CreatedBy : strings.InvitedBy, MeetingCreatorFullName);

        public bool IsInvited => MeetingUserStatus == MeetingUserStatuses.Invited;
        public bool IsAccepted => MeetingUserStatus == MeetingUserStatuses.Accepted;
        public bool IsDeclined => MeetingUserStatus == MeetingUserStatuses.Declined;

        /// <summary>
        /// A null meeting leaves every property at its default, for example MeetingId 0 and a null
        /// creator name.
        /// </summary>
        public MeetingListItemViewModel(MeetingModel apiMeetingDetails)
        {
            try
            {
                if (null == apiMeetingDetails)
                {
                    return;
                }

                EventId = apiMeetingDetails.EventId;
                MeetingId = apiMeetingDetails.MeetingId;
                MeetingTitle = apiMeetingDetails.Title;
                Description = apiMeetingDetails.Description;
                Location = apiMeetingDetails.Location;
                IsMeetingCreatedByCurrentUser = apiMeetingDetails.IsMeetingCreatedByCurrentUser;


                if (!IsMeetingCreatedByCurrentUser)
                {
                    // MeetingUsers may be null, in which case no creator is found and the
                    // remaining fields are still set.
                    var meetingCreator = apiMeetingDetails.MeetingUsers?.FirstOrDefault(m => m.IsMeetingCreator);
                    if (meetingCreator != null)
                    {
#pragma warning disable 618
                        MeetingCreatorFullName = SelectedEventHelper.Instance.AttendeeList
                            .FirstOrDefault(m => m.UserId == meetingCreator.UserId)
                            ?.FullNameString;
#pragma warning restore 618
                    }
                }

                StartDate = apiMeetingDetails.StartDate;
                EndDate = apiMeetingDetails.EndDate;
                MeetingUserStatus = apiMeetingDetails.MeetingUserStatus;

                // A null MeetingUsers list counts as 0 participants.
                ParticipantCount = apiMeetingDetails.MeetingUsers?.Count ?? 0;
                // ToLocalTime converts from UTC unless the value's Kind is already Local. The long
                // date pattern D in the app's culture gives one label per local day, so meetings
                // on the same day share a group.
                DateTime start = StartDate.ToLocalTime();
                GroupLabel = start.ToString("D", strings.Culture);
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }
    }
}
