using System;
using System.Globalization;
using Xamarin.Forms;

namespace Dalladex.Fentevik.LeadRetrieval.PCL.Converters
{
    /// <summary>
    /// Gives the converter parameter in upper case. The bound value is not read.
    /// </summary>
    public class StringToUpperConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (parameter as string)?.ToUpper(culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
