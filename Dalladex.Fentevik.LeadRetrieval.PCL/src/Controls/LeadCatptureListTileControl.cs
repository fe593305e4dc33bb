/*
 * Builds one list cell in code, bound to a registrant: three stacked labels on the left, and on
 * the right either a capture button or a captured label, chosen by IsLeadCaptured. The button's
 * command comes from the enclosing ListView's binding context, so the cell needs no reference to
 * the page. Colors and the converter are read from the application resources each time a cell is
 * constructed.
 */
using Dalladex.Fentevik.LeadRetrieval.PCL.LocalizedResources;
using Xamarin.Forms;

namespace Dalladex.Fentevik.LeadRetrieval.PCL.Controls
{
    /// <summary>
    /// A registrant row of the capture-by-name list: name, e-mail and registration code, with
    /// either a capture button or a captured mark, above a one-pixel separator.
    /// </summary>
    public class LeadCatptureListTileControl : ViewCell
    {
        public LeadCatptureListTileControl()
        {
            // Each resource is fetched by key and cast, so a missing key or a value of another
            // type throws while the cell is built; these keys must stay defined in the app's
            // resources.
            var resources = Application.Current.Resources;

            var nameLabel = new Label
            {
                FontSize = 20,
                TextColor = (Color)resources["CellTitleColor"]
            };
            // Name, Email and RegistrationCode are read from the cell's binding context, which is
            // the registrant the ListView assigns to the row.
            nameLabel.SetBinding(Label.TextProperty, new Binding("Name"));

            var emailLabel = new Label
            {
                FontSize = 14,
                TextColor = (Color)resources["AccentTextColor"]
            };
            emailLabel.SetBinding(Label.TextProperty, new Binding("Email"));

            var registrationCodeLabel = new Label
            {
                FontSize = 14,
                TextColor = (Color)resources["AccentTextColor"]
            };
            registrationCodeLabel.SetBinding(Label.TextProperty, new Binding("RegistrationCode"));

            // FillAndExpand lets the details take all the width that is left over, which pushes
            // the button or label to the end of the row.
            var detailsLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            detailsLayout.Children.Add(nameLabel);
            detailsLayout.Children.Add(emailLabel);
            detailsLayout.Children.Add(registrationCodeLabel);

            Thickness buttonPadding;
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    buttonPadding = new Thickness(0, 2);
                    break;
                case Device.iOS:
                    buttonPadding = new Thickness(0, 5);
                    break;
                case Device.UWP:
                    buttonPadding = new Thickness(15, 10);
                    break;
                default:
                    // Any other platform gets default(Thickness), which is zero on every side.
                    buttonPadding = default(Thickness);
                    break;
            }

            var captureButton = new Button
            {
                BackgroundColor = (Color)resources["ButtonColor"],
                TextColor = Color.White,
                CornerRadius = 10,
                Text = strings.CaptureButtonText,
                FontSize = 14,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                Padding = buttonPadding
            };
            // The command sits on the list's binding context (the page's view model), because
            // each cell's binding context is the registrant; the registrant is the parameter.
            captureButton.SetBinding(Button.CommandProperty, new Binding("BindingContext.CaptureCommand", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(ListView))));
            captureButton.SetBinding(Button.CommandParameterProperty, new Binding("."));
            // The button and the captured label bind to the same flag in opposite senses: when
            // IsLeadCaptured is true the label shows and the button hides, and when it is false
            // the reverse happens.
            captureButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsLeadCaptured", converter: (IValueConverter)resources["InverseBoolConverter"]));

            var capturedLabel = new Label
            {
                TextColor = (Color)resources["ListViewTextColor"],
                Text = strings.Captured,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center
            };
            capturedLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsLeadCaptured"));

            var rowLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(20, 10)
            };
            rowLayout.Children.Add(detailsLayout);
            rowLayout.Children.Add(captureButton);
            rowLayout.Children.Add(capturedLabel);

            // The 20-unit side margin matches the row padding, so the one-unit line lines up with
            // the text above it.
            var separator = new BoxView
            {
                Margin = new Thickness(20, 0),
                HorizontalOptions = LayoutOptions.Fill,
                HeightRequest = 1,
                Color = (Color)resources["ListItemSeparatorColor"]
            };

            // The outer vertical stack puts the separator below the row inside the same cell, so
            // each registrant carries its own line.
            var cellLayout = new StackLayout();
            cellLayout.Children.Add(rowLayout);
            cellLayout.Children.Add(separator);

            View = cellLayout;
        }
    }
}
