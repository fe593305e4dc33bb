using System;
using Dalladex.Fentevik.Api.Models.Common.FormElements;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.Helpers
{
    /// <summary>
    /// Helpers for the survey and registration forms.
    /// </summary>
    public static class DataFormHelper
    {
        /// <summary>
        /// The keyboard for a text field that holds one of the attendee's contact fields, chosen
        /// by its caption: e-mail, phone or web address; any other field gets the default one.
        /// </summary>
        public static Keyboard GetKeyboardForInternalField(MobileShortTextFormElement formElement)
        {
            try
            {
                var caption = formElement?.Caption?.ToLowerInvariant() ?? string.Empty;
                if (caption.Contains("email") || caption.Contains("e-mail"))
                {
                    return Keyboard.Email;
                }

                if (caption.Contains("phone") || caption.Contains("mobile") || caption.Contains("fax"))
                {
                    return Keyboard.Telephone;
                }

                if (caption.Contains("website") || caption.Contains("url"))
                {
                    return Keyboard.Url;
                }

                return Keyboard.Default;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return Keyboard.Default;
            }
        }
    }
}
