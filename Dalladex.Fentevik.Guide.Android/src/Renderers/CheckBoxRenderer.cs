/*
 * Renders the shared CustomCheckBox as a native Android CheckBox and keeps the two in sync both
 * ways. Element changes update the caption, checked state, text color and font size of the native
 * control, and native taps write Checked back to the element. The native control is created once,
 * on the first OnElementChanged, when its original text colors are captured so that Color.Default
 * can restore them. Every handler logs and swallows exceptions.
 */
using Dalladex.Fentevik.Guide.PCL.Controls.CheckBox;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Xamarin.Forms.Platform.Android;
using Android.Content;
using Android.Widget;
using Xamarin.Forms;
using CheckBox = Android.Widget.CheckBox;
using Color = Xamarin.Forms.Color;
[assembly: ExportRenderer(typeof(CustomCheckBox), typeof(Dalladex.Fentevik.Guide.Android.Renderers.CheckBoxRenderer))]

namespace Dalladex.Fentevik.Guide.Android.Renderers
{
    public class CheckBoxRenderer : ViewRenderer<CustomCheckBox, CheckBox>
    {
        public CheckBoxRenderer(Context context) : base(context)
        {
        }

        /// <summary>
        /// These colors are captured from the fresh control before any custom color is applied.
        /// </summary>
        private global::Android.Content.Res.ColorStateList DefaultTextColor { get; set; }

        protected override void OnElementChanged(ElementChangedEventArgs<CustomCheckBox> e)
        {
            try
            {
                base.OnElementChanged(e);
                if (Control == null)
                {
                    var browser = new CheckBox(Context);
                    // The handler is attached only when the control is created, so it is never
                    // subscribed twice.
                    browser.CheckedChange += CheckBoxCheckedChange;
                    DefaultTextColor = browser.TextColors;

                    SetNativeControl(browser);
                }

                Control.Text = e.NewElement.Caption;
                Control.Checked = e.NewElement.Checked;
                UpdateTextColor();
                if (e.NewElement.FontSize > 0)
                {
                    // Android's TextSize setter takes scaled pixels. A FontSize of 0 or less keeps
                    // the native default.
                    Control.TextSize = (float)e.NewElement.FontSize;
                }
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            try
            {
                base.OnElementPropertyChanged(sender, e);
                if (Control == null || Element == null)
                {
                    return;
                }

                switch (e.PropertyName)
                {
                    case "Checked":
                        // The caption is refreshed together with the checked state.
                        Control.Text = Element.Caption;
                        Control.Checked = Element.Checked;
                        break;
                    case "CaptionForegroundColor":
                        UpdateTextColor();
                        break;
                    case "FontSize":
                        if (Element.FontSize > 0)
                        {
                            Control.TextSize = (float)Element.FontSize;
                        }
                        break;
                }
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
        }

        private void CheckBoxCheckedChange(object? sender, CompoundButton.CheckedChangeEventArgs? e)
        {
            try
            {
                if (Element == null)
                {
                    return;
                }

                // When this raises the "Checked" property change, OnElementPropertyChanged writes
                // back the same value. An unchanged value does not fire CheckedChange again, so
                // the round trip ends there.
                Element.Checked = e.IsChecked;
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
        }

        private void UpdateTextColor()
        {
            try
            {
                if (Control == null || Element == null)
                {
                    return;
                }

                // Color.Default means no caption color was chosen, so the colors captured at
                // creation are restored.
                if (Element.CaptionForegroundColor == Color.Default)
                {
                    Control.SetTextColor(DefaultTextColor);
                }
                else
                {
                    Control.SetTextColor(Element.CaptionForegroundColor.ToAndroid());
                }
            }
            catch (System.Exception e)
            {
                e.LogException();
            }
        }
    }
}
