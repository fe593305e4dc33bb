// Stands in for Firebase Cloud Messaging (Xamarin.Firebase.Messaging) and the Google Play services
// task it returns: the device's token is kept in the app's folder, issued at the first start and
// rotated by the screen's "newtoken" command, each time handed to the head's messaging service;
// push messages come from the screen's "push" command, which calls that service as FCM would.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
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
        public static FirebaseMessaging Instance { get; } = new FirebaseMessaging();

        /// <summary>This device's registration token.</summary>
        public Android.Gms.Tasks.Task GetToken() => new Android.Gms.Tasks.Task(Task.FromResult(new Java.Lang.Object(Token())));

        /// <summary>The head's messaging service: the class that takes the MESSAGING_EVENT intent.</summary>
        internal static FirebaseMessagingService Service()
        {
            var type = AndroidStandIn.Launcher.Head.GetTypes().FirstOrDefault(t => typeof(FirebaseMessagingService).IsAssignableFrom(t)
                && t.GetCustomAttribute<Android.App.IntentFilterAttribute>()?.Actions.Contains("com.google.firebase.MESSAGING_EVENT") == true);
            return type == null ? null : (FirebaseMessagingService)Activator.CreateInstance(type);
        }

        /// <summary>At the app's start: a device that has no token yet is issued one.</summary>
        internal static void Start()
        {
            if (!File.Exists(TokenFile())) IssueToken();
        }

        /// <summary>The token kept on this device; the first one is issued when it is first needed.</summary>
        private static string Token()
        {
            var file = TokenFile();
            return File.Exists(file) ? File.ReadAllText(file) : IssueToken();
        }

        /// <summary>Issues a new token, keeps it and hands it to the app on its main loop; null when the app takes no messages.</summary>
        internal static string IssueToken()
        {
            var service = Service();
            if (service == null) return null;
            var token = "fcm-" + Guid.NewGuid().ToString("N");
            File.WriteAllText(TokenFile(), token);
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() => service.OnNewToken(token));
            return token;
        }

        /// <summary>Kept beside the app's preferences, so the token lasts across starts on one device.</summary>
        private static string TokenFile()
        {
            var folder = Environment.GetEnvironmentVariable("FENTEVIK_PREFERENCES_DIR");
            folder = string.IsNullOrEmpty(folder) ? AppContext.BaseDirectory : folder;
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, "firebase-token");
        }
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
