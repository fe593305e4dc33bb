/*
 * Shows the selected event's extra-information HTML in a web view and adds toolbar shortcuts. A
 * profile item appears only for a user registered for the event, and a home item leading to the
 * event dashboard always follows it. Any failure during setup is logged rather than thrown.
 */
using System;
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.Views.Shared;
using Xamarin.Forms.Xaml;
using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.Views.Event.MoreInfo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MoreInfoPage : BaseContentPage
    {
        public MoreInfoPage()
        {
            try
            {
                InitializeComponent();

                // The stored HTML string is wrapped in an HtmlWebViewSource, so the markup itself
                // is rendered rather than a URL being loaded.
                MoreInfoWebView.Source = new HtmlWebViewSource { Html = SelectedEventHelper.Instance.EventInfo.MoreInfo };

                // The profile shortcut goes in the secondary toolbar area and only for registered
                // users.
                if (SelectedEventHelper.Instance.IsUserRegisteredForEvent())
                {
                    ToolbarItems.Add(new ToolbarItem
                    {
                        Order = ToolbarItemOrder.Secondary,
                        Priority = 0,
                        Command = new Command(NavigationService.GoToProfile),
                        IconImageSource = StringHelper.PrependFolderNameToUwpImageName("ic_profile_blue.png")
                    });
                }
                // The home item is added unconditionally, after the optional profile item.
                ToolbarItems.Add(new ToolbarItem
                {
                    Command = new Command(NavigationService.GoToEventDashboardPage),
                    IconImageSource = StringHelper.PrependFolderNameToUwpImageName("ic_home_blue.png")
                });
            }
            catch (Exception e)
            {
                // The exception is swallowed after logging, so the page is still created but may
                // lack its content or toolbar items.
                e.LogException();
            }
        }
    }
}
