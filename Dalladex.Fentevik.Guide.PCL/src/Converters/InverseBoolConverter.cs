using System;
using System.Globalization;

using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.Converters
{
    /// <summary>
    /// Two-way negation of a bool; anything that is not true converts to true.
    /// </summary>
    public class InverseBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool isTrue && isTrue);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool isTrue && isTrue);
        }
    }
}
