/*
 * Maps a MyEventListItemViewModel to a localized status word from the strings resources. It does
 * this only when LanguageId is set to something other than "en-US", the exact opposite of
 * EventStatusImageConverter's test. So for any one setting, exactly one of text or image is
 * produced.
 */
using System;
using System.Globalization;

using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.LocalizedResources;
using Dalladex.Fentevik.Guide.PCL.ViewModel.MyEvents;

using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.Converters
{
    public class EventStatusStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                var myEvent = value as MyEventListItemViewModel;
                // A non-event value, including null, gives empty text.
                if (myEvent == null)
                {
                    return string.Empty;
                }

                // A null LanguageId is treated as English, so no text is produced and the image
                // converter covers this case.
                if (SettingsHelper.Instance.LanguageId == null || SettingsHelper.Instance.LanguageId == "en-US")
                {
                    return string.Empty;
                }

                var statusText = string.Empty;

                // A status outside these three cases leaves statusText empty.
                switch (myEvent.Status)
                {
                    case MyEventListItemViewModel.EventStatus.Active:
                        statusText = strings.Active;
                        break;
                    case MyEventListItemViewModel.EventStatus.Upcoming:
                        statusText = strings.Upcoming;
                        break;
                    case MyEventListItemViewModel.EventStatus.Over:
                        statusText = strings.Ended;
                        break;
                }

                return statusText;
            }
            catch (Exception)
            {
                // Any exception, such as one from the settings singleton, gives empty text.
                return string.Empty;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
