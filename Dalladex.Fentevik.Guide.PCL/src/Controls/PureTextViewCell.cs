/*
 * Shows a fixed, unbound piece of text as a list cell, word-wrapped inside a one-row transparent
 * grid.
 */
using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.Controls
{
    public class PureTextViewCell : ViewCell
    {
        /// <summary>
        /// textFontSize defaults to 16 when omitted. The text is set only once here, so showing
        /// different text means building a new cell.
        /// </summary>
        public PureTextViewCell(string text, int textFontSize = 16)
        {
            // Thickness(20, 10) gives 20 units of padding on the left and right and 10 on the top
            // and bottom.
            var gridParent = new Grid
            {
                VerticalOptions = LayoutOptions.Start,
                Padding = new Thickness(20, 10),
                RowDefinitions =
                {
                    new RowDefinition()
                },
                RowSpacing  = 0,
                BackgroundColor = Color.Transparent
            };

            var labelPrinciple = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Fill,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = textFontSize,
                TextColor = (Color)Application.Current.Resources["TextColor"],
                Text = text,
                LineBreakMode = LineBreakMode.WordWrap
            };

            gridParent.Children.Add(labelPrinciple, 0, 0);

            View = gridParent;
        }
    }
}
