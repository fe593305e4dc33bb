/*
 * Builds the app's flyout shell: the menu page goes in Flyout, and a detail page chosen by
 * rootPageName goes in Detail, wrapped in a NavigationPage with the app's bar colors. Menu
 * selections are routed through NavigateTo to NavigationService. When a SettingsViewModel sends
 * the language-updated message, both the menu and the detail are rebuilt on the main thread, and
 * the rebuilt detail gets no email.
 */
using Dalladex.Fentevik.LeadRetrieval.PCL.Helpers;
using Dalladex.Fentevik.LeadRetrieval.PCL.ViewModel;
using Dalladex.Fentevik.LeadRetrieval.PCL.Views.Account;
using Xamarin.Forms;
using MenuItem = Dalladex.Fentevik.LeadRetrieval.PCL.Models.MenuItem;

namespace Dalladex.Fentevik.LeadRetrieval.PCL.Views
{
    public class RootPage : FlyoutPage
    {
        private MenuPage _menuPage;
        public const string AppLanguageUpdated = "AppLangugeUpdated";

        public RootPage(NavigationService.RootPageName rootPageName, string email)
        {
            // Popover keeps the flyout hidden until it is opened and shows it over the detail
            // rather than beside it.
            FlyoutLayoutBehavior = FlyoutLayoutBehavior.Popover;

            Flyout = LoadMenu(rootPageName);
            LoadDetail(rootPageName, email);

            MessagingCenter.Subscribe<SettingsViewModel>(this, AppLanguageUpdated, args =>
            {
                // Pages must be replaced on the UI thread, so the rebuild is posted there
                // whichever thread sends the message.
                Device.BeginInvokeOnMainThread(() =>
                {
                    Flyout = LoadMenu(rootPageName);
                    LoadDetail(rootPageName);
                });
            });
        }

        private MenuPage LoadMenu(NavigationService.RootPageName rootPageName)
        {
            _menuPage = new MenuPage(rootPageName);
            // Each new menu instance gets its own handler; a null selection, or one that is not a
            // MenuItem, reaches NavigateTo as null.
            _menuPage.MenuList.ItemSelected += (sender, e) => NavigateTo(e.SelectedItem as MenuItem);

            return _menuPage;
        }

        private void LoadDetail(NavigationService.RootPageName rootPageName, string email = null)
        {
            switch (rootPageName)
            {
                case NavigationService.RootPageName.EventList:
                    Detail = new NavigationPage(new EventListPage());
                    break;

                case NavigationService.RootPageName.CaptureLead:
                    var captureLeadPage = SelectedEvent.Instance.Event.IsSearchByNameEnabled ? new NavigationPage(new CaptureLeadByNamePage()) : new NavigationPage(new CaptureLeadPage());
                    // On iOS the detail starts as a placeholder page that puts the capture page in
                    // place when it appears; other platforms get the capture page directly.
                    Detail = Device.RuntimePlatform == "iOS" ? new NavigationPage(new IOSDummyRootPage()) : captureLeadPage;
                    break;

                case NavigationService.RootPageName.LogInEmailPage:
                    Detail = new NavigationPage(new LogInEmailPage(email));
                    break;

                default:
                    throw new System.ArgumentOutOfRangeException(nameof(rootPageName), rootPageName, null);
            }

            // Every case above stores a NavigationPage, so this cast holds once the switch
            // completes.
            var detailPage = (NavigationPage)Detail;
            detailPage.BarTextColor = (Color)Application.Current.Resources["BarTextColor"];
            detailPage.BarBackgroundColor = Color.White;
        }

        private void NavigateTo(MenuItem menu)
        {
            if (menu == null)
            {
                return;
            }

            // Clearing the selection lets the same item be chosen again; it also raises
            // ItemSelected once more with a null item, which the check above ignores.
            _menuPage.MenuList.SelectedItem = null;

            IsPresented = false;

            switch (menu.Destination)
            {
                case MenuItem.Destinations.LeadList:
                    NavigationService.GoToLeadListPage();
                    break;

                case MenuItem.Destinations.ExportLeads:
                    NavigationService.GoToExportLeadsPage();
                    break;

                case MenuItem.Destinations.LogIn:
                    NavigationService.GoToLogInEmailPage();
                    break;

                case MenuItem.Destinations.LogOut:
                    NavigationService.GoToLogInEmailPage();
                    break;

                case MenuItem.Destinations.EventList:
                    NavigationService.GoToExhibitorEventListPage();
                    break;
                
                case MenuItem.Destinations.Settings:
                    NavigationService.GoToSettingsPage();
                    break;

                default:
                    throw new System.ArgumentOutOfRangeException();
            }
        }
    }
}
