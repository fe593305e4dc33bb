/*
 * List cell for a menu that binds an icon and a title from each item it shows, laying them side by
 * side in one row of a grid.
 */
using Xamarin.Forms;

namespace Dalladex.Fentevik.LeadRetrieval.PCL.Controls
{
    public class MenuListViewCell : ViewCell
    {
        public MenuListViewCell()
        {
            // The fixed 40-unit first column holds the 26-unit icon; the star column gives the
            // title all the remaining width.
            Grid layout = new Grid
            {
                Padding = new Thickness(0, 10),
                ColumnDefinitions =
                {
                    new ColumnDefinition{ Width=40 },
                    new ColumnDefinition{ Width=new GridLength(1, GridUnitType.Star) }
                }
            };
            
            var imageIconSource = new Image
            {
                Aspect = Aspect.AspectFit,
                WidthRequest = 26,
                HeightRequest = 26,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Opacity = .7
            };

            // The "IconSource" and "Title" paths resolve against the cell's BindingContext,
            // normally the list item.
            imageIconSource.SetBinding(Image.SourceProperty, "IconSource");

            var menuTitle = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = 14,
                TextColor = (Color)Application.Current.Resources["CellTitleColor"]
            };

            menuTitle.SetBinding(Label.TextProperty, "Title");

            // Both views sit in row 0, in columns 0 and 1.
            layout.Children.Add(imageIconSource, 0, 0);
            layout.Children.Add(menuTitle, 1, 0);

            View = layout;
        }
    }
}
