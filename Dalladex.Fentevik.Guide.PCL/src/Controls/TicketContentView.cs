/*
 * Renders one registration option group. It shows an upper-cased heading and a thin coloured rule,
 * then one word-wrapped label per option on successive grid rows. Everything is built in the
 * constructor. When there are no options, nothing is built and Content stays unset, so the view
 * shows nothing. Fonts and colours are read from application resources, and the font sizes are
 * cast to double, so those resources must hold doubles.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.Controls
{
    public class TicketContentView : ContentView
    {
        public TicketContentView(string registrationOptionGroupName, List<string> options)
        {
            // Returning before Content is assigned leaves the view blank for a null or empty
            // options list.
            if (options == null || options.Count < 1)
            {
                return;
            }

            var grid = new Grid
            {
                VerticalOptions = LayoutOptions.Start,
                Padding = new Thickness(0, 0, 0, 20),
                RowSpacing = 0,
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };

            var optionGroupNameLabel = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Fill,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.End,
                FontSize = (double)Application.Current.Resources["ListTitleFontSize"],
                TextColor = (Color)Application.Current.Resources["ListTitleColor"],
                Text = registrationOptionGroupName?.ToUpper(),
                LineBreakMode = LineBreakMode.WordWrap,
                Margin = 0
            };
            // A Frame with a height of 1, no padding and square corners serves as a horizontal
            // line in the bar colour.
            var horizontalRule = new Frame
            {
                Margin = new Thickness(0, 10),
                Padding = 0,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 1,
                CornerRadius = 0,
                BackgroundColor = (Color)Application.Current.Resources["ListTitleBarColor"]
            };
            grid.Children.Add(optionGroupNameLabel, 0, 0);
            grid.Children.Add(horizontalRule, 0, 1);

            // Rows 0 and 1 hold the heading and the rule, so options start at row 2. Three options
            // fill rows 2, 3 and 4, leaving five row definitions.
            int rowNumberCounter = 2;
            foreach (string registrationOption in options)
            {
                // Adds one row per option, so each label gets its own row.
                grid.RowDefinitions.Add(new RowDefinition());
                var registrationOptionNameLabel = new Label
                {
                    Margin = new Thickness(0, 0, 0, 5),
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Fill,
                    HorizontalTextAlignment = TextAlignment.Start,
                    VerticalTextAlignment = TextAlignment.Center,
                    FontSize = (double)Application.Current.Resources["ListItemTitleFontSize"],
                    TextColor = (Color)Application.Current.Resources["TextColor"],
                    Text = registrationOption,
                    LineBreakMode = LineBreakMode.WordWrap
                };
                grid.Children.Add(registrationOptionNameLabel, 0, rowNumberCounter++);
            }

            Content = grid;
        }
    }
}
