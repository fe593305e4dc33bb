/*
 * Turns a bound photo path or URI into an image source, falling back to a placeholder file.
 */
using System;
using System.Globalization;

using Dalladex.Fentevik.Guide.PCL.Helpers;

using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.Converters
{
    /// <summary>
    /// The photo at the bound URI, or the app's placeholder image when there is none.
    /// </summary>
    public class PhotoOrDefaultConverter : IValueConverter
    {
        /// <summary>
        /// Markup may override the placeholder name for each converter instance.
        /// </summary>
        public string DefaultImage { get; set; } = "placeholder.png";

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var photoUri = value as string;
            if (string.IsNullOrWhiteSpace(photoUri))
            {
                // Only the placeholder name gets the platform image-folder prefix; a bound path is
                // used as given.
                return ImageSource.FromFile(StringHelper.PrependFolderNameToUwpImageName(DefaultImage));
            }

            // A string that parses as an absolute URI is loaded from it; anything else, e.g.
            // "me.png", is read as a file name.
            return Uri.TryCreate(photoUri, UriKind.Absolute, out var uri) ? ImageSource.FromUri(uri) : ImageSource.FromFile(photoUri);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
