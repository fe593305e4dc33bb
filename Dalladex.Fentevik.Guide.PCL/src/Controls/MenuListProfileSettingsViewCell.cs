/*
 * Builds a menu cell with a circular cached icon and a bound title on a light gray grid. When the
 * current user profile has a non-empty email, a second row shows that email under the title. The
 * email is read only once, when the cell is built, so the layout matches the profile at that
 * moment. The icon and title bind to IconSource and Title on the cell's binding context.
 */
using System;
using System.Collections.Generic;
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.Controls
{
  public class MenuListProfileSettingsViewCell : ViewCell
  {
    public MenuListProfileSettingsViewCell()
    {
      // Column 0 is 55 wide to hold the 50-unit icon with some room to spare, and column 1 takes
      // the rest. The grid starts with one auto row; a second row is added only in the email case.
      var rootGrid = new Grid
      {
        Padding = new Thickness(10, 10, 0, 10),
        ColumnDefinitions =
        {
          new ColumnDefinition {Width = new GridLength(55)},
          new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)}
        },
        RowDefinitions =
        {
          new RowDefinition {Height = new GridLength(1, GridUnitType.Auto)}
        },
        BackgroundColor = Color.LightGray
      };
      // The ImageCacheDurationInDays resource must hold a TimeSpan for the cast to succeed. It is
      // wrapped in a nullable because CacheDuration is nullable.
      var image = new CachedImage
      {
        Aspect = Aspect.AspectFill,
        WidthRequest = 50,
        HeightRequest = 50,
        HorizontalOptions = LayoutOptions.Center,
        VerticalOptions = LayoutOptions.Center,
        Transformations =
          new List<FFImageLoading.Work.ITransformation>
          {
            new CircleTransformation()
          },
        CacheDuration = new TimeSpan?((TimeSpan)Application.Current.Resources["ImageCacheDurationInDays"])
      };
      image.SetBinding(CachedImage.SourceProperty, "IconSource");

      var lblTitle = new Label
      {
        HorizontalOptions = LayoutOptions.Start,
        VerticalOptions = LayoutOptions.Center,
        HorizontalTextAlignment = TextAlignment.Start,
        VerticalTextAlignment = TextAlignment.Center,
        FontSize = 18,
        TextColor = (Color) Application.Current.Resources["CellTitleColor"]
      };
      lblTitle.SetBinding(Label.TextProperty, "Title");

      // A null profile goes to the single-row branch, the same as an empty email.
      if (!string.IsNullOrEmpty(SelectedEventHelper.Instance.UserProfile?.Email))
      {
        var lblEmail = new Label
        {
          HorizontalOptions = LayoutOptions.Start,
          VerticalOptions = LayoutOptions.Center,
          HorizontalTextAlignment = TextAlignment.Start,
          VerticalTextAlignment = TextAlignment.Center,
          Text = SelectedEventHelper.Instance.UserProfile.Email,
          TextColor = (Color) Application.Current.Resources["AccentTextColor"],
          FontSize = 14
        };

        rootGrid.RowDefinitions.Add(new RowDefinition {Height = new GridLength(1, GridUnitType.Auto)});

        // Arguments are left 0, right 1, top 0, bottom 2, so the image spans both rows and stays
        // centered beside the two labels.
        rootGrid.Children.Add(image, 0, 1, 0, 2);
        rootGrid.Children.Add(lblTitle, 1, 0);
        rootGrid.Children.Add(lblEmail, 1, 1);
      }
      else
      {
        // With one row, the image and the title share row 0.
        rootGrid.Children.Add(image, 0, 0);
        rootGrid.Children.Add(lblTitle, 1, 0);
      }
      View = rootGrid;
    }
  }
}
