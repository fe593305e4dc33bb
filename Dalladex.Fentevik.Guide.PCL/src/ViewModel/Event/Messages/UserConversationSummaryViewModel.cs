/*
 * Summary of one conversation for the list: the other user's identity and photo, the latest
 * message with its id and time, and the unread count, which polling updates in place.
 */
using System;

namespace Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Messages
{
    public class UserConversationSummaryViewModel
    {
        public int RecipientUserId { get; set; }
        public string RecipientEmail { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string PhotoUri { get; set; }
        /// <summary>
        /// Used by the list as its sort key and its polling cursor; a higher value means newer.
        /// </summary>
        public int LastMessageId { get; set; }
        public string LatestMessage { get; set; }
        public DateTime LatestMessageDateTime { get; set; }
        public int UnreadMessageCount { get; set; }

        public string UserFullName { get; set; }
        public string LastMessageDateTimeToDisplay { get; set; }
    }
}
