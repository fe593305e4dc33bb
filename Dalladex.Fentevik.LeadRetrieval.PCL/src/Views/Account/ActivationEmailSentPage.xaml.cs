/*
 * Shows the page confirming that an activation email was sent, and binds the page to itself so the
 * markup can reach GoToLogInPageCommand, which opens the email log-in page for the stored address.
 */
using System;
using System.CodeDom.Compiler;
using Dalladex.Fentevik.LeadRetrieval.PCL.Helpers.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalladex.Fentevik.LeadRetrieval.PCL.Views.Account
{
    public partial class ActivationEmailSentPage : ContentPage
    {
        private string Email { get; }

        /// <summary>
        /// A new Command is built on every read, and it reads Email only when it runs, so the
        /// address set in the constructor is the one passed on.
        /// </summary>
        public Command GoToLogInPageCommand => new Command(() =>
        {
            NavigationService.GoToLogInEmailPage(Email);
        });

        public ActivationEmailSentPage(string email)
        {
            try
            {
                InitializeComponent();
                BindingContext = this;
                Email = email;
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }
    }
}
