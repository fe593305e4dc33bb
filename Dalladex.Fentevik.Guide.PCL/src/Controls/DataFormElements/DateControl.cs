/*
 * Shows a date picker for a date form element and keeps the element's Value in step with it as an
 * invariant-culture short date string. The picker starts from the stored value, else the default,
 * else the current time. Both the first value and each later selection are written back to the
 * element.
 */
using System;
using System.Globalization;
using Dalladex.Fentevik.Api.Models.Common.FormElements;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.Controls.DataFormElements
{
    public class DateControl : DataFormElementControl<MobileDateFormElement>
    {
        public DateControl(MobileDateFormElement mobileDateFormElement)
            : base(mobileDateFormElement)
        {
            try
            {
                // Only the picker is skipped here; the base constructor has already added the
                // question and description labels.
                if (FormElement == null || FormElement.InvisibleToAttendee) return;

                // Value, DefaultValue and the current time are tried in that order and parsed with
                // the invariant culture, so stored strings must be in an invariant-readable form.
                var datePicker = new DatePicker
                {
                    Date = DateTime.Parse(FormElement.Value ?? FormElement.DefaultValue ?? DateTime.Now.ToString(CultureInfo.InvariantCulture), CultureInfo.InvariantCulture),
                    TextColor = (Color)Application.Current.Resources["TextColor"],
                    VerticalOptions = LayoutOptions.Start,
                    HorizontalOptions = LayoutOptions.StartAndExpand
                };
                // The date is written back at once, so the element holds a normalized
                // month/day/year value even if the user never picks one.
                FormElement.Value = datePicker.Date.ToString("d", CultureInfo.InvariantCulture);

                datePicker.DateSelected += (sender, e) =>
                {
                    FormElement.Value = e.NewDate.ToString("d", CultureInfo.InvariantCulture);
                };

                ControlStackLayout.Children.Add(datePicker);
            }
            catch (Exception ex)
            {
                // A date string that cannot be parsed lands here, is logged, and no picker is
                // added.
                ex.LogException();
            }
        }
    }
}
