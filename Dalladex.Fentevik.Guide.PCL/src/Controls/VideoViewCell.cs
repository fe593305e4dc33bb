/*
 * Shows a video URI in a list cell as a single truncated label in hyperlink colour. Tapping the
 * cell raises VideoUriTappedEvent after the normal ViewCell tap handling. The event passes only
 * the cell, so handlers must keep track of the URI themselves.
 */
using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.Controls
{
    public class VideoViewCell : ViewCell
    {
        /// <summary>
        /// The handler receives only the sender; the URI itself is not passed.
        /// </summary>
        public delegate void VideoUriTappedEventHandler(object sender);

        public event VideoUriTappedEventHandler VideoUriTappedEvent;

        public VideoViewCell(string videoUri, int textFontSize = 16)
        {
            var grid = new Grid
            {
                VerticalOptions = LayoutOptions.Start,
                Padding = new Thickness(20, 10),
                RowSpacing = 0,
                RowDefinitions = new RowDefinitionCollection { new RowDefinition() },
                BackgroundColor = Color.Transparent
            };
            
            var linkLabel = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Fill,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = textFontSize,
                TextColor = (Color)Application.Current.Resources["HyperlinkColor"],
                Text = videoUri,
                LineBreakMode = LineBreakMode.TailTruncation
            };
            // The label fills the grid's single cell, and tail truncation keeps long URIs on one
            // line.
            grid.Children.Add(linkLabel, 0, 0);

            View = grid;
        }

        protected override void OnTapped()
        {
            // The base call runs first so the standard Tapped event fires before the custom one.
            base.OnTapped();

            // With no subscribers, the null-conditional call does nothing.
            VideoUriTappedEvent?.Invoke(this);
        }
    }
}
