/*
 * Contract for reading the current culture and setting the app's locale.
 */
using System.Globalization;

namespace Dalladex.Fentevik.LeadRetrieval.PCL.Interfaces {
    public interface ILocalize {
        CultureInfo GetCurrentCultureInfo();
        void SetLocale(CultureInfo ci);
    }
}
