/*
 * Converts a bound value into a flag for one-way bindings; converting back throws.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Dalladex.Fentevik.LeadRetrieval.PCL.Converters
{
    /// <summary>
    /// True when the bound string has content.
    /// </summary>
    public class IsTextVisibleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A non-string value becomes null through as, so it gives false; whitespace-only text
            // counts as content.
            return !string.IsNullOrEmpty(value as string);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
