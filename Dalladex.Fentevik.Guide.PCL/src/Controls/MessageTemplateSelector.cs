/*
 * Picks a row template for chat messages: outgoing messages get one template and incoming ones
 * another. Both templates are created once and reused for every item.
 */
using System;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Messages;
using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.Controls
{
    public class MessageTemplateSelector : DataTemplateSelector
    {
        private readonly DataTemplate _incomingDataTemplate;
        private readonly DataTemplate _outgoingDataTemplate;


        public MessageTemplateSelector()
        {
            // If creation fails, the exception is logged and the fields stay null, so later
            // selections return null.
            try
            {
                _incomingDataTemplate = new IncomingMessageDataTemplate();
                _outgoingDataTemplate = new OutgoingMessageDataTemplate();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            try
            {
                var messageViewCellModel = item as MessageViewCellModel;
                // Items that are not message cell models get no template.
                if (messageViewCellModel == null)
                    return null;

                return messageViewCellModel.IsOutgoingMessage ? _outgoingDataTemplate : _incomingDataTemplate;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return null;
            }
        }
    }
}
