using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.Controls
{
    /// <summary>
    /// Row of stars for a rating from 0 to 5; the platform renderer draws the stars and sets
    /// Value when one is tapped, unless IsReadOnly.
    /// </summary>
    public class RatingControl : View
    {
        public static readonly BindableProperty ValueProperty =
            BindableProperty.Create(nameof(Value), typeof(int), typeof(RatingControl), 0, BindingMode.TwoWay);

        public static readonly BindableProperty IsReadOnlyProperty =
            BindableProperty.Create(nameof(IsReadOnly), typeof(bool), typeof(RatingControl), false);

        public int Value
        {
            get => (int)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public bool IsReadOnly
        {
            get => (bool)GetValue(IsReadOnlyProperty);
            set => SetValue(IsReadOnlyProperty, value);
        }
    }
}
