/*
 * Contract for reading the current culture and setting the locale.
 */
using System.Globalization;

namespace Dalladex.Fentevik.Guide.PCL.Interfaces
{
    public interface ILocalize
    {
        CultureInfo GetCurrentCultureInfo();

        void SetLocale(CultureInfo ci);
    }
}
