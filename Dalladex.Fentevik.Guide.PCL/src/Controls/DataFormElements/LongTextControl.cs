/*
 * Shows a multi-line text question as an auto-growing editor. Every edit is copied into the
 * element's Value. Setup and the change handler each catch and log their own exceptions, so a
 * failure leaves the control empty or skips one update instead of stopping the form.
 */
using Dalladex.Fentevik.Api.Models.Common.FormElements;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.Controls.DataFormElements
{
    public class LongTextControl : DataFormElementControl<MobileShortTextFormElement>
    {
        public LongTextControl(MobileLongTextFormElement mobileLongTextFormElement) : base(mobileLongTextFormElement)
        {
            try
            {
                if (FormElement == null || FormElement.InvisibleToAttendee)
                {
                    return;
                }

                // The 800 width request is capped by the available space, with 150 as the minimum.
                // The editor starts with the stored answer, else the default.
                var longTextEditor = new Editor
                {
                    HorizontalOptions = LayoutOptions.Start,
                    WidthRequest = 800,
                    MinimumWidthRequest = 150,
                    TextColor = (Color)Application.Current.Resources["TextColor"],
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Editor)),
                    AutoSize = EditorAutoSizeOption.TextChanges,
                    Text = FormElement.Value ?? FormElement.DefaultValue
                };

                longTextEditor.TextChanged += OnEditorTextChanged;

                ControlStackLayout.Children.Add(longTextEditor);
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Stores every new text, including an empty one. Any non-empty text clears the
        /// validation-error flag, but clearing the text does not set the flag again.
        /// </summary>
        void OnEditorTextChanged(object sender, TextChangedEventArgs e)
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
