/*
 * Holds one chat message ready for display. The constructor copies a MessageModel, converts its
 * creation time to local time and formats that with the culture of the string resources. Outgoing
 * messages get an empty sender photo, and incoming ones use the photo URI passed in.
 */
using System;
using Dalladex.Fentevik.Api.Models.Guide;
using Dalladex.Fentevik.Guide.PCL.LocalizedResources;

namespace Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Messages
{
    public class MessageViewCellModel
    {
        public int MessageId { get; set; }
        public DateTime MessageCreatedDateInLocalTime { get; set; }
        public string MessageCreatedDateDisplayString { get; set; }
        public string MessageText { get; set; } 
        public bool Read { get; set; }
        public bool IsOutgoingMessage { get; set; }
        public string SenderPhotoUri { get; set; }

        /// <summary>
        /// Leaves every property at its default.
        /// </summary>
        public MessageViewCellModel()
        {

        }

        public MessageViewCellModel(MessageModel messageModel, string recipientPhotoUri = null)
        {
            MessageId = messageModel.MessageId;
            MessageCreatedDateInLocalTime = messageModel.CreationDate.ToLocalTime();
            // The pattern gives an unpadded month, a two-digit day, a four-digit year and a
            // 12-hour time with the culture's AM/PM designator.
            MessageCreatedDateDisplayString = MessageCreatedDateInLocalTime.ToString("M/dd/yyyy h:mm tt", strings.Culture);
            MessageText = messageModel.MessageText;
            Read = messageModel.Read;
            IsOutgoingMessage = messageModel.IsOutgoingMessage;
            SenderPhotoUri = messageModel.IsOutgoingMessage ? string.Empty : recipientPhotoUri;
        }
    }
}
