/*
 * Compares the current time, converted into the selected event's time zone, with a session item's
 * start and end to decide whether it is live.
 */
using System;
using System.Globalization;

using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Sessions;

using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.Converters
{
    /// <summary>
    /// True while the bound session is running: the event's current time is between its start and
    /// its end.
    /// </summary>
    public class IsSessionLiveConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // Other items, or no loaded event, mean there is no session or time zone to
                // compare, so the result is not live.
                if (!(value is SessionListItemViewModel session) || !SelectedEventHelper.Instance.IsLoaded())
                {
                    return false;
                }

                // eventNow is null when the zone id is empty or unknown to the device, and the
                // session then reads as not live.
                var eventNow = DateTimeHelper.ConvertToRegionalDateTime(DateTime.UtcNow, SelectedEventHelper.Instance.EventInfo.EventTimeZone);
                // The start is inclusive and the end exclusive, so a 9:00–10:30 session is live at
                // 9:00 and not at 10:30.
                return eventNow.HasValue && session.StartDateInEventTimeZone <= eventNow.Value && eventNow.Value < session.EndDateInEventTimeZone;
            }
            catch (Exception ex)
            {
                // Any failure is logged and read as not live.
                ex.LogException();
                return false;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
