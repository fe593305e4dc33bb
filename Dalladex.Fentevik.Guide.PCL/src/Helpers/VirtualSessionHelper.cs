using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;

using Xamarin.Essentials;
using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.Helpers
{
    /// <summary>
    /// Opens a meeting link in the Zoom app when one can be built and the device can handle its
    /// protocol, otherwise in the default browser. Every helper catches and logs its own
    /// exceptions, so callers never see a throw.
    /// </summary>
    public static class VirtualSessionHelper
    {
        private const string HttpsProtocol = "https://";
        private const string ZoomDomainName = "zoom.us";

        private const string ZoomUwpProtocol = "zoommtg://";
        private const string ZoomAndroidIosProtocol = "zoomus://";

        private const string ZoomNativeAppUri = "zoom.us/join?confno={0}";
        private const string ZoomNativeAppUriPasswordParam = "&pwd={0}";

        /// <summary>
        ///     If a native app URI exists, open using the native app
        ///     Otherwise open the default browser with the original URI
        /// </summary>
        public static async Task JoinVirtualSessionInNativeApplication(string virtualSessionUri)
        {
            try
            {
                NativeAppUriDescriptor nativeAppDescriptor = GetNativeAppDescriptor(virtualSessionUri);

                // if we have a native app URI set and the device supports the protocol, open the virtual session using the native app
                if (!string.IsNullOrWhiteSpace(nativeAppDescriptor?.NativeAppUri))
                {
                    // The check is against the bare protocol, so a device with no Zoom app
                    // installed falls through to the browser below instead of failing to launch.
                    if (await Launcher.CanOpenAsync(nativeAppDescriptor.AppProtocol))
                    {
                        await Launcher.OpenAsync(nativeAppDescriptor.NativeAppUri);
                        // Return here so a successful app launch does not also open the browser.
                        return;
                    }
                }

                // Reached for unknown links, for a Zoom link with no "/j/<digits>" meeting id, and
                // when the app cannot open. A string that is not an absolute URI makes the Uri
                // constructor throw, and the exception is only logged.
                if (!string.IsNullOrWhiteSpace(virtualSessionUri))
                {
                    // launch the virtual session URI in the device's default browser as fallback
                    await Browser.OpenAsync(new Uri(virtualSessionUri));
                }
            }
            catch (Exception x)
            {
                // Logging is the only failure signal, so the user sees nothing happen.
                x.LogException();
            }
        }

        /// <summary>
        ///     Returns the known type of native app for the given URI, or Unknown type if URI is not for a known native app type
        /// </summary>
        private static NativeAppUriDescriptor.NativeAppType GetAppTypeFromUri(string uri)
        {
            // Only Zoom is recognised. Every other link gets Unknown and later opens in the
            // browser.
            try
            {
                // zoom
                if (IsZoomUri(uri))
                    return NativeAppUriDescriptor.NativeAppType.Zoom;

                // default
                return NativeAppUriDescriptor.NativeAppType.Unknown;
            }
            catch (Exception x)
            {
                x.LogException();
                return NativeAppUriDescriptor.NativeAppType.Unknown;
            }
        }

        /// <summary>
        ///     Returns a native app virtual session descriptor with all the information
        ///     required to open a virtual session
        /// </summary>
        /// <param name="originalUri"></param>
        /// <returns></returns>
        private static NativeAppUriDescriptor GetNativeAppDescriptor(string originalUri)
        {
            try
            {
                // Trim first so that leading spaces do not break the StartsWith protocol checks
                // that follow.
                originalUri = originalUri?.Trim();

                NativeAppUriDescriptor descriptor = new NativeAppUriDescriptor
                {
                    OriginalUri = originalUri
                };

                // A null or blank link returns a descriptor with no NativeAppUri, so the caller
                // skips the app branch.
                if (string.IsNullOrEmpty(originalUri))
                    return descriptor;

                descriptor.AppType = GetAppTypeFromUri(originalUri);

                // AppProtocol and NativeAppUri are set only for Zoom. Other types leave them null,
                // which sends the caller to the browser.
                switch (descriptor.AppType)
                {
                    case NativeAppUriDescriptor.NativeAppType.Zoom:
                        descriptor.AppProtocol = GetZoomAppProtocol();
                        descriptor.NativeAppUri = GetZoomNativeAppUri(originalUri);
                        break;
                }

                return descriptor;
            }
            catch (Exception x)
            {
                x.LogException();
                // A null descriptor is allowed here because the caller reads it through ?. and
                // falls back to the browser.
                return null;
            }
        }

        /// <summary>
        ///     Find out if the given uri is a valid zoom uri
        /// </summary>
        /// <param name="uri"></param>
        /// <returns></returns>
        private static bool IsZoomUri(string uri)
        {
            try
            {
                // Both the https web form and links already in app-protocol form count as Zoom.
                return IsZoomWebUri(uri) || IsZoomNativeAppUri(uri);
            }
            catch (Exception x)
            {
                x.LogException();
                return false;
            }
        }

        /// <summary>
        ///     Find out if the given uri is a valid zoom web uri
        /// </summary>
        /// <param name="uri"></param>
        /// <returns></returns>
        private static bool IsZoomWebUri(string uri)
        {
            try
            {
                if (string.IsNullOrEmpty(uri))
                    return false;

                // Plain http links are rejected, so they always open in the browser.
                if (!uri.StartsWith(HttpsProtocol, StringComparison.InvariantCultureIgnoreCase))
                    return false;

                // zoom virtual session url format: https://<subdomain>.zoom.us/j/<meeting id>?pwd=<password>

                var match = Regex.Match(uri, $"https://[0-9A-z.]*{ZoomDomainName}/");
                return match.Success;
            }
            catch (Exception x)
            {
                x.LogException();
                return false;
            }
        }

        /// <summary>
        ///     returns true if the uri provided is in the zoom native app uri format,
        ///     otherwise it returns false
        /// </summary>
        /// <param name="uri"></param>
        /// <returns></returns>
        private static bool IsZoomNativeAppUri(string uri)
        {
            try
            {
                if (string.IsNullOrEmpty(uri))
                    return false;

                // Either protocol is accepted whatever the current platform, and
                // GetZoomNativeAppUri handles the mismatch.
                bool isNativeAppUri = uri.StartsWith(ZoomUwpProtocol, StringComparison.InvariantCultureIgnoreCase) ||
                                       uri.StartsWith(ZoomAndroidIosProtocol, StringComparison.InvariantCultureIgnoreCase);

                return isNativeAppUri;
            }
            catch (Exception x)
            {
                x.LogException();
                return false;
            }
        }

        /// <summary>
        ///     Returns the appropriate app protocol to be used for opening Zoom native app
        /// </summary>
        /// <returns></returns>
        private static string GetZoomAppProtocol()
        {
            try
            {
                // UWP uses the desktop protocol and every other platform uses the mobile one. The
                // catch returns the mobile protocol.
                return Device.RuntimePlatform == Device.UWP ? ZoomUwpProtocol : ZoomAndroidIosProtocol;
            }
            catch (Exception x)
            {
                x.LogException();
                return ZoomAndroidIosProtocol;
            }
        }

        /// <summary>
        ///     Returns the native app zoom URI from the given uri if its of some known format
        ///     e.g. if Zoom web URI link is present, extract native app URI format from it
        /// </summary>
        private static string GetZoomNativeAppUri(string uri)
        {
            try
            {
                string protocol = GetZoomAppProtocol();

                // A link already in the current platform's protocol passes through unchanged. A
                // link in the other platform's protocol has no "/j/" and therefore yields null.
                if (uri.StartsWith(protocol, StringComparison.InvariantCultureIgnoreCase))
                    return uri;

                // zoom virtual session url format: https://<subdomain>.zoom.us/j/<meeting id>?pwd=<password>

                // extract id and password
                var idMatch = Regex.Match(uri, "/j/([0-9]+)");
                // With no numeric meeting id the method returns null and the caller opens the
                // original link in the browser.
                if (!idMatch.Success)
                    return null;

                string id = idMatch.Groups[1].Value;

                // Only the first pwd value is used, and it stops at the first character outside
                // the class, so a password containing '.' or '-' is cut short.
                var passwordMatch = Regex.Match(uri, @"pwd=([0-9A-z]+)");
                string password = passwordMatch.Success ? passwordMatch.Groups[1].Value : null;

                /*
                    zoom native appUri format:    
                    Desktop:  zoommtg://zoom.us/join?confno=12389898&pwd=dsfds
                    IOS/Android:   zoomus://zoom.us/join?confno=46245839 . 
    
                    Zoom mobile apps can be opened only if the mobile app/s are installed. 
                 */

                string appUri = protocol + string.Format(ZoomNativeAppUri, id);

                if (!string.IsNullOrWhiteSpace(password))
                    appUri += string.Format(ZoomNativeAppUriPasswordParam, password);

                return appUri;
            }
            catch (Exception x)
            {
                x.LogException();
                return null;
            }
        }
    }
}
