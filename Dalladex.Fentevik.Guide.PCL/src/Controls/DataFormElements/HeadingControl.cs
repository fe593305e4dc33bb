/*
 * Renders a heading element as a medium-sized caption label inside a column FlexLayout that wraps,
 * placed directly as the control's Content. Any exception during setup is logged, leaving the
 * control without that content.
 */
using Dalladex.Fentevik.Api.Models.Common.FormElements;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.Controls.DataFormElements
{
    public class HeadingControl : DataFormElementControl<MobileHeadingFormElement>
    {
        
        /// <summary>
        /// Unlike the input controls, this one sets Content itself and adds nothing to
        /// ControlStackLayout.
        /// </summary>
        public HeadingControl(MobileHeadingFormElement mobileHeadingFormElement) : base(mobileHeadingFormElement)
        {
            try
            {
                if (FormElement == null || FormElement.InvisibleToAttendee)
                {
                    return;
                }

                var headingStackLayout = new StackLayout
                {
                    Spacing = 5
                };

                // Column direction with wrapping lets a long caption flow within the available
                // space.
                var flexLayout = new FlexLayout
                {
                    Direction = FlexDirection.Column,
                    Wrap = FlexWrap.Wrap
                };

                var headingLabel = new Label
                {
                    Text = FormElement.Caption,
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                    TextColor = (Color)Application.Current.Resources["TextColor"],
                    VerticalOptions = LayoutOptions.Start,
                    HorizontalOptions = LayoutOptions.Start
                };

                flexLayout.Children.Add(headingLabel);

                headingStackLayout.Children.Add(flexLayout);

                Content = headingStackLayout;
            }
            catch(System.Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
