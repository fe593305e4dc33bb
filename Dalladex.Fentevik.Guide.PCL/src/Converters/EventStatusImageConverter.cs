/*
 * Maps a MyEventListItemViewModel to a status image name, but only when the language setting is
 * null or "en-US". For any other language it returns an empty string, and
 * EventStatusStringConverter returns the status text instead. Its result always goes through
 * StringHelper.PrependFolderNameToUwpImageName.
 */
using System;
using System.Globalization;

using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.ViewModel.MyEvents;

using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.Converters
{
    public class EventStatusImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                var myEvent = value as MyEventListItemViewModel;
                // Any value that is not a MyEventListItemViewModel, including null, gives an empty
                // source.
                if (myEvent == null)
                {
                    return string.Empty;
                }

                // A null LanguageId counts as English here. EventStatusImageVisibleConverter uses
                // the same test.
                if (SettingsHelper.Instance.LanguageId != null && SettingsHelper.Instance.LanguageId != "en-US")
                {
                    return string.Empty;
                }

                var iconName = string.Empty;

                // A status outside these three cases leaves iconName empty, and that empty name is
                // still passed to the folder helper.
                switch (myEvent.Status)
                {
                    case MyEventListItemViewModel.EventStatus.Active:
                        iconName = "bt_active.png";
                        break;
                    case MyEventListItemViewModel.EventStatus.Upcoming:
                        iconName = "bt_upcoming.png";
                        break;
                    case MyEventListItemViewModel.EventStatus.Over:
                        iconName = "bt_ended.png";
                        break;
                }

                return StringHelper.PrependFolderNameToUwpImageName(iconName);
            }
            catch (Exception)
            {
                // Any failure gives an empty source instead of breaking the binding.
                return string.Empty;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
