/*
 * Shows a numeric slider form element as a Slider with a label below it that displays the
 * whole-number value. The constructor builds both views only when the element exists and is not
 * hidden from the attendee. The slider's starting position comes from the element's stored value
 * or from its default. Each movement snaps the value to the element's Step and writes the integer
 * text to both the label and the element's Value, so after a change the two match.
 */
using System;
using Dalladex.Fentevik.Api.Models.Common.FormElements;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.Controls.DataFormElements
{
    public class SliderControl : DataFormElementControl<MobileSliderFormElement>
    {
        /// <summary>
        /// Gets slider. 
        /// </summary>
        private Slider Slider { get; set; }

        /// <summary>
        /// Gets slider label.
        /// </summary>
        private Label SliderLabel { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="SliderControl"/> class.
        /// called for each slider control.
        /// </summary>
        /// <param name="sliderFormElement">The slider form element. </param>
        public SliderControl(MobileSliderFormElement sliderFormElement) : base(sliderFormElement, true)
        {
            try
            {
                // An absent or hidden element leaves the control empty, with no slider, no label
                // and no handler.
                if (this.FormElement == null || this.FormElement.InvisibleToAttendee)
                {
                    return;
                }

                // The starting value is the element's Value if it parses as a double ("40" gives
                // 40), otherwise DefaultValue. Both color keys must exist in the application
                // resources; if one is missing, the exception is logged and no slider is added.
                this.Slider = new Slider
                {
                    HorizontalOptions = LayoutOptions.Start,
                    WidthRequest = 800,
                    MinimumWidthRequest = 150,
                    Maximum = this.FormElement.MaxValue,
                    Minimum = this.FormElement.MinValue,
                    Value = double.TryParse(this.FormElement.Value, out var answer) ? answer : this.FormElement.DefaultValue,
                    MinimumTrackColor = (Color)(Application.Current.Resources["SliderStartColor"]),
                    MaximumTrackColor = (Color)(Application.Current.Resources["SliderEndColor"]),
                };

                this.Slider.ValueChanged += this.SliderOnValueChanged;
                ControlStackLayout.Children.Add(this.Slider);

                // The label starts from the slider's initial value converted to an integer, which
                // is the same form the change handler writes later.
                this.SliderLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.Start,
                    HorizontalTextAlignment = TextAlignment.Center,
                    WidthRequest = 800,
                    MinimumWidthRequest = 150,
                    Text = Convert.ToInt32(this.Slider.Value).ToString(),
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    TextColor = (Color)(Application.Current.Resources["TextColor"]),
                    VerticalOptions = LayoutOptions.Start
                };

                ControlStackLayout.Children.Add(this.SliderLabel);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Value changed event handler.
        /// called whenever a user makes a movement with the slider.
        /// </summary>
        /// <param name="sender">The sender. </param>
        /// <param name="e">A <see cref="ValueChangedEventArgs"/>. </param>
        private void SliderOnValueChanged(object sender, ValueChangedEventArgs e)
        {
            try
            {
                // This snaps to the nearest multiple of Step: with Step 5, 12.6 becomes 2.52,
                // rounds to 3 and gives 15. Setting Slider.Value raises ValueChanged again, but 15
                // maps back to itself. Both rounding calls send halves to the even neighbor, and
                // the stored text is an integer, so with Step 0.5 a value of 2.5 is stored as "2".
                double newStep = Math.Round(e.NewValue / this.FormElement.Step);
                this.Slider.Value = newStep * this.FormElement.Step;
                string sliderText = Convert.ToInt32(this.Slider.Value).ToString();

                this.SliderLabel.Text = sliderText;
                this.FormElement.Value = sliderText;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
