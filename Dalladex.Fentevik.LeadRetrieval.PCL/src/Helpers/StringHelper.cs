/*
 * Static string helpers for the view models: one checks that a string looks like an e-mail
 * address, the other puts a folder in front of an image name on UWP only. Both catch any
 * exception, log it through LogException and return a fallback (false or null) instead of
 * throwing.
 */
using System;
using System.Text.RegularExpressions;
using Dalladex.Fentevik.LeadRetrieval.PCL.Helpers.Extensions;
using Xamarin.Forms;

namespace Dalladex.Fentevik.LeadRetrieval.PCL.Helpers
{
    public static class StringHelper
    {
        private const string UwpImagesFolderName = "Images";

        public static bool IsEmailAddressValid(string email)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(email))
                {
                    return false;
                }

                email = email.ToLower();

                return Regex.IsMatch(email, @"[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?");
            }
            catch (Exception ex)
            {
                ex.LogException();
                return false;
            }
        }

        /// <summary>
        /// Returns the UWP image folder name with the image name appended to it if this is a UWP
        /// project, otherwise returns the original image name.
        /// </summary>
        public static string PrependFolderNameToUwpImageName(string imageName)
        {
            try
            {
                if (Device.RuntimePlatform == Device.UWP)
                {
                    // On UWP, "logo.png" becomes "Images/logo.png".
                    return UwpImagesFolderName + "/" + imageName;
                }
                return imageName;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return null;
            }
        }
    }
}
