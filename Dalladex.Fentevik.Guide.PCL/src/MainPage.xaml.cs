/*
 * Root page that App installs; its layout comes from XAML.
 */
using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL
{
    public partial class MainPage : ContentPage
    {
        public MainPage()
        {
            InitializeComponent();
        }
    }
}
