/*
 * Data template whose cell layout is loaded from markup on construction.
 */
using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.Controls
{
    public partial class IncomingMessageDataTemplate : DataTemplate
    {
        public IncomingMessageDataTemplate()
        {
            InitializeComponent();
        }
    }
}
