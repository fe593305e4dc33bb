/*
 * Builds the free-text "Other" entry of a poll in one of two layouts, chosen by isMultiSelect. The
 * editor is bound to OtherValue, and its text changes are passed on through
 * OtherTextBoxOnTextChangedEvent with the grid as sender. Only the single-select layout reports
 * focus, through OtherTextBoxFocusedEvent, and only while the option is unselected.
 */
using Dalladex.Fentevik.Guide.PCL.Models;
using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.Controls
{
    public class PollOtherOptionGrid : Grid
    {
        public PollOtherOptionGrid(bool isMultiSelect)
        {
            RowDefinitions = new RowDefinitionCollection
            {
                new RowDefinition {Height = new GridLength(30, GridUnitType.Auto)},
                new RowDefinition {Height = new GridLength(30, GridUnitType.Auto)}
            };
            Margin = new Thickness(5, 0, 0, 5);
            var label = new Label
            {
                Text = LocalizedResources.strings.Other,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = 18,
                TextColor = (Color)Application.Current.Resources["CellTitleColor"]
            };

            var otherTextBox = new Editor()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = 5,
                FontSize = 18,
                TextColor = (Color)Application.Current.Resources["TextColor"],
                HeightRequest = 80
            };
            otherTextBox.SetBinding(Editor.TextProperty, "OtherValue");
            // Re-raising from the grid lets listeners subscribe to this control instead of the
            // inner editor. The null-conditional call skips raising when nobody has subscribed.
            otherTextBox.TextChanged += ((sender, e) => OtherTextBoxOnTextChangedEvent?.Invoke(this, e));

            // Multi-select uses a single column with the label in row 0 and the editor below it in
            // row 1, and has no selection image.
            if (isMultiSelect)
            {
                label.Margin = new Thickness(5,0,0,0);
                Children.Add(label, 0, 0);
                Children.Add(otherTextBox, 0, 1);
            }
            else
            {
                // Single-select adds an auto-width column for the selection image in row 0, with
                // the label and editor stacked in the star column.
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition {Width = new GridLength(1, GridUnitType.Auto)},
                    new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)}
                };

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
                otherTextBox.Focused += ((sender, e) =>
                {
                    // Focus is reported only while the bound option is not yet selected, so
                    // focusing an option already chosen raises nothing. The BindingContext is read
                    // as a PollOptionModel.
                    if (((PollOptionModel) otherTextBox.BindingContext).IsSelected == false)
                        OtherTextBoxFocusedEvent?.Invoke(this, e);
                });
                Children.Add(radioImage, 0, 0);
                Children.Add(label, 1, 0);
                Children.Add(otherTextBox, 1, 1);
            }
        }

        public event OtherTextBoxOnTextChangedEventHandler OtherTextBoxOnTextChangedEvent;

        public event OtherTextBoxFocusedEventHandler OtherTextBoxFocusedEvent;

        public delegate void OtherTextBoxOnTextChangedEventHandler(object sender, TextChangedEventArgs args);
        public delegate void OtherTextBoxFocusedEventHandler(object sender, FocusEventArgs args);
    }
}
