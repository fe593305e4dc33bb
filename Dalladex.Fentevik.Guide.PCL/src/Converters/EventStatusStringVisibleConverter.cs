/*
 * Ignores the bound value and returns true only when LanguageId is set to something other than
 * "en-US". This is the inverse of EventStatusImageVisibleConverter.
 */
using System;
using System.Globalization;

using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.ViewModel.MyEvents;

using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.Converters
{
    public class EventStatusStringVisibleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                return SettingsHelper.Instance.LanguageId != null && SettingsHelper.Instance.LanguageId != "en-US";
            }
            catch (Exception)
            {
                // If reading the setting fails, the text is hidden.
                return false;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
