/*
 * Converts an integer count to a bool meaning "greater than zero", and back to 0 or 1.
 */
using System;
using System.Globalization;

using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.Converters
{
    public class IntToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Unboxing to int? lets null through, and null > 0 is false. So 3 gives true, while 0,
            // -2 and null give false. A boxed long or string throws.
            var result = (int?) value;
            const int acceptableResultingBoolValue = 0;
            return result > acceptableResultingBoolValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A round trip is lossy: 5 becomes true, then 1.
            if ((bool) value == false)
            {
                return 0;
            }

            return 1;
        }
    }
}
