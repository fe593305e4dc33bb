/*
 * Binds a MyRegistrationViewModel to the page and draws the user's tickets when the view model
 * reports that the registration details have changed. Each reported ticket with a non-empty key
 * becomes a TicketContentView appended to a stack layout, which is then made visible. Error
 * messages from the view model go to OnShowErrorMessage. The toolbar gets the same profile and
 * home shortcuts as the other event pages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalladex.Fentevik.Guide.PCL.Controls;
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Event.MyRegistration;
using Dalladex.Fentevik.Guide.PCL.Views.Shared;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalladex.Fentevik.Guide.PCL.Views.Event.MyRegistration
{
    public partial class MyRegistrationDetailsPage : BaseContentPage
    {
        /// <summary>
        /// Created once in the constructor; its events drive all ticket rendering on this page.
        /// </summary>
        private readonly MyRegistrationViewModel _viewModel;

        public MyRegistrationDetailsPage()
        {
            try
            {
                InitializeComponent();

                _viewModel = new MyRegistrationViewModel();
                _viewModel.ShowErrorMessageEvent += OnShowErrorMessage;
                // Every raise appends tickets. Nothing here removes existing children, so a second
                // raise adds the whole set again.
                _viewModel.MyRegistrationDetailsChangedEvent += AddTicketsToStackLayout;

                BindingContext = _viewModel;
                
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
                ToolbarItems.Add(new ToolbarItem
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

        /// <summary>
        /// Runs on the view model's details-changed event, turning each ticket entry into a view.
        /// </summary>
        private void AddTicketsToStackLayout()
        {
            try
            {
                // When Tickets is null or empty, the loop is skipped, but the layout is still
                // shown (empty).
                if (_viewModel.Tickets != null && _viewModel.Tickets.Any())
                {
                    foreach (var ticket in _viewModel.Tickets)
                    {
                        AddTicketToStackLayout(ticket);
                    }
                }

                MyRegistrationStackLayout.IsVisible = true;
            }
            catch (Exception e)
            {
                // If an exception occurs before the visibility line, the layout keeps its previous
                // visibility.
                e.LogException();
            }
        }

        /// <summary>
        /// A ticket is a key with a list of strings, and both are handed to TicketContentView.
        /// </summary>
        private void AddTicketToStackLayout(KeyValuePair<string, List<string>> ticket)
        {
            try
            {
                // An entry with a null or empty key is skipped. For example, with keys "A", "" and
                // "B", only two views are added.
                if (string.IsNullOrEmpty(ticket.Key))
                    return;

                MyRegistrationStackLayout.Children.Add(new TicketContentView(ticket.Key, ticket.Value));
            }
            catch (Exception e)
            {
                // A failure for one ticket is logged here, so the caller's loop continues with the
                // remaining tickets.
                e.LogException();
            }
        }
    }
}
