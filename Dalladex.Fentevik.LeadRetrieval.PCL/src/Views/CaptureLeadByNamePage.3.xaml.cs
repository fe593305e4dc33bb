/*
 * Builds, in code, the list-row template for attendees that can be captured as leads. Each row
 * shows the attendee's name, email and registration code next to either a capture button or a
 * "Captured" label. The page supplies the command through its own BindingContext, and the row's
 * item is passed as the command parameter. Colours and the converter come from FindResource, which
 * searches the page's resources and then the application's.
 */
using Dalladex.Fentevik.LeadRetrieval.PCL.Helpers;
using Dalladex.Fentevik.LeadRetrieval.PCL.LocalizedResources;
using Dalladex.Fentevik.LeadRetrieval.PCL.PCLSessionLogicHandler;
using Dalladex.Fentevik.LeadRetrieval.PCL.Services;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ZXing;
using ZXing.Net.Mobile.Forms;
using Dalladex.Fentevik.Api.Models;
using Xamarin.Forms.Xaml;
using Xamarin.Forms;
using Dalladex.Fentevik.LeadRetrieval.PCL.Views;


namespace Dalladex.Fentevik.LeadRetrieval.PCL.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CaptureLeadByNamePage : BaseContentPage
	{
		public CaptureLeadByNamePage()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Page-level resources take precedence, so a page can override an application-wide colour
		/// or converter by defining the same key.
		/// </summary>
		private object FindResource(string key)
		{
			if (Resources != null && Resources.TryGetValue(key, out var value))
			{
				return value;
			}
			return Application.Current.Resources[key];
		}

		private DataTemplate CreateAttendeeTemplate()
		{
			return new DataTemplate(() =>
			{
				var nameLabel = new Label
				{
					FontSize = 20,
					TextColor = (Color)FindResource("CellTitleColor")
				};
				nameLabel.SetBinding(Label.TextProperty, new Binding("Name"));

				var emailLabel = new Label
				{
					FontSize = 14,
					TextColor = (Color)FindResource("AccentTextColor")
				};
				emailLabel.SetBinding(Label.TextProperty, new Binding("Email"));

				var registrationCodeLabel = new Label
				{
					FontSize = 14,
					TextColor = (Color)FindResource("AccentTextColor")
				};
				registrationCodeLabel.SetBinding(Label.TextProperty, new Binding("RegistrationCode"));

				var detailsLayout = new StackLayout
				{
					Orientation = StackOrientation.Vertical,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					VerticalOptions = LayoutOptions.FillAndExpand
				};
				detailsLayout.Children.Add(nameLabel);
				detailsLayout.Children.Add(emailLabel);
				detailsLayout.Children.Add(registrationCodeLabel);

				// Padding differs by platform; any other platform gets default(Thickness), which
				// is zero on every side.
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
						buttonPadding = default(Thickness);
						break;
				}

				var captureButton = new Button
				{
					BackgroundColor = (Color)FindResource("ButtonColor"),
					TextColor = Color.White,
					CornerRadius = 10,
					Text = strings.CaptureButtonText,
					FontSize = 14,
					FontAttributes = FontAttributes.Bold,
					HorizontalOptions = LayoutOptions.End,
					VerticalOptions = LayoutOptions.Center,
					Padding = buttonPadding
				};
				// A cell's BindingContext is its row item, so the command is resolved from the
				// page (source: this) through its BindingContext instead of from the attendee.
				captureButton.SetBinding(Button.CommandProperty, new Binding("BindingContext.CaptureCommand", source: this));
				// "." binds the whole row item, so the command receives the attendee object
				// itself.
				captureButton.SetBinding(Button.CommandParameterProperty, new Binding("."));
				// Through InverseBoolConverter the button shows only while IsLeadCaptured is
				// false, which makes it the complement of capturedLabel below.
				captureButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsLeadCaptured", converter: (IValueConverter)FindResource("InverseBoolConverter")));

				var capturedLabel = new Label
				{
					TextColor = (Color)FindResource("ListViewTextColor"),
					Text = strings.Captured,
					FontAttributes = FontAttributes.Bold,
					HorizontalOptions = LayoutOptions.End,
					VerticalOptions = LayoutOptions.Center
				};
				// Visible when IsLeadCaptured is true, so each row shows exactly one of the button
				// or this label.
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

				var separator = new BoxView
				{
					Margin = new Thickness(20, 0),
					HorizontalOptions = LayoutOptions.Fill,
					HeightRequest = 1,
					Color = (Color)FindResource("ListItemSeparatorColor")
				};

				// Stacks the row above a 1-unit separator line so every cell ends with its own
				// divider.
				var cellLayout = new StackLayout();
				cellLayout.Children.Add(rowLayout);
				cellLayout.Children.Add(separator);

				return new ViewCell { View = cellLayout };
			});
		}
	}
}
