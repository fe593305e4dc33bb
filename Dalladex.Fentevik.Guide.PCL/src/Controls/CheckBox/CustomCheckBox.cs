/*
 * Describes a check box as a set of bindable properties: caption, caption color, font size,
 * checked state and a starting value. The Checked setter is the only place that raises
 * CheckedChanged, and it does so only when the value actually changes. Setting DefaultValue routes
 * through that setter, so it can raise the event as well.
 */
using System;
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.Controls.CheckBox
{
    public class CustomCheckBox : View
    {
        public CustomCheckBox()
        {
        }

        /// <summary>
        /// CheckBoxGroupControl sets this to the box's build position, but it looks boxes up by
        /// their index in its Items instead.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Public so CheckBoxGroupControl can bind its own color and font size onto these; the
        /// color default is read from the application's TextColor resource when the class's static
        /// fields are initialized.
        /// </summary>
        public static readonly BindableProperty CaptionForegroundColorProperty =
            BindableProperty.Create(nameof(CaptionForegroundColor), typeof(Color), typeof(CustomCheckBox),
                (Color) Application.Current.Resources["TextColor"]);

        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(nameof(FontSize),
            typeof(double), typeof(CustomCheckBox), 12.0);

        /// <summary>
        /// The callback assigns through the Checked setter, whose equality check finds the value
        /// already stored and returns, so the assignment doesn't recurse.
        /// </summary>
        private static readonly BindableProperty CheckedProperty = BindableProperty.Create(nameof(Checked),
            typeof(bool), typeof(CustomCheckBox), default(bool), BindingMode.TwoWay, null,
            (bindable, oldValue, newValue) =>
            {
                try
                {
                    if (!(bindable is CustomCheckBox control))
                        return;
                    control.Checked = (bool) newValue;
                }
                catch (Exception e)
                {
                    e.LogException();
                }
            });

        /// <summary>
        /// Changing DefaultValue passes the new value through the Checked setter, which updates
        /// Checked and raises CheckedChanged when the value differs.
        /// </summary>
        private static readonly BindableProperty DefaultValueProperty = BindableProperty.Create(nameof(DefaultValue),
            typeof(bool), typeof(CustomCheckBox), false, BindingMode.TwoWay, null,
            (bindable, oldValue, newValue) =>
            {
                try
                {
                    if (!(bindable is CustomCheckBox control))
                        return;
                    control.Checked = (bool) newValue;
                }
                catch (Exception e)
                {
                    e.LogException();
                }
            });

        private static readonly BindableProperty CaptionProperty = BindableProperty.Create(
            nameof(Caption), typeof(string), typeof(CustomCheckBox), string.Empty, BindingMode.TwoWay);

        public bool Checked
        {
            get => (bool) GetValue(CheckedProperty);
            set
            {
                // Equal values return early, so CheckedChanged fires only on a real change, such
                // as false to true, and never twice in a row for the same state.
                if (Checked == value)
                    return;

                SetValue(CheckedProperty, value);
                // Raised after the stored value changes, so handlers that read Checked see the new
                // state.
                CheckedChanged?.Invoke(this, new EventArgs<bool>(value));
            }
        }

        public bool DefaultValue
        {
            get => (bool) GetValue(DefaultValueProperty);
            set => SetValue(DefaultValueProperty, value);
        }

        public string Caption
        {
            get => (string) GetValue(CaptionProperty);
            set => SetValue(CaptionProperty, value);
        }

        public Color CaptionForegroundColor
        {
            get => (Color) GetValue(CaptionForegroundColorProperty);
            set => SetValue(CaptionForegroundColorProperty, value);
        }

        public double FontSize
        {
            get => (double) GetValue(FontSizeProperty);
            set => SetValue(FontSizeProperty, value);
        }

        public event EventHandler<EventArgs<bool>> CheckedChanged;
    }
}
