/*
 * Sets up the login email page by building a view model from an optional email and routing its
 * error event to the page's error handler. Pressing the keyboard's completion key on the email
 * field runs the Next button's command, but only when the text is a valid address. Setup and
 * appearing errors are logged and swallowed rather than thrown.
 */
using System;
using Dalladex.Fentevik.LeadRetrieval.PCL.Helpers;
using Dalladex.Fentevik.LeadRetrieval.PCL.Helpers.Extensions;
using Dalladex.Fentevik.LeadRetrieval.PCL.ViewModel.Account;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalladex.Fentevik.LeadRetrieval.PCL.Views.Account
{
    public partial class LogInEmailPage : BaseContentPage
    {
        public LogInEmailPage(string email = null)
        {
            try
            {
                InitializeComponent();
                var loginEmailViewModel = new LogInEmailViewModel(email);
                loginEmailViewModel.ShowErrorMessageEvent += OnShowErrorMessage;
                BindingContext = loginEmailViewModel;
                if (string.IsNullOrWhiteSpace(loginEmailViewModel.Email))
                {
                    loginEmailViewModel.Email = "";	// Dont know why, but unless we call set on email it stays as dummy value from designtime
                }

                // Invalid text makes the completion key do nothing; this handler shows no message.
                EmailEntry.Completed += (s, e) =>
                {
                    if (!StringHelper.IsEmailAddressValid(EmailEntry.Text))
                    {
                        return;
                    }
                    // Runs the same command bound to the Next button, with a null parameter.
                    NextButton.Command.Execute(null);
                };
                
                
            }
            catch (Exception e)
            {
                // If setup fails partway, the page is still created with whatever was initialized.
                e.LogException();
            }
        }

        protected override void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                // Focus is set on every appearance, so the email field is ready for typing.
                EmailEntry.Focus();
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }
    }
}
