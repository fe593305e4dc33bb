// Stands in for Azure Notification Hubs' Android client (WindowsAzure.Messaging): registrations are
// printed as "[notification hub] ..." instead of being sent to Azure.
using System;

namespace WindowsAzure.Messaging
{
    public class NotificationHub : Java.Lang.Object
    {
        private readonly string _hubPath;

        /// <summary>
        /// The connection string and context are not used here; the real client needs the
        /// connection string to reach Azure.
        /// </summary>
        public NotificationHub(string notificationHubPath, string connectionString, Android.Content.Context context) => _hubPath = notificationHubPath;

        public void UnregisterAll(string pnsHandle) => Console.WriteLine($"[notification hub] {_hubPath}: unregister all for {pnsHandle}");

        public TemplateRegistration RegisterTemplate(string pnsHandle, string templateName, string template, params string[] tags)
        {
            Console.WriteLine($"[notification hub] {_hubPath}: register template {templateName} for {pnsHandle}, tags {string.Join(",", tags)}: {template}");
            return new TemplateRegistration(templateName, tags);
        }
    }

    public class TemplateRegistration : Java.Lang.Object
    {
        internal TemplateRegistration(string templateName, string[] tags)
        {
            TemplateName = templateName;
            Tags = tags;
        }

        public string TemplateName { get; }
        public string[] Tags { get; }
    }
}
