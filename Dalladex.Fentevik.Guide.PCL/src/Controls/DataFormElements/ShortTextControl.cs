/*
 * Shows a single-line text question as an entry whose keyboard type is chosen by DataFormHelper
 * for the element. Each edit is copied into Value. Setup and the change handler each catch and log
 * exceptions on their own.
 */
using Dalladex.Fentevik.Api.Models.Common.FormElements;
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.Controls.DataFormElements
{
    public class ShortTextControl : DataFormElementControl<MobileShortTextFormElement>
    {
        public ShortTextControl(MobileShortTextFormElement shortTextFormElement) : base(shortTextFormElement)
        {
            try
            {
                if (FormElement == null || FormElement.InvisibleToAttendee)
                {
                    return;
                }

                // Starts with the stored answer, else the default. The 800 width request shrinks
                // to the space available, but not below 150.
                var shortTextEntry = new Entry
                {
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    WidthRequest = 800,
                    MinimumWidthRequest = 150,
                    TextColor = (Color)Application.Current.Resources["TextColor"],
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Entry)),
                    Text = FormElement.Value ?? FormElement.DefaultValue,
                    Keyboard = DataFormHelper.GetKeyboardForInternalField(FormElement)
                };

                shortTextEntry.TextChanged += OnEntryTextChanged;

                ControlStackLayout.Children.Add(shortTextEntry);
                // The filled ControlStackLayout is assigned as this control's Content here.
                Content = ControlStackLayout;
            }
            catch(System.Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Stores every new text, including an empty one. Non-empty text clears the
        /// validation-error flag, but emptying the field does not set it again.
        /// </summary>
        void OnEntryTextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                FormElement.Value = e.NewTextValue;
                if (!string.IsNullOrEmpty(e.NewTextValue))
                {
                    FormElement.HasValidationErrors = false;
                }
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
