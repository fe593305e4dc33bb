/*
 * Switch subclass carrying two extra bindable strings, TextOn and TextOff, each defaulting to an
 * empty string.
 */
using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.Controls
{
    public class NoTextSwitch : Switch
    {
        public static readonly BindableProperty TextOnProperty =
            BindableProperty.Create(nameof(TextOn), typeof(string), typeof(NoTextSwitch), string.Empty);

        public static readonly BindableProperty TextOffProperty =
            BindableProperty.Create(nameof(TextOff), typeof(string), typeof(NoTextSwitch), string.Empty);

        /// <summary>
        /// The wrappers go through GetValue and SetValue, so they return whatever a binding or
        /// style has set.
        /// </summary>
        public string TextOn
        {
            get => (string)GetValue(TextOnProperty);
            set => SetValue(TextOnProperty, value);
        }

        public string TextOff
        {
            get => (string)GetValue(TextOffProperty);
            set => SetValue(TextOffProperty, value);
        }
    }
}
