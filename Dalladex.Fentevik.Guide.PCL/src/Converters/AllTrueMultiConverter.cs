/*
 * Multi-binding converter that combines several bound flags into a single bool.
 */
using System;
using System.Globalization;
using System.Linq;

using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.Converters
{
    /// <summary>
    /// True only when every bound value is true.
    /// </summary>
    public class AllTrueMultiConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Null or non-bool values count as false. An empty array gives true, because All holds
            // when there are no elements.
            return values != null && values.All(value => value is bool isTrue && isTrue);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
