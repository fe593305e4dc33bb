/*
 * Maps a bound flag to one of two colours.
 */
using System;
using System.Globalization;

using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.Converters
{
    /// <summary>
    /// TrueColor for true, FalseColor for anything else.
    /// </summary>
    public class BoolToColorConverter : IValueConverter
    {
        /// <summary>
        /// Set in the markup that declares the converter; nothing in this class assigns either
        /// colour.
        /// </summary>
        public Color TrueColor { get; set; }

        public Color FalseColor { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null, non-bool or false value all give FalseColor.
            return value is bool isTrue && isTrue ? TrueColor : FalseColor;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
