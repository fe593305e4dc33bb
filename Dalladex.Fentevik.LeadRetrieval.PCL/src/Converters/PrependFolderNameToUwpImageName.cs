using System;
using System.Globalization;
using Dalladex.Fentevik.LeadRetrieval.PCL.Helpers;
using Xamarin.Forms;

namespace Dalladex.Fentevik.LeadRetrieval.PCL.Converters
{
    /// <summary>
    /// Gives the image file named by the converter parameter, in the UWP images folder on UWP.
    /// The bound value is not read.
    /// </summary>
    public class PrependFolderNameToUwpImageName : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return StringHelper.PrependFolderNameToUwpImageName(parameter as string);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
