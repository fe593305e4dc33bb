/*
 * Builds the flyout menu page: a transparent ListView whose rows come from MenuListData for the
 * given root page and are drawn by MenuListViewCell. The list is exposed through MenuList so the
 * owning page can react to selections.
 */
using Dalladex.Fentevik.LeadRetrieval.PCL.Models;
using Dalladex.Fentevik.LeadRetrieval.PCL.Controls;
using Dalladex.Fentevik.LeadRetrieval.PCL.Helpers;
using Xamarin.Forms;

namespace Dalladex.Fentevik.LeadRetrieval.PCL.Views
{
    public class MenuPage : ContentPage
    {
        public ListView MenuList { get; set; }

        public MenuPage(NavigationService.RootPageName rootPageName)
        {
            // A FlyoutPage requires its flyout page to have a Title set, or Xamarin.Forms throws
            // when the page is assigned.
            Title = "Fentevik Leads";
            IconImageSource = StringHelper.PrependFolderNameToUwpImageName("ic_menu_blue.png");

            BackgroundColor = (Color)Application.Current.Resources["MenuBackgroundColor"];

            var listView = new ListView
            {
                ItemsSource = new MenuListData(rootPageName),
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.Transparent,
                ItemTemplate = new DataTemplate(typeof(MenuListViewCell))
            };

            MenuList = listView;

            Content = MenuList;
        }
    }
}
