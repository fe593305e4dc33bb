/*
 * Handles Firebase Cloud Messaging events. A new token is forwarded to the notification hub
 * registration, and data messages become local notifications. A notification is shown only when
 * the data holds a non-empty "message" entry. All data entries travel as extras on an intent that
 * reopens MainActivity when the notification is tapped. On API 26 and later the notification goes
 * through a high-importance channel that is created on first use. Older versions set sound, lights
 * and vibration on the notification itself.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Media;
using Android.OS;
using Firebase.Messaging;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Debug = System.Diagnostics.Debug;
using Random = System.Random;

namespace Dalladex.Fentevik.Guide.Android.Helpers
{
    [Service(Exported = false), IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class FirebaseMessagingService : Firebase.Messaging.FirebaseMessagingService
    {
        private const string ChannelId = "FirebaseChannel";
        private const string ChannelName = "Event Alerts";
        private const string NotificationTitle = "Fentevik Guide";
        private const string MessageField = "message";
        // Falls back to the application context when no activity is in the foreground, for example
        // when a message arrives while the app is in the background.
        private static Context CurrentContext => Xamarin.Essentials.Platform.CurrentActivity ?? Application.Context;

        // The override must return void, so this is async void. Exceptions are caught here because
        // none could reach a caller. SendRegistrationToServer skips the registration unless a user
        // is signed in.
        public override async void OnNewToken(string token)
        {
            try
            {
                base.OnNewToken(token);
                await UpdateNotificationHub.SendRegistrationToServer(token, CurrentContext);
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }


        public override void OnMessageReceived(RemoteMessage message)
        {
            try
            {
                if (message == null)
                {
                    return;
                }

                // Only the data payload is read; any notification payload in the message is not
                // used here.
                ProcessNotification(message.Data);
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }


        private void ProcessNotification(IDictionary<string, string> data)
        {
            try
            {
                if (data == null)
                {
                    return;
                }

                // A missing key leaves messageBody null, and the empty check below then drops the
                // message.
                data.TryGetValue(MessageField, out var messageBody);
                if (string.IsNullOrEmpty(messageBody))
                {
                    return;
                }

                // The rest of the data will be sent as key-value pairs with which we are going to pass along to MainActivity
                var intent = new Intent(this, typeof(MainActivity));
                // ClearTop makes an existing MainActivity in the task receive this intent, with
                // the activities above it cleared, instead of a new copy being stacked on top.
                intent.AddFlags(ActivityFlags.ClearTop);
                foreach (var key in data.Keys)
                {
                    // Every entry is copied, including "message" itself, so MainActivity sees the
                    // full payload.
                    intent.PutExtra(key, data[key]);
                }

                // Request code 0 with the update flag means the PendingIntent carries the extras of
                // the latest message.
                var pendingIntent = PendingIntent.GetActivity(this, 0, intent, PendingIntentFlags.Immutable | PendingIntentFlags.UpdateCurrent);

                // Notification channels exist only from API 26, and older versions have no channel
                // API to call.
                if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
                {
                    ProcessNotificationWithChannelSupport(messageBody, pendingIntent);
                }
                else
                {
                    ProcessNotificationWithoutChannelSupport(messageBody, pendingIntent);
                }
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        private static void ProcessNotificationWithChannelSupport(string messageBody, PendingIntent? pendingIntent)
        {
            try
            {
                if (string.IsNullOrEmpty(messageBody))
                {
                    return;
                }

                var notificationManager = NotificationManager.FromContext(CurrentContext);
                if (notificationManager == null)
                {
                    return;
                }
                // The channel is created once and then reused. Android keeps a channel's
                // importance, sound and vibration as first created, so changing the settings below
                // affects only devices where the channel does not yet exist.
                var channel = notificationManager.GetNotificationChannel(ChannelId);
                //Adding Notification Channel (Only Android API 26 and up)
                if (channel == null)
                {
                    var soundUri = RingtoneManager.GetDefaultUri(RingtoneType.Notification);
                    var audioAttributes = new AudioAttributes.Builder()
                        .SetUsage(AudioUsageKind.Notification)
                        ?.Build();

                    channel = new NotificationChannel(ChannelId, ChannelName, NotificationImportance.High);
                    channel.EnableVibration(true);
                    channel.EnableLights(true);
                    channel.SetSound(soundUri, audioAttributes); //Sets the sound that should be played for notifications posted in this channel
                    channel.LockscreenVisibility = NotificationVisibility.Public;
                    notificationManager.CreateNotificationChannel(channel);
                }

                // Dispose releases only the managed wrapper; the channel stays registered with the
                // system.
                channel.Dispose();

                // We are creating the notification objet
                var notificationBuilder = new Notification.Builder(CurrentContext, ChannelId)
                    .SetChannelId(ChannelId)
                    .SetContentTitle(NotificationTitle)
                    .SetContentText(messageBody)
                    .SetAutoCancel(true) //Cancel the notification when tapped on
                    .SetContentIntent(pendingIntent)
                    .SetSmallIcon(Resource.Drawable.notify_icon)
                    .Build();

                // A random id means a new notification usually appears as its own entry instead of
                // replacing an earlier one.
                notificationManager.Notify(GenerateRandomNumber(), notificationBuilder);
                notificationBuilder.Dispose();
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        private static void ProcessNotificationWithoutChannelSupport(string messageBody, PendingIntent? pendingIntent)
        {
            try
            {
                var notificationBuilder = new Notification.Builder(CurrentContext)
                    .SetSmallIcon(Resource.Drawable.notify_icon)
                    .SetContentTitle(NotificationTitle)
                    .SetContentText(messageBody)
                    .SetAutoCancel(true) //Cancel the notification when the user tapped on it.
                    .SetSound(RingtoneManager.GetDefaultUri(RingtoneType.Notification))
                    .SetLights(Color.Green, 300, 1000)
                    .SetVibrate(new[] { 200L, 200L, 100L })
                    .SetContentIntent(pendingIntent);
                var notificationManager = NotificationManager.FromContext(CurrentContext);
                notificationManager?.Notify(GenerateRandomNumber(), notificationBuilder.Build());
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        // Returns a value from 0 to 9998 and uses a fresh Random on each call.
        private static int GenerateRandomNumber()
        {
            var random = new Random();
            return random.Next(9999);
        }
    }
}
