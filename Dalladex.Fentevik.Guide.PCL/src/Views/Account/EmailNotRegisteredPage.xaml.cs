/*
 * Shows the page for an email with no account and offers two tapped links. Continue as guest
 * navigates to the event search page, while try a different email pops this page off the
 * navigation stack. Exceptions thrown by either navigation are logged inside the tap handlers
 * rather than escaping them.
 */
using System;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.Views.Shared;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalladex.Fentevik.Guide.PCL.Views.Account
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EmailNotRegisteredPage : BaseContentPage
    {
        public EmailNotRegisteredPage()
        {
            InitializeComponent();

            ContinueAsGuestLink.IsVisible = true;
        }

        private void ContinueAsGuest_OnTapped(object sender, EventArgs e)
        {
            try
            {
                NavigationService.GoToSearchEventsPage();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void TryDifferentEmail_OnTapped(object sender, EventArgs e)
        {
            try
            {
                NavigationService.PopNavigationStack();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
