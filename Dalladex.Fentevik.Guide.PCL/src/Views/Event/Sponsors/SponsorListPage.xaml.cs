/*
 * Code-behind for the sponsor list screen. It builds a SponsorListViewModel, binds the page to it,
 * sets the title and toolbar, and lets a tap toggle the view model's search bar. Data is fetched
 * in OnAppearing, not in the constructor, and only while the view model is not yet loaded. Each
 * handler logs and swallows its exceptions, so a failure leaves the page on screen.
 */
using System;

using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Sponsors;
using Dalladex.Fentevik.Guide.PCL.Views.Shared;
using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.Views.Event.Sponsors
{
    public partial class SponsorListPage : BaseContentPage
    {
        private readonly SponsorListViewModel _viewModel;

        public SponsorListPage()
        {
            try
            {
                InitializeComponent();

                _viewModel = new SponsorListViewModel();
                // Subscribed before binding and loading so that errors raised by the view model go
                // to this page's OnShowErrorMessage.
                _viewModel.ShowErrorMessageEvent += OnShowErrorMessage;

                BindingContext = _viewModel;

                var sponsorsDisplayName = SelectedEventHelper.Instance.EventInfo?.SponsorsDisplayName;
                // Uses the localized Sponsors text when there is no event info or when its display
                // name is null or empty.
                Title = !string.IsNullOrEmpty(sponsorsDisplayName) ? sponsorsDisplayName : LocalizedResources.strings.Sponsors;
                
                // The profile shortcut is offered only to users registered for the selected event,
                // while the home item below is always added.
                if (SelectedEventHelper.Instance.IsUserRegisteredForEvent())
                {
                    ToolbarItems.Add(new ToolbarItem
                    {
                        Order = ToolbarItemOrder.Primary,
                        Priority = 0,
                        Command = new Command(NavigationService.GoToProfile),
                        IconImageSource = StringHelper.PrependFolderNameToUwpImageName("ic_profile_blue.png")
                    });
                }

                ToolbarItems.Add(new ToolbarItem
                {
                    Command = new Command(NavigationService.GoToEventDashboardPage),
                    IconImageSource = StringHelper.PrependFolderNameToUwpImageName("ic_home_blue.png"),
                });
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void OnShowSearchBarIconTapped(object sender, EventArgs args)
        {
            try
            {
                // Flips the flag on the view model, so the search bar's visibility follows
                // whatever the view model exposes.
                _viewModel.ShowSearchBar = !_viewModel.ShowSearchBar;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        protected override async void OnAppearing()
        {
            try
            {
                base.OnAppearing();

                // Skips the fetch once IsLoaded is true, so coming back to the page reuses the
                // loaded data. Because this method is async void, an error from GetData is caught
                // and logged here.
                if (!_viewModel.IsLoaded)
                {
                    await _viewModel.GetData();
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
