/*
 * Sets up the selected event's notification list page. It binds a new NotificationListViewModel,
 * routes the view model's error reports to the page, and adds toolbar buttons: profile (only for
 * registered users), home, and a send action (only for moderators). Each time the page appears it
 * asks the view model to load data. Exceptions in construction and on appearing are logged, not
 * rethrown.
 */
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Notifications;
using Dalladex.Fentevik.Guide.PCL.Views.Shared;
using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.Views.Event.Notifications
{
	public partial class NotificationListPage : BaseContentPage
	{
        private readonly NotificationListViewModel _viewModel;

		public NotificationListPage()
		{
		    try
		    {
		        InitializeComponent();
                _viewModel = new NotificationListViewModel();
                // Subscribe before the first load so that errors raised by GetData in OnAppearing
                // reach the page's OnShowErrorMessage handler.
                _viewModel.ShowErrorMessageEvent += OnShowErrorMessage;
                BindingContext = _viewModel;

                // The registration check runs once, at construction, so the profile button stays
                // as it is even if registration changes while the page is open.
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

                ToolbarItems.Add(new ToolbarItem
                {
                    Command = new Command(() => NavigationService.GoToEventDashboardPage()),
                    IconImageSource = StringHelper.PrependFolderNameToUwpImageName("ic_home_blue.png")
                });

                // The event's staff send notifications from their list.
                if (SelectedEventHelper.Instance.IsModeratorForEvent)
                {
                    // The command wraps the navigation method group directly, where the other
                    // buttons use lambdas.
                    ToolbarItems.Add(new ToolbarItem { Text = LocalizedResources.strings.SendNotificationsTitle, Command = new Command(NavigationService.GoToSendNotificationPage) });
                }
            }
		    catch (System.Exception ex)
		    {
		        ex.LogException();
		    }
		}

	    protected override void OnAppearing()
	    {
	        try
	        {
	            base.OnAppearing();
                // Data is loaded on every appearance, not in the constructor, so the list is
                // fetched again after returning from pages opened from the toolbar.
                _viewModel.GetData();
            }
	        catch (System.Exception ex)
	        {
	            ex.LogException();
	        }
	    }
	}
}
