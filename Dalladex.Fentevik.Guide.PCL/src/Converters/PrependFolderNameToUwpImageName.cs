using System;
using System.Globalization;

using Dalladex.Fentevik.Guide.PCL.Helpers;

using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.Converters
{
    /// <summary>
    /// The image named by the ConverterParameter (or the bound value), in the folder where the
    /// platform keeps the app's images; see StringHelper.PrependFolderNameToUwpImageName.
    /// </summary>
    public class PrependFolderNameToUwpImageName : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var imageName = parameter as string ?? value as string;
            return string.IsNullOrEmpty(imageName) ? null : StringHelper.PrependFolderNameToUwpImageName(imageName);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
