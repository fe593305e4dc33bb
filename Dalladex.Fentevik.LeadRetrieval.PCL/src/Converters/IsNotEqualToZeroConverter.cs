using System;
using System.Globalization;
using Xamarin.Forms;

namespace Dalladex.Fentevik.LeadRetrieval.PCL.Converters
{
    /// <summary>
    /// True for a count other than zero; null counts as zero.
    /// </summary>
    public class IsNotEqualToZeroConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ((int?)value ?? 0) != 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
