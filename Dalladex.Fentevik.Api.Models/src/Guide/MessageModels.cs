/*
 * Holds the message data of the guide api. MessageModel serves both directions, and
 * IsOutgoingMessage tells them apart. The conversation models group messages by the other user.
 * SendMessageModel wraps one MessageModel together with the event id and the login details in a
 * single body.
 */
using System;
using System.Collections.Generic;

namespace Dalladex.Fentevik.Api.Models.Guide
{
    /// <summary>
    /// CreationDate is UTC. The recipient fields name who a sent message goes to.
    /// </summary>
    public class MessageModel
    {
        public int MessageId { get; set; }
        public string MessageText { get; set; }
        public DateTime CreationDate { get; set; }
        public bool Read { get; set; }
        public bool IsOutgoingMessage { get; set; }
        public string RecipientEmail { get; set; }
        public int RecipientUserId { get; set; }
    }

    public class UserConversationSummaryModel
    {
        public int RecipientUserId { get; set; }
        public string RecipientEmail { get; set; }
        /// <summary>
        /// The conversation's last message, with UnreadMessageCount kept as a separate number
        /// rather than derived from it.
        /// </summary>
        public MessageModel LastMessage { get; set; }
        public int UnreadMessageCount { get; set; }
    }

    public class EventMessagesForConversationModel
    {
        public int RecipientUserId { get; set; }
        public string RecipientEmail { get; set; }
        public List<MessageModel> Messages { get; set; }
    }

    public class SendMessageModel : GuideCredentialsModel
    {
        public int EventId { get; set; }
        public MessageModel Message { get; set; }

        public SendMessageModel(string email, string password, int eventId, MessageModel message) : base(email, password)
        {
            EventId = eventId;
            Message = message;
        }
    }
}
