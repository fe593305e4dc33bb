/*
 * Returns true for null or empty text, the opposite of IsTextVisibleConverter.
 */
using System;
using System.Globalization;

using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;

using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.Converters
{
    public class IsTextNullConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // Evaluates to true if string is null or empty, otherwise false
                return string.IsNullOrEmpty((string)value);
            }
            catch (Exception x)
            {
	            // A non-string value makes the cast throw. The exception is logged and the result
	            // is true, as for empty text.
	            x.LogException();
                return true;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
