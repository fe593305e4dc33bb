/*
 * Shows that a password reset email was sent and leads back to log-in. The page is its own binding
 * context, so the XAML binds GoToLogInPageCommand, which opens the email log-in page with the
 * email given to the constructor.
 */
using System;
using Dalladex.Fentevik.LeadRetrieval.PCL.Helpers.Extensions;
using Xamarin.Forms;

namespace Dalladex.Fentevik.LeadRetrieval.PCL.Views.Account
{
    public partial class PasswordResetEmailSentPage : ContentPage
    {
        private string Email { get; }

        /// <summary>
        /// Back to the log-in page with the email filled in.
        /// </summary>
        public Command GoToLogInPageCommand => new Command(() =>
        {
            NavigationService.GoToLogInEmailPage(Email);
        });

        public PasswordResetEmailSentPage(string email)
        {
            try
            {
                InitializeComponent();
                Email = email;
                BindingContext = this;
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }
    }
}
