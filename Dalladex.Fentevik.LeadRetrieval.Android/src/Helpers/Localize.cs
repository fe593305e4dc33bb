/*
 * Android implementation of ILocalize, registered with the Xamarin.Forms DependencyService by the
 * assembly attribute: it reads the device locale as a .NET culture and applies a chosen culture to
 * the calling thread.
 */
using System.Globalization;
using System.Threading;
using Dalladex.Fentevik.LeadRetrieval.PCL.Interfaces;
using Xamarin.Forms;

[assembly: Dependency(typeof(Dalladex.Fentevik.LeadRetrieval.Android.Helpers.Localize))]

namespace Dalladex.Fentevik.LeadRetrieval.Android.Helpers
{
    public class Localize : ILocalize
    {
        public void SetLocale(CultureInfo ci)
        {
            // Both cultures change, so formatting and resource lookups on this thread follow ci,
            // while other threads keep theirs.
            Thread.CurrentThread.CurrentCulture = ci;
            Thread.CurrentThread.CurrentUICulture = ci;
        }

        /// <summary>
        /// Android uses "en_US" while .NET uses "en-US"; a culture .NET does not know falls back to
        /// its language part, then to "en".
        /// </summary>
        public CultureInfo GetCurrentCultureInfo()
        {
            var netLanguage = Java.Util.Locale.Default.ToString().Replace("_", "-");
            // Java's Locale can report Indonesian with the legacy code "in", which .NET does not
            // accept, so it is rewritten before the lookup.
            if (netLanguage == "in-ID")
            {
                netLanguage = "id-ID";
            }

            try
            {
                return new CultureInfo(netLanguage);
            }
            catch (CultureNotFoundException)
            {
                try
                {
                    return new CultureInfo(netLanguage.Split('-')[0]);
                }
                catch (CultureNotFoundException)
                {
                    return new CultureInfo("en");
                }
            }
        }
    }
}
