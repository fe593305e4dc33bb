/*
 * Formats and checks strings for display: email validation, UWP image paths, and time or date
 * ranges for meetings and events. GetEventDateTimeString picks a layout from which values are
 * present, its flags, and whether start and end fall on the same calendar day in the event's time
 * zone, joining pieces from DateTimeHelper with " - ". Each method catches any exception, logs it,
 * and returns false or null.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.Helpers
{
    public static class StringHelper
    {
        #region Constants

        private const string UwpImagesFolderName = "Images";

        #endregion

        public static bool IsEmailAddressValid(string email)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(email))
                {
                    return false;
                }

                // Lowercasing lets the lowercase-only character classes below match mixed-case
                // input.
                email = email.ToLower();

                return Regex.IsMatch(email, @"[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?");
            }
            catch (Exception ex)
            {
                ex.LogException();
                return false;
            }
        }

        /// <summary>
        /// Returns the UWP image folder name with the image name appended to it if this is a UWP project, otherwise returns the original image name.
        /// </summary>
        /// <param name="imageName"></param>
        /// <returns></returns>
        public static string PrependFolderNameToUwpImageName(this string imageName)
        {
            try
            {
                if (Device.RuntimePlatform == Device.UWP)
                {
                    // For example "logo.png" becomes "Images/logo.png" on UWP and stays "logo.png"
                    // elsewhere.
                    return UwpImagesFolderName + "/" + imageName;
                }
                return imageName;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return null;
            }
        }

        public static string GetMeetingTimeString(DateTime startDateTime, DateTime endDateTime)
        {
            try
            {
                // No culture is passed, so the thread's current culture sets the AM/PM text, e.g.
                // "9:05 AM - 10:30 AM".
                return startDateTime.ToString("h:mm tt") + " - " + endDateTime.ToString("h:mm tt");
            }
            catch (Exception ex)
            {
                ex.LogException();
                return null;
            }
        }

        public static string GetEventDateTimeString(DateTime? startDateTime, DateTime? endDateTime, string timeZoneId, bool dateOnly = false, bool timeOnly = false, bool longMonthFormat = false, bool includeTimeForSingleDayEvents = false, bool includeTimeZone = true)
        {
            try
            {
                // Read before the null checks; a null LanguageId falls back to "en-US" for every
                // formatter call below.
                var languageId = SettingsHelper.Instance.LanguageId ?? SettingsHelper.DefaultLanguageId;

                if (!startDateTime.HasValue)
                {
                    return string.Empty;
                }

                // With only a start, all caller flags pass straight through to a single formatted
                // value.
                if (!endDateTime.HasValue)
                {
                    return DateTimeHelper.FormatDateTimeForDisplay(startDateTime, timeZoneId, languageId, includeTimeZone, dateOnly, timeOnly, longMonthFormat);
                }

                if (timeOnly)
                {
                    // The zone, if wanted, is attached only to the end time so it appears once.
                    return DateTimeHelper.FormatDateTimeForDisplay(startDateTime, timeZoneId, languageId, false, false, true) + " - " + DateTimeHelper.FormatDateTimeForDisplay(endDateTime, timeZoneId, languageId, includeTimeZone, false, true);
                }

                var initialTimeString = DateTimeHelper.FormatDateTimeForDisplay(startDateTime, timeZoneId, languageId, false, false, false, longMonthFormat);
                var endTimeString = DateTimeHelper.FormatDateTimeForDisplay(endDateTime, timeZoneId, languageId, false, false, false, longMonthFormat);
                // The day comparison uses the values converted for timeZoneId, so it follows the
                // event's local calendar; a null from either conversion returns an empty string.
                var initialDate = DateTimeHelper.ConvertToRegionalDateTime(startDateTime.Value, timeZoneId);
                var endDate = DateTimeHelper.ConvertToRegionalDateTime(endDateTime.Value, timeZoneId);

                if (!(initialDate.HasValue && endDate.HasValue))
                {
                    return string.Empty;
                }

                var fullDateTimeString = string.Empty;
                if (initialDate.Value.Date == endDate.Value.Date)
                {
                    // If this is a single day event...

                    if (dateOnly && includeTimeForSingleDayEvents)
                    {
                        // If we're only displaying dates but want to include time anyway, do so below separated by a marker
                        return DateTimeHelper.FormatDateTimeForDisplay(startDateTime, timeZoneId, languageId, false, true, false, longMonthFormat) + // Date, e.g. Aug 02
                               " - " + // Divider
                               DateTimeHelper.FormatDateTimeForDisplay(startDateTime, timeZoneId, languageId, false, false, true, false) + // Time, e.g. 09:00 PM
                               " - " + // Divider
                               DateTimeHelper.FormatDateTimeForDisplay(endDateTime, timeZoneId, languageId, includeTimeZone, false, true, false); // Time + time zone identifier
                    }

                    if (dateOnly)
                    {
                        // Date only

                        return DateTimeHelper.FormatDateTimeForDisplay(startDateTime, timeZoneId, languageId, false, true, false, longMonthFormat); // Date
                    }
                    // Else date + time

                    var endTimeOnlyString = endDate.Value.ToString("h:mm tt", CultureInfo.CreateSpecificCulture(languageId));

                    // Same day with time: the full start text followed by just the end's clock
                    // time in the language's culture, e.g. the start date and time then " - 5:00
                    // PM".
                    fullDateTimeString = initialTimeString + " - " + endTimeOnlyString;
                }
                else
                {
                    // This event ends on a different day than it starts...

                    if (initialDate.Value.Month == endDate.Value.Month && initialDate.Value.Year == endDate.Value.Year && dateOnly)
                    {
                        // Same month and year, dates only: the month is shown once, so days 2 and
                        // 5 of August give "Aug 02 - 05, " plus the year, or "August 02" first
                        // with longMonthFormat.
                        return
                            initialDate.Value.ToString(longMonthFormat ? "MMMM dd" : "MMM dd", CultureInfo.CreateSpecificCulture(languageId)) + // First month and numbered day of month
                            " - " +
                            (endDate.Value.ToString("dd, yyyy")); // Second numbered day of month and year
                    }

                    // Different months or years: two full dates joined by a dash.
                    if (dateOnly)
                    {
                        return DateTimeHelper.FormatDateTimeForDisplay(startDateTime, timeZoneId, languageId, false, true, false, longMonthFormat) + // Date
                               " - " + // Divider
                               DateTimeHelper.FormatDateTimeForDisplay(endDateTime, timeZoneId, languageId, false, true, false, longMonthFormat); // Date at end
                    }

                    fullDateTimeString = initialTimeString + " - " + endTimeString;
                }

                // Only the two date-and-time paths reach here; every date-only path has already
                // returned without a zone. The abbreviation is appended straight after the text.
                return includeTimeZone ? (fullDateTimeString + DateTimeHelper.FormatTimeZoneAbbrForDisplay(DateTimeHelper.GetAbbreviationForTimeZone(timeZoneId))) : fullDateTimeString;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return null;
            }
        }

        public static string GetAbbreviatedNameFromFullNameString(string fullName)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(fullName))
                {
                    return null;
                }

                // Split uses single spaces, so two adjacent spaces make components[1] empty, its
                // [0] throws, and the catch returns null.
                var components = fullName.Split(' ');

                // A single word comes back unchanged; "First Second Third" gives "First S" and
                // later words are dropped.
                if (components.Length <= 1)
                {
                    return fullName;
                }

                // First word followed by the first character of the second word
                return $"{components[0]} {components[1][0]}";
            }
            catch (Exception ex)
            {
                ex.LogException();
                return null;
            }
        }
    }
}
