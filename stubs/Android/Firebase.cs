// Stands in for Firebase Cloud Messaging (Xamarin.Firebase.Messaging) and the Google Play services
// task it returns: the token is made on this device; push messages come from the screen's "push"
// command, which calls the head's messaging service as FCM would.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Firebase.Messaging
{
    public class FirebaseMessagingService : Android.App.Service
    {
        public virtual void OnNewToken(string token) { }

        public virtual void OnMessageReceived(RemoteMessage message) { }
    }

    public class RemoteMessage : Java.Lang.Object
    {
        public RemoteMessage(IDictionary<string, string> data) => Data = data;

        public IDictionary<string, string> Data { get; }
    }

    public class FirebaseMessaging : Java.Lang.Object
    {
        private static readonly string DeviceToken = "fcm-" + Guid.NewGuid().ToString("N");

        public static FirebaseMessaging Instance { get; } = new FirebaseMessaging();

        /// <summary>This device's registration token (one per process run).</summary>
        public Android.Gms.Tasks.Task GetToken() => new Android.Gms.Tasks.Task(Task.FromResult(new Java.Lang.Object(DeviceToken)));
    }
}

namespace Android.Gms.Tasks
{
    public class Task : Java.Lang.Object
    {
        internal Task(System.Threading.Tasks.Task<Java.Lang.Object> result) => Result = result;

        internal System.Threading.Tasks.Task<Java.Lang.Object> Result { get; }
    }
}

namespace Android.Gms.Extensions
{
    public static class TasksExtensions
    {
        public static TaskAwaiter<Java.Lang.Object> GetAwaiter(this Android.Gms.Tasks.Task task) => task.Result.GetAwaiter();
    }
}
