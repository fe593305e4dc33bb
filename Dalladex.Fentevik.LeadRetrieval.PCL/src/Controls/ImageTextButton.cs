/*
 * Grid subclass whose constructor only gives the control ten units of padding above and below,
 * with no padding left or right.
 */
using Xamarin.Forms;

namespace Dalladex.Fentevik.LeadRetrieval.PCL.Controls
{
    public class ImageTextButton : Xamarin.Forms.Grid
    {
        public ImageTextButton()
        {
            // Thickness(0, 10) sets zero horizontally and ten vertically, on each side.
            base.Padding = new Thickness(0, 10);

            Grid layout = new Grid()
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                RowDefinitions =
                {
                    new RowDefinition{ Height = new GridLength(1, GridUnitType.Star) },
                    new RowDefinition{ Height = new GridLength(.3, GridUnitType.Star) },
                }
            };
        }
    }
}
