/*
 * Shows a list of event photos bound to a PhotoListViewModel. The constructor creates and binds
 * the view model, hooks its error event and adds toolbar buttons. Each appearance asks the view
 * model to reload, and tapping a photo pushes a PhotoPage onto the flyout's detail navigation
 * stack. Each method catches and logs its exceptions rather than letting them escape.
 */
using System;
using Dalladex.Fentevik.Api.Models.Guide;
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Photos;
using Dalladex.Fentevik.Guide.PCL.Views.Shared;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalladex.Fentevik.Guide.PCL.Views.Event.Photos
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PhotoListPage : BaseContentPage
    {
        private readonly PhotoListViewModel _viewModel;
        public PhotoListPage()
        {
            try
            {
                InitializeComponent();
                _viewModel = new PhotoListViewModel();
                // Routes error messages raised by the view model to this page's
                // OnShowErrorMessage.
                _viewModel.ShowErrorMessageEvent += OnShowErrorMessage;
                BindingContext = _viewModel;
                // Only users registered for the selected event get the profile button; the home
                // button below is added for everyone.
                if (SelectedEventHelper.Instance.IsUserRegisteredForEvent())
                {
                    ToolbarItems.Add(new ToolbarItem
                    {
                        Command = new Command(NavigationService.GoToProfile),
                        IconImageSource = StringHelper.PrependFolderNameToUwpImageName("ic_profile_blue.png"),
                        Order = ToolbarItemOrder.Primary,
                        Priority = 0
                    });
                }
                ToolbarItems.Add(new ToolbarItem
                {
                    Command = new Command(NavigationService.GoToEventDashboardPage),
                    IconImageSource = StringHelper.PrependFolderNameToUwpImageName("ic_home_blue.png")
                });
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        protected override void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                // Runs on every appearance, so data reloads when returning from a PhotoPage.
                _viewModel.GetData();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private async void OnPhotoTapped(object sender, EventArgs eventArgs)
        {
            try
            {
                // Non-tap arguments or a parameter that is not an EventPhotoModel yield null, and
                // the tap is ignored.
                var eventPhotoModel = (eventArgs as TappedEventArgs)?.Parameter as EventPhotoModel;
                if (eventPhotoModel == null) return;
                PhotoPage photoPage = new PhotoPage(eventPhotoModel);
                // If MainPage is not a FlyoutPage, the cast throws, the exception is logged and no
                // navigation happens.
                await ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PushAsync(photoPage);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
