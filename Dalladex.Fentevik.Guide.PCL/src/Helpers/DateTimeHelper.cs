using System;
using System.Globalization;
using System.Linq;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;

namespace Dalladex.Fentevik.Guide.PCL.Helpers
{
    /// <summary>
    /// Converts UTC times from the api to the event's time zone and formats them in the user's
    /// language, e.g. "Aug 02 9:00 PM (EDT)".
    /// </summary>
    public static class DateTimeHelper
    {
        private const string DateFormat = "MMM dd";
        private const string LongDateFormat = "MMMM dd";
        private const string TimeFormat = "h:mm tt";

        /// <summary>
        /// Returns an empty string for a missing time or one that cannot be converted to the zone.
        /// </summary>
        public static string FormatDateTimeForDisplay(DateTime? utcDateTime, string timeZoneId, string languageId, bool includeTimeZone, bool dateOnly, bool timeOnly, bool longMonthFormat = false)
        {
            try
            {
                if (!utcDateTime.HasValue)
                {
                    return string.Empty;
                }

                var regionalDateTime = ConvertToRegionalDateTime(utcDateTime.Value, timeZoneId);
                if (!regionalDateTime.HasValue)
                {
                    return string.Empty;
                }

                var dateFormat = longMonthFormat ? LongDateFormat : DateFormat;
                var format = dateOnly ? dateFormat : timeOnly ? TimeFormat : dateFormat + " " + TimeFormat;
                var formatted = regionalDateTime.Value.ToString(format, GetCulture(languageId));

                return includeTimeZone ? formatted + FormatTimeZoneAbbrForDisplay(GetAbbreviationForTimeZone(timeZoneId)) : formatted;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return string.Empty;
            }
        }

        /// <summary>
        /// The UTC time in the given zone, or null when the zone is unknown.
        /// </summary>
        public static DateTime? ConvertToRegionalDateTime(DateTime utcDateTime, string timeZoneId)
        {
            try
            {
                if (string.IsNullOrEmpty(timeZoneId))
                {
                    return null;
                }

                var timeZone = TimeZoneInfo.FindSystemTimeZoneById(ConvertTimeZoneIdForDevicePlatform(timeZoneId));
                return TimeZoneInfo.ConvertTimeFromUtc(DateTime.SpecifyKind(utcDateTime, DateTimeKind.Utc), timeZone);
            }
            catch (Exception ex)
            {
                ex.LogException();
                return null;
            }
        }

        /// <summary>
        /// " (EST)" for "EST"; empty when there is no abbreviation.
        /// </summary>
        public static string FormatTimeZoneAbbrForDisplay(string timeZoneAbbreviation)
        {
            return string.IsNullOrEmpty(timeZoneAbbreviation) ? string.Empty : " (" + timeZoneAbbreviation + ")";
        }

        /// <summary>
        /// The initials of the zone's standard name, e.g. "Eastern Standard Time" gives "EST"; a
        /// name without words, such as "UTC", is returned as it is.
        /// </summary>
        public static string GetAbbreviationForTimeZone(string timeZoneId)
        {
            try
            {
                if (string.IsNullOrEmpty(timeZoneId))
                {
                    return string.Empty;
                }

                var timeZone = TimeZoneInfo.FindSystemTimeZoneById(ConvertTimeZoneIdForDevicePlatform(timeZoneId));
                var words = timeZone.StandardName.Split(new[] {' '}, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length <= 1)
                {
                    return timeZone.StandardName;
                }

                return new string(words.Where(word => char.IsLetter(word[0])).Select(word => char.ToUpperInvariant(word[0])).ToArray());
            }
            catch (Exception ex)
            {
                ex.LogException();
                return string.Empty;
            }
        }

        /// <summary>
        /// The api sends Windows zone ids ("Eastern Standard Time"); the id this device knows the
        /// same zone by, or the id unchanged when the device does not know it.
        /// </summary>
        public static string ConvertTimeZoneIdForDevicePlatform(string timeZoneId)
        {
            try
            {
                return string.IsNullOrEmpty(timeZoneId) ? timeZoneId : TimeZoneInfo.FindSystemTimeZoneById(timeZoneId).Id;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return timeZoneId;
            }
        }

        /// <summary>
        /// Start and end already in the event's time zone: "Mon, Aug 02 9:00 AM - 10:30 AM", or
        /// with the end's date too when the session ends on another day.
        /// </summary>
        public static string FormatSessionDateTimeSummaryForDisplay(DateTime startDateTime, DateTime endDateTime, string languageId)
        {
            try
            {
                var culture = GetCulture(languageId);
                var start = startDateTime.ToString("ddd, " + DateFormat + " " + TimeFormat, culture);
                var end = startDateTime.Date == endDateTime.Date
                    ? endDateTime.ToString(TimeFormat, culture)
                    : endDateTime.ToString("ddd, " + DateFormat + " " + TimeFormat, culture);
                return start + " - " + end;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return string.Empty;
            }
        }

        private static CultureInfo GetCulture(string languageId)
        {
            try
            {
                return string.IsNullOrEmpty(languageId) ? CultureInfo.CurrentCulture : CultureInfo.CreateSpecificCulture(languageId);
            }
            catch (CultureNotFoundException)
            {
                return CultureInfo.CurrentCulture;
            }
        }
    }
}
