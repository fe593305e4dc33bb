/*
 * Builds a menu row cell as a two-column grid: a fixed 40-unit left column holds a centred icon
 * label, and a star column takes the remaining width for the title. Both labels take their text
 * from the item the cell is bound to, through IconSource and Title.
 */
using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.Controls
{
    public class MenuListViewCell : ViewCell
    {
        public MenuListViewCell()
        {
            var grid = new Grid
            {
                Padding = new Thickness(10, 10, 0, 10),
                ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = 40 },
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star)}
                    }
            };

            // The style here and the title colour below are looked up in application resources
            // while the cell is built, so those keys must already exist at that point.
            var iconLabel = new Label
            {
                Style = ((Style)Application.Current.Resources["MenuItemIconStyle"]),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };

            iconLabel.SetBinding(Label.TextProperty, new Binding("IconSource"));

            var titleLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = 14,
                TextColor = (Color)Application.Current.Resources["CellTitleColor"]
            };
            titleLabel.SetBinding(Label.TextProperty, new Binding("Title"));

            grid.Children.Add(iconLabel, 0, 0);
            grid.Children.Add(titleLabel, 1, 0);

            View = grid;
        }
    }
}
