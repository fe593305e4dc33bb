/*
 * Builds the template from its XAML definition by calling InitializeComponent.
 */
using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.Controls
{
    public partial class OutgoingMessageDataTemplate : DataTemplate
    {
        public OutgoingMessageDataTemplate()
        {
            InitializeComponent();
        }
    }
}
