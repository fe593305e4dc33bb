using System;
using System.Globalization;
using System.Threading;
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Interfaces;
[assembly: Xamarin.Forms.Dependency(typeof(Dalladex.Fentevik.Guide.Android.Helpers.Localize))]

namespace Dalladex.Fentevik.Guide.Android.Helpers
{
    public class Localize : ILocalize
    {
        public void SetLocale(CultureInfo ci)
        {
            Thread.CurrentThread.CurrentCulture = ci;
            Thread.CurrentThread.CurrentUICulture = ci;
        }

        /// <summary>
        /// Android uses "en_US" while .NET uses "en-US", so underscores become hyphens before known
        /// mismatches are mapped.
        /// </summary>
        public CultureInfo GetCurrentCultureInfo()
        {
            var androidLocale = Java.Util.Locale.Default;
            var netLanguage = AndroidToDotnetLanguage(androidLocale
                .ToString()
                .Replace("_", "-")
            );

            try
            {
                // Tries the full tag first, then the language part alone, then "en" as the last
                // choice.
                return new CultureInfo(netLanguage);
            }
            catch (CultureNotFoundException)
            {
                // Use closest match when the .net framework doesn't support the platform culture
                try
                {
                    return new CultureInfo(ToDotnetFallbackLanguage(new PlatformCulture(netLanguage)));
                }
                catch (CultureNotFoundException)
                {
                    // we tried our best and still no luck! We will just use 'en' and hope for the best.
                    return new CultureInfo("en");
                }
            }
        }

        /// <summary>
        /// Maps Android locale tags that .NET rejects or spells another way; all other tags pass
        /// through unchanged.
        /// </summary>
        private string AndroidToDotnetLanguage(string androidLanguage)
        {
            // ms => Malay (Bruneit, Malaysia and Singapore)
            // in => Indoneasia
            // gsw => Alemanya Suitza
            var netLanguage = androidLanguage;
            switch (androidLanguage)
            {
                case "ms-BN":   // "Malaysian (Brunei)" not supported .NET culture 
                case "ms-MY":   // "Malaysian (Malaysia)" not supported .NET culture 
                case "ms-SG":   // "Malaysian (Singapore)" not supported .NET culture
                    {
                        netLanguage = "ms"; // closest supported
                        break;
                    }
                // Android reports Indonesian under the old code "in", which .NET knows as "id".
                case "in-ID":  // "Indonesian (Indonesia)" has different code in other platforms
                    {
                        netLanguage = "id-ID"; // correct code for .NET
                        break;
                    }
                case "gsw-CH":  // "Schwiizertüütsch (Swiss German)" not supported .NET culture
                    {
                        netLanguage = "de-CH"; // closest supported
                        break;
                    }

            }
            return netLanguage;

        }

        private string ToDotnetFallbackLanguage(PlatformCulture platCulture)
        {
            // For example, "fr-XX" falls back to "fr".
            var netLanguage = platCulture.LanguageCode; // use the first part of the identifier (two chars, usually);
            if (platCulture.LanguageCode == "gsw")
            {
                netLanguage = "de-CH"; // equivalent to German (Switzerland) for this app
            }
            return netLanguage;
        }
    }
}
