/*
 * Registers a Firebase token with the Azure notification hub for the signed-in user, then asks the
 * app's API to update that user's tags. Earlier registrations for the token are removed before a
 * template registration is added, so repeated calls do not pile up registrations. False comes back
 * for an empty token, a signed-out user, a failed API call or any exception.
 */
using System;
using System.Threading.Tasks;
using Android.Content;
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using WindowsAzure.Messaging;

namespace Dalladex.Fentevik.Guide.Android.Helpers
{
    public static class UpdateNotificationHub
    {
        public static async Task<bool> SendRegistrationToServer(string token, Context currentContext)
        {
            try
            {
                if (string.IsNullOrEmpty(token) || !SettingsHelper.Instance.IsUserSignedIn())
                {
                    return false;
                }

                // Registering
                {
                    // A positive UserId gives a tag such as "u-42" for id 42; otherwise the email
                    // address serves as the tag.
                    var userTag = SettingsHelper.Instance.UserId > 0
                        ? "u-" + SettingsHelper.Instance.UserId
                        : SettingsHelper.Instance.Email;
                    var tags = new[] { userTag };
                    await Task.Run(() =>
                    {
                        var hub = new NotificationHub(AppSettingsHelper.AzureNotificationHubPath(),
                            AppSettingsHelper.AzureNotificationHubListenEndPoint(),
                            currentContext);
                        hub.UnregisterAll(token);
                        // The template puts the hub's message property into data.message, which is
                        // the field FirebaseMessagingService reads, and marks the message high
                        // priority.
                        hub.RegisterTemplate(
                            token,
                            "FenteVikGuide",
                            "{\"data\":{\"message\":\"$(message)\"},\"priority\":\"high\"}",
                            tags);
                    });
                    // The token is stored only after both hub calls return without throwing. The
                    // final result then comes from the tag update, with a missing response
                    // counting as false.
                    SettingsHelper.Instance.PlatformNativePushNotificationToken = token;
                }

                // Success
                return (await GuideApiClient.UpdateAzureNotificationsTags())?.Data ?? false;
            }
            catch (Exception e)
            {
                e.LogException();
                return false;
            }
        }
    }
}
