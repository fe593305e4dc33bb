/*
 * Code-behind for the games and prizes page. It builds the page the same way as the other event
 * pages: it creates the view model, sends its error event to OnShowErrorMessage, binds it and adds
 * the profile and home toolbar items. Unlike the exhibitor list, it calls GetData every time the
 * page appears.
 */
using System;
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Event.GamesAndPrizes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalladex.Fentevik.Guide.PCL.Views.Event.GamesAndPrizes
{
    public partial class GamesAndPrizesPage
    {
        /// <summary>
        /// Created once in the constructor and used as the binding context for the page's lifetime.
        /// </summary>
        private readonly GamesAndPrizesViewModel _viewModel;

        public GamesAndPrizesPage()
        {
            try
            {
                InitializeComponent();
                _viewModel = new GamesAndPrizesViewModel();
                _viewModel.ShowErrorMessageEvent += OnShowErrorMessage;
                BindingContext = _viewModel;

                // The profile item appears only for registered users; the home item below is
                // always added.
                if (SelectedEventHelper.Instance.IsUserRegisteredForEvent())
                {
                    ToolbarItems.Add(new ToolbarItem()
                    {
                        Command = new Command(NavigationService.GoToProfile),
                        IconImageSource = StringHelper.PrependFolderNameToUwpImageName("ic_profile_blue.png"),
                        Order = ToolbarItemOrder.Primary,
                        Priority = 0,
                    });
                }

                ToolbarItems.Add(new ToolbarItem()
                {
                    Command = new Command(NavigationService.GoToEventDashboardPage),
                    IconImageSource = StringHelper.PrependFolderNameToUwpImageName("ic_home_blue.png")
                });
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        protected override async void OnAppearing()
        {
            try
            {
                base.OnAppearing();

                // There is no loaded check, so each appearance of the page fetches the data again.
                await _viewModel.GetData();
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }
    }
}
