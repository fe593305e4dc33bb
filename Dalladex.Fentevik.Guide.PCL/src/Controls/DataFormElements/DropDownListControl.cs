/*
 * Shows a single-choice question as a picker filled from the element's Items, and writes the
 * chosen item's text into Value. The preselection is made before the change handler is attached,
 * so opening the control does not write an answer.
 */
using Dalladex.Fentevik.Api.Models.Common.FormElements;
using Dalladex.Fentevik.Guide.PCL.LocalizedResources;
using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.Controls.DataFormElements
{
    public class DropDownListControl : DataFormElementControl<MobileDropDownListFormElement>
    {
        public DropDownListControl(MobileDropDownListFormElement downListFormElement) : base(downListFormElement)
        {
            if (FormElement == null || FormElement.InvisibleToAttendee)
            {
                return;
            }

            // UWP gets no title. Other platforms show the localized prompt.
            var dropDownList = new Picker
            {
                Title = Device.RuntimePlatform == Device.UWP ? null : strings.Select,
                HorizontalOptions = LayoutOptions.Start,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                TextColor = (Color)Application.Current.Resources["TextColor"]
            };

            // Items are copied in the same order, so a picker index is also an index into
            // FormElement.Items, which the handler depends on.
            foreach (var item in FormElement.Items)
            {
                dropDownList.Items.Add(item);
            }

            // Preselects the item equal to the stored answer, else the default value; with no match
            // nothing is selected and the value is left unchanged.
            var selectedIndex = FormElement.Items.FindIndex(x => x == (FormElement.Value ?? FormElement.DefaultValue));

            if (selectedIndex > -1)
            {
                dropDownList.SelectedIndex = selectedIndex;
            }

            // Maps the picker's index back to the element's own item list to get the stored text.
            dropDownList.SelectedIndexChanged += (sender, e) =>
                {
                    var selectedPicker = (Picker)sender;
                    FormElement.Value = FormElement.Items[selectedPicker.SelectedIndex];
                };

            ControlStackLayout.Children.Add(dropDownList);
        }
    }
}
