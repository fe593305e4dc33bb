/*
 * Ignores the bound value and returns true when LanguageId is null or "en-US". This matches the
 * case where EventStatusImageConverter returns an image.
 */
using System;
using System.Globalization;

using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.ViewModel.MyEvents;

using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.Converters
{
    public class EventStatusImageVisibleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                return SettingsHelper.Instance.LanguageId == null || SettingsHelper.Instance.LanguageId == "en-US";
            }
            catch (Exception)
            {
                // If reading the setting fails, the image stays visible, as in the English case.
                return true;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
