/*
 * Shows the selected event's details: the constructor creates the view model, wires its error
 * event, loads the data once, and binds it. The toolbar gets a profile button only when the user
 * is registered for the event, and always gets a home button that returns to the dashboard.
 */
using System;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Event.EventInfo;
using Dalladex.Fentevik.Guide.PCL.Views.Shared;
using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.Views.Event.EventInfo
{
    public partial class EventInfoPage : BaseContentPage
    {
        public EventInfoPage()
        {
            try
            {
                InitializeComponent();
                var viewModel = new EventInfoViewModel();
                viewModel.ShowErrorMessageEvent += OnShowErrorMessage;
                // Data loads only here, not on each appearance, so it is not refreshed when the
                // user returns to this page.
                viewModel.GetData();
                BindingContext = viewModel;

                // Unregistered users get no profile button.
                if (Helpers.SelectedEventHelper.Instance.IsUserRegisteredForEvent())
                {
                    ToolbarItems.Add(new ToolbarItem
                    {
                        Command = new Command(NavigationService.GoToProfile),
                        IconImageSource = Helpers.StringHelper.PrependFolderNameToUwpImageName("ic_profile_blue.png"),
                        Order = ToolbarItemOrder.Primary,
                        Priority = 0
                    });
                }

                ToolbarItems.Add(new ToolbarItem
                {
                    Command = new Command(NavigationService.GoToEventDashboardPage),
                    IconImageSource = Helpers.StringHelper.PrependFolderNameToUwpImageName("ic_home_blue.png"),
                });
            }
            catch (Exception exception)
            {
                exception.LogException();
            }
        }
    }
}
