/*
 * Shows a password prompt for the given email, with errors raised by its view model routed to
 * OnShowErrorMessage; pressing return in the password field fires the sign-in button's command,
 * and the field takes focus whenever the page appears.
 */
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Account;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalladex.Fentevik.Guide.PCL.Views.Account
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LogInPasswordPage : Shared.BaseContentPage
    {
        public LogInPasswordPage(string email)
        {
            try
            {
                InitializeComponent();

                var viewModel = new LogInPasswordViewModel(email);
                viewModel.ShowErrorMessageEvent += OnShowErrorMessage;
                BindingContext = viewModel;

                viewModel.Password = "";

                PasswordEntry.Completed += (s, e) =>
                {
                    // Return on a blank or whitespace-only field does nothing, so empty passwords
                    // aren't submitted.
                    if (string.IsNullOrWhiteSpace(PasswordEntry.Text))
                        return;

                    SignInButton.Command.Execute(null);
                };
            }
            catch (Exception ex)
            {
                // Setup errors are logged, not rethrown, so the caller still gets the page.
                ex.LogException();
            }
        }

        protected override void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                // Focusing here, not in the constructor, puts the cursor in the field each time
                // the page shows.
                PasswordEntry.Focus();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
