using System;
using System.Threading.Tasks;
using Dalladex.Fentevik.Api.Models;
using Dalladex.Fentevik.Api.Models.Guide;
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.LocalizedResources;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Shared;
using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Notifications
{
    /// <summary>
    /// One notification in the list. Tapping an unread one marks it read on the server.
    /// </summary>
    public class NotificationListItemViewModel : BaseViewModel
    {
        private bool _isRead;

        public int NotificationId { get; set; }
        public string NotificationName { get; set; }
        public string NotificationText { get; set; }
        public DateTime SentDate { get; set; }
        public string SentDateDisplayString { get; set; }

        public bool IsRead
        {
            get => _isRead;
            set => SetProperty(ref _isRead, value);
        }

        public Command ItemTappedCommand { get; set; }

        public NotificationListItemViewModel()
        {
        }

        /// <summary>
        /// The sent date arrives in UTC and is shown in device local time, as messages are.
        /// </summary>
        public NotificationListItemViewModel(NotificationModel notification)
        {
            try
            {
                ItemTappedCommand = new Command(MarkAsRead);
                if (notification == null) return;

                NotificationId = notification.NotificationId;
                NotificationName = notification.NotificationName;
                NotificationText = notification.NotificationText;
                SentDate = notification.SentDate;
                SentDateDisplayString = notification.SentDate.ToLocalTime().ToString("M/dd/yyyy h:mm tt", strings.Culture);
                IsRead = notification.IsRead;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Already read notifications are not sent again; the flag changes only when the server
        /// confirms.
        /// </summary>
        private async void MarkAsRead()
        {
            try
            {
                if (IsRead) return;

                var apiResult = await Task.Run(() => GuideApiClient.MarkSelectedNotificationAsReadForUser(NotificationId));
                if (apiResult != null && apiResult.ResultCode == ResultCodes.Success && apiResult.Data)
                {
                    IsRead = true;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
