/*
 * Turns a tag's hex colour string into a background Color, with a fixed fallback when the value is
 * missing.
 */
using System;
using System.Globalization;

using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;

using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.Converters
{
    public class TagBackgroundColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                var hexValue = value?.ToString();

                // Null or empty text uses "#0079BD". Any other text goes straight to
                // Color.FromHex, and text that cannot be parsed lands in the catch.
                return Color.FromHex(string.IsNullOrEmpty(hexValue) ? "#0079BD" : hexValue);
            }
            catch (Exception x)
            {
                x.LogException();
                // On failure the background is Transparent.
                return Color.Transparent;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
