/*
 * View model for the create-account page. It checks the password locally, registers the email
 * through ApiClient on the calling thread and, on success, opens the activation-email-sent page.
 * API failures go through the shared ShowApiCommandErrorMessage. Exceptions are logged and shown
 * as a general error.
 */
using System;
using Dalladex.Fentevik.Api.Models;
using Dalladex.Fentevik.LeadRetrieval.PCL.Helpers;
using Dalladex.Fentevik.LeadRetrieval.PCL.Helpers.Extensions;
using Dalladex.Fentevik.LeadRetrieval.PCL.LocalizedResources;
using Xamarin.Forms;

namespace Dalladex.Fentevik.LeadRetrieval.PCL.ViewModel.Account
{
    /// <summary>
    /// Creates the account of an unknown email; the server then mails the activation link.
    /// </summary>
    public class CreateAccountViewModel : BaseViewModel
    {
        private string _confirmPassword;
        private string _errorMessage;
        private string _password;

        public CreateAccountViewModel(string email)
        {
            Email = email;
            RegisterCommand = new Command(ExecuteRegisterCommand);
        }

        public string Email { get; }

        public Command RegisterCommand { get; }

        public string Password
        {
            get => _password;
            set => SetProperty(ref _password, value);
        }

        public string ConfirmPassword
        {
            get => _confirmPassword;
            set => SetProperty(ref _confirmPassword, value);
        }

        public string ErrorMessage
        {
            get => _errorMessage;
            set => SetProperty(ref _errorMessage, value);
        }

        private void ExecuteRegisterCommand()
        {
            try
            {
                ErrorMessage = string.Empty;
                // These checks run before any API call: an empty password stops first, then a
                // mismatch with ConfirmPassword, such as "abc" against "abd".
                if (string.IsNullOrEmpty(Password))
                {
                    ErrorMessage = strings.PasswordRequired;
                    return;
                }

                if (Password != ConfirmPassword)
                {
                    ErrorMessage = strings.PasswordsDoNotMatchMessage;
                    return;
                }

                IsBusy = true;
                // Register blocks the calling thread. The finally block also clears IsBusy when
                // Register throws.
                var result = ApiClient.Register(Email, Password);
                IsBusy = false;

                // Success needs all three: a response, a Success code and Data true. A Success
                // code with Data false still counts as a failure.
                if (result == null || result.ResultCode != ResultCodes.Success || !result.Data)
                {
                    ShowApiCommandErrorMessage(result);
                    return;
                }

                NavigationService.GoToActivationEmailSentPage(Email);
            }
            catch (Exception ex)
            {
                ex.LogException();
                ShowGeneralErrorMessage();
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
