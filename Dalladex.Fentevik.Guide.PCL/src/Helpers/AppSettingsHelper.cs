namespace Dalladex.Fentevik.Guide.PCL.Helpers
{
    /// <summary>
    /// The app's fixed settings that the platform heads read, such as the push notification hub.
    /// </summary>
    public static class AppSettingsHelper
    {
        private const string NotificationHubPath = "fentevik-guide";
        private const string NotificationHubListenEndPoint = "Endpoint=sb://fentevik-guide.servicebus.windows.net/;SharedAccessKeyName=DefaultListenSharedAccessSignature;SharedAccessKey=YOUR_LISTEN_ACCESS_KEY";

        /// <summary>
        /// Name of the Azure notification hub that the devices register with.
        /// </summary>
        public static string AzureNotificationHubPath()
        {
            return NotificationHubPath;
        }

        /// <summary>
        /// Listen-only connection string of the notification hub.
        /// </summary>
        public static string AzureNotificationHubListenEndPoint()
        {
            return NotificationHubListenEndPoint;
        }
    }
}
