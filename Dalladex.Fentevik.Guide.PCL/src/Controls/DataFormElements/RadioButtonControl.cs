/*
 * Shows a single-choice question as a radio group built from the element's Items, with an optional
 * Other text entry. The stored or default answer preselects a button. Checked changes write the
 * group's SelectedValue to Value, and Other edits write the group's OtherValue.
 */
using Dalladex.Fentevik.Api.Models.Common.FormElements;
using Dalladex.Fentevik.Guide.PCL.Controls.RadioButton;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.Controls.DataFormElements
{
    public class RadioButtonControl : DataFormElementControl<MobileRadioButtonFormElement>
    {
        public RadioButtonControl(MobileRadioButtonFormElement radioButtonFormElement) : base (radioButtonFormElement)
        {
            if (FormElement == null || FormElement.InvisibleToAttendee)
            {
                return;
            }

            // Applies the default only when no answer has been stored yet.
            if (FormElement.Value == null)
            {
                // A stored empty string is kept rather than replaced by the default.
                FormElement.Value = FormElement.DefaultValue;
            }

            var bindableRadioGroup = new RadioButtonGroupControl
            {
                ItemsSource = FormElement.Items,
                HasOther = FormElement.IncludeOtherOption,
                CaptionForegroundColor = (Color)Application.Current.Resources["TextColor"],
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(RadioButtonGroupControl)),
                SelectedValue = FormElement.Value
            };

            if (FormElement.IncludeOtherOption)
            {
                // Only the entry's text is seeded here. The group's own OtherValue is not set from
                // the element.
                bindableRadioGroup.OtherEntry.Text = FormElement.OtherValue;

                bindableRadioGroup.OtherEntry.TextChanged += (sender, e) =>
                    {
                        FormElement.OtherValue = bindableRadioGroup.OtherValue;
                    };
            }

            // Every checked change overwrites Value with the group's current selection.
            bindableRadioGroup.CheckedChanged += (sender, e) =>
                {
                    FormElement.Value = bindableRadioGroup.SelectedValue;
                };

            ControlStackLayout.Children.Add(bindableRadioGroup);
        }
    }
}
