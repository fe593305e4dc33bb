/*
 * Serves as a placeholder detail page on iOS: when it appears, it swaps the flyout's detail for a
 * navigation page holding either the by-name or the standard capture-lead page, picked by the
 * selected event's IsSearchByNameEnabled flag.
 */
using System.CodeDom.Compiler;
using Dalladex.Fentevik.LeadRetrieval.PCL.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalladex.Fentevik.LeadRetrieval.PCL.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IOSDummyRootPage : ContentPage
    {
        public IOSDummyRootPage()
        {
            BackgroundColor = (Color) Application.Current.Resources["BackgroundColor"];
        }

        protected override void OnAppearing()
        {
            var rootPage = SelectedEvent.Instance.Event.IsSearchByNameEnabled ? new NavigationPage(new CaptureLeadByNamePage()) : new NavigationPage(new CaptureLeadPage());
            // The app's main page must be a FlyoutPage at this point; any other type makes this
            // cast throw InvalidCastException.
            var flyoutPage = (FlyoutPage)Application.Current.MainPage;
            flyoutPage.Detail = rootPage;

            base.OnAppearing();
        }
    }
}
