/*
 * Factory methods that build a fresh MenuItem for each fixed menu entry, pairing a localized title
 * with an icon value and its destination. Every call returns a new instance, so callers can change
 * one without affecting others. Most entries use a fixed one-character string as their icon; the
 * profile entry instead reads the current user profile from the shared SelectedEventHelper
 * instance.
 */
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;

namespace Dalladex.Fentevik.Guide.PCL.Models
{
    public static class MenuItems
    {
        public static MenuItem GetSearchEventsMenuItem()
        {
            return new MenuItem { Title = Guide.PCL.LocalizedResources.strings.SearchEvents, IconSource = "\xF002", Destination = MenuItem.Destinations.SearchEvents };
        }

        public static MenuItem GetProfileMenuItem()
        {
            // Falls back to the localized profile settings title when there is no profile or its
            // full name is null or empty. It falls back to the default profile image, with its
            // folder name prepended, when the profile has no photo URI. GetFullName is evaluated
            // twice, once for the test and once for the value.
            return new MenuItem { Title = string.IsNullOrEmpty(SelectedEventHelper.Instance.UserProfile?.GetFullName()) ? Guide.PCL.LocalizedResources.strings.ProfileSettings : SelectedEventHelper.Instance.UserProfile.GetFullName(), IconSource = string.IsNullOrEmpty(SelectedEventHelper.Instance.UserProfile?.PhotoUri) ? SelectedEventHelper.DefaultProfileImage.PrependFolderNameToUwpImageName() : SelectedEventHelper.Instance.UserProfile.PhotoUri, Destination = MenuItem.Destinations.Profile };
        }

        public static MenuItem GetMyEventsMenuItem()
        {
            return new MenuItem { Title = Guide.PCL.LocalizedResources.strings.MyEvents, IconSource = "\xF133", Destination = MenuItem.Destinations.MyEvents };
        }

        public static MenuItem GetReloadEventMenuItem()
        {
            return new MenuItem { Title = Guide.PCL.LocalizedResources.strings.ReloadEvent, IconSource = "\xF021", Destination = MenuItem.Destinations.ReloadEvent };
        }

        public static MenuItem GetSignInMenuItem()
        {
            return new MenuItem { Title = Guide.PCL.LocalizedResources.strings.LogIn, IconSource = "\xF2F6", Destination = MenuItem.Destinations.SignIn };
        }

        public static MenuItem GetSignOutMenuItem()
        {
            return new MenuItem { Title = Guide.PCL.LocalizedResources.strings.LogOut, IconSource = "\xF2F5", Destination = MenuItem.Destinations.SignOut };
        }

        public static MenuItem GetSettingsMenuItem()
        {
            return new MenuItem { Title = Guide.PCL.LocalizedResources.strings.Settings, IconSource = "\xF013", Destination = MenuItem.Destinations.Settings };
        }
    }
}
