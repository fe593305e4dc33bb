// Stands in for Mono.Android's Android.App: activities, services, the application context, pending
// intents and notifications (a notification is printed as "[notification] title: text").
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Views;
using AndroidStandIn;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string RoundIcon { get; set; }
        public bool MainLauncher { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public string Theme { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        public bool Exported { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) => Actions = actions;

        public string[] Actions { get; }
    }

    public class Activity : ContextThemeWrapper
    {
        protected internal virtual void OnCreate(Bundle savedInstanceState) { }

        protected internal virtual void OnStart() { }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [Android.Runtime.GeneratedEnum] Permission[] grantResults) { }

        /// <summary>The stand-in's user grants every permission asked for; the answer arrives later on the UI loop.</summary>
        public void RequestPermissions(string[] permissions, int requestCode)
        {
            foreach (var permission in permissions)
            {
                GrantedPermissions.Add(permission);
                Console.WriteLine($"[permission] granted {permission}");
            }
            var results = permissions.Select(p => Permission.Granted).ToArray();
            UiLoop.Current.Post(() => OnRequestPermissionsResult(requestCode, permissions, results));
        }

        /// <summary>No other app runs here: the intent is printed and no result comes back.</summary>
        public void StartActivityForResult(Intent intent, int requestCode) => Console.WriteLine($"[intent] {intent}");
    }

    public class Application : ContextWrapper
    {
        /// <summary>The running app's context (the launcher sets it to the started activity).</summary>
        public static Context Context { get; internal set; }
    }

    public class Service : ContextWrapper { }

    [Flags]
    public enum PendingIntentFlags
    {
        Immutable = 67108864,
        UpdateCurrent = 134217728,
    }

    public sealed class PendingIntent : Java.Lang.Object
    {
        private PendingIntent(Intent intent) => Intent = intent;

        internal Intent Intent { get; }

        /// <summary>
        /// The request code and flags are ignored here, while Android uses the request code to tell
        /// pending intents apart and UpdateCurrent to replace the extras of a matching one.
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(intent);
    }

    public enum NotificationImportance
    {
        High = 4,
    }

    public enum NotificationVisibility
    {
        Public = 1,
    }

    public class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
            Id = id;
            Name = name;
        }

        public string Id { get; }
        public string Name { get; }
        public NotificationVisibility LockscreenVisibility { get; set; }

        public void EnableVibration(bool vibration) { }

        public void EnableLights(bool lights) { }

        public void SetSound(Android.Net.Uri sound, Android.Media.AudioAttributes audioAttributes) { }
    }

    public class Notification : Java.Lang.Object
    {
        internal string Title;
        internal string Text;

        public class Builder : Java.Lang.Object
        {
            private readonly Notification _notification = new Notification();

            public Builder(Context context) { }

            public Builder(Context context, string channelId) { }

            /// <summary>
            /// This builder keeps only the title and text; the other settings are accepted and
            /// dropped, where Android applies them to the posted notification.
            /// </summary>
            public Builder SetChannelId(string channelId) => this;
            public Builder SetContentTitle(string title) { _notification.Title = title; return this; }
            public Builder SetContentText(string text) { _notification.Text = text; return this; }
            public Builder SetAutoCancel(bool autoCancel) => this;
            public Builder SetContentIntent(PendingIntent intent) => this;
            public Builder SetSmallIcon(int icon) => this;
            public Builder SetSound(Android.Net.Uri sound) => this;
            public Builder SetLights(Android.Graphics.Color argb, int onMs, int offMs) => this;
            public Builder SetVibrate(long[] pattern) => this;
            public Notification Build() => _notification;
        }
    }

    /// <summary>One notification shade for the device: channels are kept, notifications are printed.</summary>
    public class NotificationManager : Java.Lang.Object
    {
        private static readonly NotificationManager Shade = new NotificationManager();
        private readonly Dictionary<string, NotificationChannel> _channels = new Dictionary<string, NotificationChannel>();

        public static NotificationManager FromContext(Context context) => Shade;

        public NotificationChannel GetNotificationChannel(string channelId) => _channels.TryGetValue(channelId, out var channel) ? channel : null;

        public void CreateNotificationChannel(NotificationChannel channel) => _channels[channel.Id] = channel;

        /// <summary>
        /// The id is ignored here, so each call prints a new line, where Android replaces a shown
        /// notification that has the same id.
        /// </summary>
        public void Notify(int id, Notification notification) => Console.WriteLine($"[notification] {notification.Title}: {notification.Text}");
    }
}
