using System;
using System.Collections.Generic;

namespace Dalladex.Fentevik.Api.Models.Guide
{
    /// <summary>
    /// A meeting between attendees; StartDate and EndDate are the event's local wall clock.
    /// MeetingUserStatus is the status of the user who asked.
    /// </summary>
    public class MeetingModel
    {
        public int MeetingId { get; set; }
        public int EventId { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string Location { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public List<MeetingUserModel> MeetingUsers { get; set; }
        public MeetingUserStatuses MeetingUserStatus { get; set; }
        public bool IsMeetingCreatedByCurrentUser { get; set; }
    }

    public class MeetingUserModel
    {
        public int MeetingId { get; set; }
        public int UserId { get; set; }
        public string Email { get; set; }
        public bool IsMeetingCreator { get; set; }
        public MeetingUserStatuses MeetingUserStatus { get; set; }
    }
}
