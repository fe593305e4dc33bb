/*
 * Builds the flyout menu page: a white page whose only content is a borderless list bound to a
 * MenuList for the given root page, with rows chosen by MenuItemTemplateSelector.
 */
using Dalladex.Fentevik.Guide.PCL.Controls;
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Models;
using Dalladex.Fentevik.Guide.PCL.Views.Shared;
using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.Views.Menu
{
    public class MenuPage : ContentPage
    {
        /// <summary>
        /// Exposed so the owning page can subscribe to ItemSelected and clear the selection; it is
        /// the same list that is set as Content.
        /// </summary>
        public ListView MenuList { get; }

        public MenuPage(NavigationService.RootPageName rootPageName)
        {
            Title = LocalizedResources.strings.EventGuide;
            IconImageSource = "ic_menu_blue";
            BackgroundColor = Color.White;
           
            var listView = new ListView
            {
                ItemsSource = new MenuList(rootPageName),
                BackgroundColor = Color.Transparent,
                ItemTemplate = new MenuItemTemplateSelector(),
                HasUnevenRows = true,
                SeparatorVisibility = SeparatorVisibility.None
            };
           
            MenuList = listView;
            Content = MenuList;
        }
    }
}
