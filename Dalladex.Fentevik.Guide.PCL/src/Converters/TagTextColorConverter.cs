/*
 * Turns a tag's hex colour string into a text Color. Missing values get "#FFFFFF", and failures
 * get the "TagDefaultTextColor" resource.
 */
using System;
using System.Globalization;

using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;

using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.Converters
{
    public class TagTextColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                var hexValue = value?.ToString();

                // The fallback only covers null or empty input. Any other text is handed to
                // Color.FromHex unchanged.
                return Color.FromHex(string.IsNullOrEmpty(hexValue) ? "#FFFFFF" : hexValue);
            }
            catch (Exception x)
            {
                x.LogException();
                // This resource lookup is unguarded, so a missing key would throw.
                return (Color)Application.Current.Resources["TagDefaultTextColor"];
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
