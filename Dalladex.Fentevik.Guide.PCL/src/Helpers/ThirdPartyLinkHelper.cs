/*
 * Builds Xamarin.Forms commands that open a profile, website or mail address through the
 * Xamarin.Essentials Launcher. Each factory returns null for a null or empty input, so a bound
 * control gets no command, and otherwise puts the input into a URI by plain concatenation.
 * Facebook and Twitter first try their app URI scheme on iOS and Android, falling back in the
 * catch to the web address, while other platforms and the remaining link kinds go straight to a
 * web or mailto URI.
 */
using System;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.Helpers
{
    public static class ThirdPartyLinkHelper
    {
        public static Command GetFacebookLinkCommand(string facebookHandle)
        {
            try
            {
                if (string.IsNullOrEmpty(facebookHandle)) { return null; }

                return new Command(() =>
                {
                    switch (Device.RuntimePlatform)
                    {
                        case Device.iOS:
                        case Device.Android:
                            try
                            {
                                // OpenAsync is not awaited, so this catch sees only exceptions
                                // raised synchronously, such as from building the Uri or starting
                                // the call.
                                Launcher.OpenAsync(new Uri("fb://profile/" + facebookHandle));
                            }
                            catch (Exception ex)
                            {
                                ex.LogException();
                                // The web profile is opened when the app link throws.
                                Launcher.OpenAsync(new Uri("https://www.facebook.com/" + facebookHandle));
                            }
                            break;
                        default:
                            // UWP and any other platform open the web profile directly.
                            Launcher.OpenAsync(new Uri("https://www.facebook.com/" + facebookHandle));
                            break;
                    }
                });
            }
            catch (Exception ex)
            {
                ex.LogException();
                return null;
            }
        }

        public static Command GetTwitterLinkCommand(string twitterHandle)
        {
            try
            {
                if (string.IsNullOrEmpty(twitterHandle)) { return null; }

                return new Command(() =>
                {
                    switch (Device.RuntimePlatform)
                    {
                        case Device.iOS:
                        case Device.Android:
                            try
                            {
                                // The app scheme takes the handle as a screen_name query value.
                                Launcher.OpenAsync(new Uri("twitter://user?screen_name=" + twitterHandle));
                            }
                            catch (Exception ex)
                            {
                                ex.LogException();
                                Launcher.OpenAsync(new Uri("https://www.twitter.com/" + twitterHandle));
                            }
                            break;
                        default:
                            Launcher.OpenAsync(new Uri("https://www.twitter.com/" + twitterHandle));
                            break;
                    }
                });
            }
            catch (Exception ex)
            {
                ex.LogException();
                return null;
            }
        }

        public static Command GetLinkedInLinkCommand(string linkedInHandle)
        {
            try
            {
                if (string.IsNullOrEmpty(linkedInHandle)) { return null; }

                return new Command(() =>
                {
                    // LinkedIn uses the web address on every platform.
                    Launcher.OpenAsync(new Uri("https://linkedin.com/" + linkedInHandle));
                });
            }
            catch (Exception ex)
            {
                ex.LogException();
                return null;
            }
        }

        public static Command GetWebsiteLinkCommand(string url)
        {
            try
            {
                if (string.IsNullOrEmpty(url)) { return null; }

                if (!url.StartsWith("http"))
                {
                    url = "http://" + url;
                }

                // The Uri is built when the command runs, so a malformed url throws then and is
                // caught inside the command.
                return new Command(() =>
                {
                    try
                    {
                        Launcher.OpenAsync(new Uri(url));
                    }
                    catch (Exception ex)
                    {
                        ex.LogException();
                    }
                });
            }
            catch (Exception ex)
            {
                ex.LogException();
                return null;
            }
        }

        public static Command GetEmailLinkCommand(string email)
        {
            try
            {
                if (string.IsNullOrEmpty(email)) { return null; }

                return new Command(() =>
                {
                    // The mailto URI hands the address to the device's mail handling.
                    Launcher.OpenAsync(new Uri("mailto:" + email));
                });
            }
            catch (Exception ex)
            {
                ex.LogException();
                return null;
            }
        }
    }
}
