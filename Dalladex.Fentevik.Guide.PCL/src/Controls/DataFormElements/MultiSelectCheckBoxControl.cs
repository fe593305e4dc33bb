/*
 * Shows a multi-select question as a group of checkboxes built from the element's Items, with the
 * stored selection passed in through IsSelected. When an Other option is enabled, its free-text
 * value is seeded from the element and copied back on each edit. Setup errors are caught and
 * logged.
 */
using Dalladex.Fentevik.Api.Models.Common.FormElements;
using Dalladex.Fentevik.Guide.PCL.Controls.CheckBox;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.Controls.DataFormElements
{
    public class MultiSelectCheckBoxControl : DataFormElementControl<MobileMultiSelectCheckboxFormElement>
    {
        public MultiSelectCheckBoxControl(MobileMultiSelectCheckboxFormElement multiSelectFormElement) : base(multiSelectFormElement)
        {
            try
            {
                if (FormElement == null || FormElement.InvisibleToAttendee)
                {
                    return;
                }

                var checkBoxGroupControlGroup = new CheckBoxGroupControl
                {
                    ItemsSource = FormElement.Items,
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(CheckBoxGroupControl)),
                    CaptionForegroundColor = (Color)Application.Current.Resources["TextColor"],
                    HasOther = FormElement.IncludeOtherOption,
                    SelectedIndexes = FormElement.IsSelected
                };

                // The stored Other text is set on both the entry and the group before the handler
                // is attached, so the seeding does not write back.
                if (FormElement.IncludeOtherOption)
                {
                    checkBoxGroupControlGroup.OtherEntry.Text = FormElement.OtherValue;
                    checkBoxGroupControlGroup.OtherValue = FormElement.OtherValue;

                    // Copies the group's OtherValue rather than the entry's text, so the group
                    // decides what is stored.
                    checkBoxGroupControlGroup.OtherEntry.TextChanged += (sender, e) =>
                        {
                            FormElement.OtherValue = checkBoxGroupControlGroup.OtherValue;
                        };
                }

                ControlStackLayout.Children.Add(checkBoxGroupControlGroup);
            }
            catch(System.Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
