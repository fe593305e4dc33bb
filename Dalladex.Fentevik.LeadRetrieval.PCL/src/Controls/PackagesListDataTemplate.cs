/*
 * List cell that shows each item as one centred label.
 */
using Xamarin.Forms;

namespace Dalladex.Fentevik.LeadRetrieval.PCL.Controls
{
    public class PackagesListDataTemplate : ViewCell
    {
        public PackagesListDataTemplate()
        {
            Label label = new Label()
            {
                HorizontalTextAlignment = TextAlignment.Center,
            };
            // A Binding with no path binds the whole item, not one of its properties.
            label.SetBinding(Label.TextProperty, new Binding());
            View = label;
        }
    }
}
