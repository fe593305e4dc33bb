/*
 * Registers and unregisters the device for push notifications through Azure Notification Hubs,
 * using the current Firebase token. Registration fetches the token and returns the result of
 * UpdateNotificationHub.SendRegistrationToServer. Unregistration uses the caller's token, or the
 * current one when none is given, and removes every hub registration for it. Failures to get a
 * token are logged and become null, so both methods return false rather than throw.
 */
using System;
using System.Threading.Tasks;
using Android.Content;
using Android.Gms.Extensions;
using Firebase.Messaging;
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.Interfaces;
using WindowsAzure.Messaging;
[assembly: Xamarin.Forms.Dependency(typeof(Dalladex.Fentevik.Guide.Android.Helpers.PushNotificationsAndroidImplementation))]

namespace Dalladex.Fentevik.Guide.Android.Helpers
{
    public class PushNotificationsAndroidImplementation : IPushNotifications
    {
        /// <summary>
        /// This has no fallback to the application context, so it is null when no activity is
        /// current.
        /// </summary>
        private static Context CurrentContext => Xamarin.Essentials.Platform.CurrentActivity;

        public async Task<bool> RegisterForPushNotificationsAsync()
        {
            try
            {
                var token = await GetFirebaseToken();
                if (string.IsNullOrEmpty(token))
                {
                    return false;
                }

                var result = await UpdateNotificationHub.SendRegistrationToServer(token, CurrentContext);
                return result;
            }
            catch (Exception e)
            {
                e.LogException();
                return false;
            }
        }

        public async Task<bool> UnregisterFromPushNotificationsAsync(string token)
        {
            try
            {
                if (string.IsNullOrEmpty(token))
                {
                    token = await GetFirebaseToken();
                    if (string.IsNullOrEmpty(token))
                    {
                        return false;
                    }
                }

                // We need to unregister the token from azure 
                var hub = new NotificationHub(AppSettingsHelper.AzureNotificationHubPath(),
                                                AppSettingsHelper.AzureNotificationHubListenEndPoint(),
                                                CurrentContext);
                // UnregisterAll is a synchronous call, so it runs on the thread pool to keep the
                // calling thread free.
                await Task.Run(() => { hub.UnregisterAll(token); });
                return true;

            }
            catch (Exception e)
            {
                e.LogException();
                return false;
            }
        }

        private static async Task<string?> GetFirebaseToken()
        {
            try
            {
                // GetToken yields a Java object, and ToString gives the token text.
                return (await FirebaseMessaging.Instance.GetToken())?.ToString();
            }
            catch (Exception e)
            {
                e.LogException();
                return null;
            }
        }
    }
}
