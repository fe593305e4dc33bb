using System;
using System.Globalization;

using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.Converters
{
    /// <summary>
    /// True when the bound count is zero or missing, e.g. to show an empty-list message.
    /// </summary>
    public class IsEqualToZeroConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value == null || System.Convert.ToInt32(value, CultureInfo.InvariantCulture) == 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
