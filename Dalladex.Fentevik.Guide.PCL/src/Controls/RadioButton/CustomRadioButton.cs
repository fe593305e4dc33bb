/*
 * Holds the bindable state of one radio option (whether it is checked, its caption, caption colour
 * and font size) as a View with no child content of its own. Every assignment to Checked is
 * reported through the CheckedChanged delegate, which RadioButtonGroupControl subscribes to so
 * that only one option stays selected.
 */
using System;

using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.LocalizedResources;

using Xamarin.Forms;


namespace Dalladex.Fentevik.Guide.PCL.Controls.RadioButton
{
    public class CustomRadioButton : View
    {
        /// <summary>
        /// The default colour is read from the application's resources when the type is first used,
        /// so Application.Current must already exist and hold a TextColor entry by then.
        /// </summary>
        public static readonly BindableProperty CaptionForegroundColorProperty = BindableProperty.Create(nameof(CaptionForegroundColor), typeof(Color), typeof(CustomRadioButton), (Color)Application.Current.Resources["TextColor"], BindingMode.TwoWay);
        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(nameof(FontSize), typeof(double), typeof(CustomRadioButton), 12.0, BindingMode.TwoWay);
        private static readonly BindableProperty CheckedProperty = BindableProperty.Create(nameof(Checked), typeof(bool), typeof(CustomRadioButton), false, BindingMode.TwoWay);
        private static readonly BindableProperty CaptionProperty = BindableProperty.Create(nameof(Caption), typeof(string), typeof(CustomRadioButton), default(string), BindingMode.TwoWay);

        public EventHandler<EventArgs<bool>> CheckedChanged;

        public int Id { get; set; }


        public bool Checked
        {
            get => (bool)GetValue(CheckedProperty);
            // The delegate is invoked on every assignment, including false and repeats of the
            // current value, with the assigned value as its argument.
            set
            {
                SetValue(CheckedProperty, value);
                CheckedChanged?.Invoke(this, new EventArgs<bool>(value));
            }
        }

        public string Caption
        {
            get => (string)GetValue(CaptionProperty);
            set => SetValue(CaptionProperty, value);
        }

        public Color CaptionForegroundColor
        {
            get => (Color)GetValue(CaptionForegroundColorProperty);
            set => SetValue(CaptionForegroundColorProperty, value);
        }

        public double FontSize
        {
            get => (double)GetValue(FontSizeProperty);
            set => SetValue(FontSizeProperty, value);
        }

        public CustomRadioButton()
        {
        }
    }
}
