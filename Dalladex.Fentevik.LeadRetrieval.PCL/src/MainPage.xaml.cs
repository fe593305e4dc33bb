/*
 * An empty content page whose layout comes from XAML through InitializeComponent.
 */
using Dalladex.Fentevik.LeadRetrieval.PCL;
using Xamarin.Forms;

namespace Dalladex.Fentevik.LeadRetrieval.PCL
{
    public partial class MainPage : ContentPage
    {
        public MainPage()
        {
            InitializeComponent();
        }
    }
}
