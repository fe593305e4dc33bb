/*
 * Lays out one poll answer in two columns: an auto-width column with a 20 by 20 selection image,
 * and a star column with the answer text. Both pull their content from the bound option through
 * SelectionImageName and ListItemText, so the image can change as the selection changes.
 */
using System;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.Controls
{
    public class PollOptionGrid : Grid
    {
        public PollOptionGrid()
        {
            // Any failure while building the layout, such as a missing resource key, is logged
            // instead of thrown, which leaves the grid partly built.
            try
            {
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition {Width = new GridLength(1, GridUnitType.Auto)},
                    new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)}
                };

                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition {Height = new GridLength(30, GridUnitType.Auto)},
                    new RowDefinition {Height = new GridLength(30, GridUnitType.Auto)}
                };
                Margin = new Thickness(5, 0, 0, 5);

                // Top alignment keeps the image at the top of its row instead of centred when the
                // answer label grows taller.
                var radioImage = new Image
                {
                    HeightRequest = 20,
                    WidthRequest = 20,
                    Aspect = Aspect.Fill,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Start,
                    Margin = new Thickness(5, 3, 0, 0)
                };

                radioImage.SetBinding(Image.SourceProperty, "SelectionImageName");

                var itemLabel = new Label
                {
                    VerticalOptions = LayoutOptions.Center,
                    TextColor = (Color)Application.Current.Resources["TextColor"],
                    FontSize = 18
                };

                itemLabel.SetBinding(Label.TextProperty, "ListItemText");

                Children.Add(radioImage, 0, 0);
                Children.Add(itemLabel, 1, 0);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
