/*
 * Draws a CustomRadioButton as a native Android RadioButton and keeps the two in sync in both
 * directions. OnElementChanged builds the native button once, stores its theme text colors, and
 * copies the caption, checked state, color and font size. OnElementPropertyChanged applies later
 * changes one property at a time, and the CheckedChange handler writes taps back into
 * Element.Checked. UpdateTextColor is shared by both paths.
 */
using System;
using System.ComponentModel;
using Dalladex.Fentevik.Guide.PCL.Controls.RadioButton;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Xamarin.Forms.Platform.Android;
using AWidget = Android.Widget;
[assembly: Xamarin.Forms.ExportRenderer(typeof(CustomRadioButton), typeof(Dalladex.Fentevik.Guide.Android.Renderers.RadioButtonRenderer))]

namespace Dalladex.Fentevik.Guide.Android.Renderers
{
    public class RadioButtonRenderer : ViewRenderer<CustomRadioButton, AWidget.RadioButton>
    {
        /// <summary>
        /// Text colors of a fresh native button, kept so that Color.Default can restore the theme
        /// look after a custom color.
        /// </summary>
        private global::Android.Content.Res.ColorStateList DefaultTextColor { get; set; }

        public RadioButtonRenderer(global::Android.Content.Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<CustomRadioButton> e)
        {
            try
            {
                base.OnElementChanged(e);
                if (Control == null)
                {
                    var radioButton = new AWidget.RadioButton(Context);
                    // Captured before any SetTextColor call, so it holds the unmodified theme
                    // colors.
                    DefaultTextColor = radioButton.TextColors;
                    // Subscribed once, when the native control is created.
                    radioButton.CheckedChange += RadioButton_CheckedChange;
                    SetNativeControl(radioButton);
                }
                Control.Text = e.NewElement.Caption;
                Control.Checked = e.NewElement.Checked;
                UpdateTextColor();
                // A font size of zero or below keeps the native default size.
                if (e.NewElement.FontSize > 0)
                {
                    Control.TextSize = (float)e.NewElement.FontSize;
                }
            }
            catch (Exception exc)
            {
                exc.LogException();
            }
        }

        private void RadioButton_CheckedChange(object sender, AWidget.CompoundButton.CheckedChangeEventArgs e)
        {
            try
            {
                // Checked changes that arrive with no element attached are ignored.
                if (Element == null)
                {
                    return;
                }
                // Writing the element raises a Checked property change, which sets Control.Checked
                // to the value it already has.
                Element.Checked = e.IsChecked;
            }
            catch (Exception exc)
            {
                exc.LogException();
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                // With no control or element, the base handler is skipped as well.
                if (Control == null || Element == null)
                {
                    return;
                }
                base.OnElementPropertyChanged(sender, e);
                switch (e.PropertyName)
                {
                    case nameof(CustomRadioButton.Checked):
                        // The caption is also reassigned on every Checked change.
                        Control.Text = Element.Caption;
                        Control.Checked = Element.Checked;
                        break;
                    case nameof(CustomRadioButton.Caption):
                        Control.Text = Element.Caption;
                        break;
                    case nameof(CustomRadioButton.CaptionForegroundColor):
                        UpdateTextColor();
                        break;
                    case nameof(CustomRadioButton.FontSize):
                        if (Element.FontSize > 0)
                        {
                            Control.TextSize = (float)Element.FontSize;
                        }
                        break;
                }
            }
            catch (Exception exc)
            {
                exc.LogException();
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
                // Default means no color was chosen, so the stored theme colors are restored
                // instead of converting Default to an Android color.
                if (Element.CaptionForegroundColor == Xamarin.Forms.Color.Default)
                {
                    Control.SetTextColor(DefaultTextColor);
                }
                else
                {
                    Control.SetTextColor(Element.CaptionForegroundColor.ToAndroid());
                }
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }
    }
}
