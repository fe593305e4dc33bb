/*
 * Builds a date picker and a time picker side by side for a date-time form question, and keeps the
 * element's answer in step with them. The date is stored in Value as an invariant short date. The
 * time is stored as three strings: Hour on a 1 to 12 clock, Minute, and Meridiem. The constructor
 * seeds both pickers from stored answers or defaults, and picker events write every later change
 * back. The local selectedHour is shared between the constructor and the time handler's closure.
 */
using Dalladex.Fentevik.Api.Models.Common.FormElements;
using System;

using Xamarin.Forms;
using System.Globalization;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;

namespace Dalladex.Fentevik.Guide.PCL.Controls.DataFormElements
{
    public class DateTimeControl : DataFormElementControl<MobileDateTimeFormElement>
    {
        private const int HoursPerMeridiem = 12;

        public DateTimeControl(MobileDateTimeFormElement mobileDateTimeFormElement) : base(mobileDateTimeFormElement)
        {
            // A null or hidden element returns before any picker is built, so nothing is added to
            // the layout.
            if (FormElement == null || FormElement.InvisibleToAttendee)
            {
                return;
            }

            // The date comes from Value, else DefaultValue, else the current time, and is parsed
            // with the invariant culture. A string that does not parse throws out of the
            // constructor, because no try block surrounds this code.
            var datePicker = new DatePicker
            {
                Date = DateTime.Parse(FormElement.Value ?? FormElement.DefaultValue ?? DateTime.Now.ToString(CultureInfo.InvariantCulture), CultureInfo.InvariantCulture),
                TextColor = (Color)Application.Current.Resources["TextColor"],
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Start
            };
            // Writes the shown date back at once in the invariant "d" pattern (month/day/year), so
            // an element with no answer holds one even if the picker is never touched.
            FormElement.Value = datePicker.Date.ToString("d", CultureInfo.InvariantCulture);

            // Missing hour, minute and meridiem take their defaults and are stored on the element
            // before the picker time is built from them.
            FormElement.Hour = FormElement.Hour ?? FormElement.DefaultHour;
            FormElement.Minute = FormElement.Minute ?? FormElement.DefaultMinute;
            FormElement.Meridiem = FormElement.Meridiem ?? FormElement.DefaultMeridiem;

            var selectedHour = 0;
            var selectedMinutes = 0;

            // Converts the stored 12-hour clock to the picker's 24-hour clock. "12" AM gives 12 %
            // 12 = 0 (midnight), "12" PM gives 0 + 12 = 12, and "3" PM gives 15. An hour that does
            // not parse leaves 0.
            if (mobileDateTimeFormElement.Hour != null)
            {
                int.TryParse(mobileDateTimeFormElement.Hour, out selectedHour);
                selectedHour %= HoursPerMeridiem;
                if (mobileDateTimeFormElement.Meridiem == "PM")
                {
                    selectedHour += HoursPerMeridiem;
                }
            }

            if (FormElement.Minute != null)
            {
                // A minute that does not parse leaves 0.
                int.TryParse(FormElement.Minute, out selectedMinutes);
            }

            var timePicker = new TimePicker
            {
                Time = new TimeSpan(0, selectedHour, selectedMinutes, 0),
                TextColor = (Color)Application.Current.Resources["TextColor"],
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };

            datePicker.DateSelected += (sender, e) => { FormElement.Value = e.NewDate.ToString("d", CultureInfo.InvariantCulture); };

            // Reacts only to the Time property, because the picker raises PropertyChanged for
            // other properties too. The 24-hour value maps back to 12-hour: 15 becomes "3" PM, 12
            // becomes 0 and then "12" PM, and 0 becomes "12" AM.
            timePicker.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == TimePicker.TimeProperty.PropertyName)
                {
                    var selectedMeridiem = "AM";
                    selectedHour = timePicker.Time.Hours;
                    if (selectedHour >= HoursPerMeridiem)
                    {
                        selectedHour -= HoursPerMeridiem;
                        selectedMeridiem = "PM";
                    }
                    if (selectedHour == 0)
                    {
                        selectedHour = HoursPerMeridiem;
                    }
                    FormElement.Hour = selectedHour.ToString();
                    // Rounds minutes down to a multiple of 5 and clamps the result to 0..60, so 0
                    // to 4 minutes store "0" and 47 stores "45".
                    FormElement.Minute = (Math.Min(Math.Max(timePicker.Time.Minutes / 5, 0), HoursPerMeridiem) * 5).ToString();
                    FormElement.Meridiem = selectedMeridiem;
                }
            };

            var dateTimeLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal
            };

            dateTimeLayout.Children.Add(datePicker);
            dateTimeLayout.Children.Add(timePicker);

            ControlStackLayout.Children.Add(dateTimeLayout);
        }
    }
}
