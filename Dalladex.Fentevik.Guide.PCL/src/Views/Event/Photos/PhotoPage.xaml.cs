/*
 * Shows one event photo by binding the given EventPhotoModel directly as the page's data, with no
 * view model. It adds a profile button only for users registered for the selected event, plus a
 * home button. Errors during construction are logged, not thrown, so the page can still be
 * created.
 */
using Dalladex.Fentevik.Api.Models.Guide;
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.Views.Shared;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalladex.Fentevik.Guide.PCL.Views.Event.Photos
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PhotoPage : BaseContentPage
    {
        public PhotoPage(EventPhotoModel eventPhotoModel)
        {
            try
            {
                InitializeComponent();

                // XAML bindings resolve against the photo model's own properties, because no view
                // model sits between them.
                BindingContext = eventPhotoModel;

                // Evaluated once, when the page is built, so the toolbar does not follow later
                // registration changes.
                if (SelectedEventHelper.Instance.IsUserRegisteredForEvent())
                {
                    ToolbarItems.Add(new ToolbarItem
                    {
                        Order = ToolbarItemOrder.Primary,
                        Priority = 0,
                        Command = new Command(() => NavigationService.GoToProfile()),
                        IconImageSource = StringHelper.PrependFolderNameToUwpImageName("ic_profile_blue.png")
                    });
                }

                // No Order or Priority is set, so the home button uses the toolbar's default
                // placement after the profile button.
                ToolbarItems.Add(new ToolbarItem
                {
                    Command = new Command(() => NavigationService.GoToEventDashboardPage()),
                    IconImageSource = StringHelper.PrependFolderNameToUwpImageName("ic_home_blue.png")
                });
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
