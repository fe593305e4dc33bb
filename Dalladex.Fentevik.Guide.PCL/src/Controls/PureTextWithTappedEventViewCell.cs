/*
 * A tappable list cell that shows one line of text, with an optional smaller description line
 * below it, and raises a typed event carrying a caller-supplied object when tapped. The
 * constructor stores that object, builds a two-row grid and assigns it as the cell's View.
 * OnTapped then hands the stored object to ItemTappedEvent subscribers. The text colours are read
 * from the "HyperlinkColor" and "TextColor" application resources, so those keys must exist before
 * a cell is built.
 */
using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.Controls
{
    public class PureTextWithTappedEventViewCell<T> : ViewCell
    {
        /// <summary>
        /// Set once in the constructor and passed unchanged to every tap handler, so all handlers
        /// receive the same instance.
        /// </summary>
        private T _objectToReturnWhileTapped;

        public PureTextWithTappedEventViewCell(string text, T objectToReturnWhileTapped, int textFontSize = 16, string description = "")
        {
            _objectToReturnWhileTapped = objectToReturnWhileTapped;

            // Both rows are star-sized; without a description the second row stays empty.
            var grid = new Grid
            {
                VerticalOptions = LayoutOptions.Start,
                Padding = new Thickness(20, 10),
                RowSpacing = 0,
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) }
                },
                BackgroundColor = Color.Transparent
            };

            var label = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Fill,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = textFontSize,
                TextColor = (Color)Application.Current.Resources["HyperlinkColor"],
                Text = text,
                LineBreakMode = LineBreakMode.WordWrap
            };
            grid.Children.Add(label, 0, 0);

            // A null or empty description skips the second label entirely.
            if (!string.IsNullOrEmpty(description))
            {
                var descriptionLabel = new Label
                {
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Fill,
                    HorizontalTextAlignment = TextAlignment.Start,
                    VerticalTextAlignment = TextAlignment.Center,
                    FontSize = textFontSize - 1,
                    TextColor = (Color)Application.Current.Resources["TextColor"],
                    Text = description,
                    LineBreakMode = LineBreakMode.WordWrap
                };
                grid.Children.Add(descriptionLabel, 0, 1);
            }

            View = grid;
        }

        public delegate void ItemTappedEventHandler(object sender, T objectToReturnWhileTapped);

        public event ItemTappedEventHandler ItemTappedEvent;

        protected override void OnTapped()
        {
            base.OnTapped();
            // With no subscribers the tap does nothing beyond the base handling.
            ItemTappedEvent?.Invoke(this, _objectToReturnWhileTapped);
        }
    }
}
