using System;
using System.Globalization;

using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.Converters
{
    /// <summary>
    /// Upper-cases the ConverterParameter (the pages bind without a path and pass a localized
    /// text); without a parameter, the bound value itself.
    /// </summary>
    public class StringToUpperConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var text = parameter as string ?? value as string;
            return text?.ToUpper(culture ?? CultureInfo.CurrentCulture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
