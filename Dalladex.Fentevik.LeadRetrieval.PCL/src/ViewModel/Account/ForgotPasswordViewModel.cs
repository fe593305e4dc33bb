/*
 * View model for the forgot-password page. One command asks the API to send a reset e-mail for the
 * fixed Email and then opens the reset-sent page. The other command returns to the log-in email
 * page with the same address. Failures use the base class's shared API and general error messages.
 */
using System;
using Dalladex.Fentevik.Api.Models;
using Dalladex.Fentevik.LeadRetrieval.PCL.Helpers;
using Dalladex.Fentevik.LeadRetrieval.PCL.Helpers.Extensions;
using Xamarin.Forms;

namespace Dalladex.Fentevik.LeadRetrieval.PCL.ViewModel.Account
{
    /// <summary>
    /// Asks the server to mail a password reset link to the email.
    /// </summary>
    public class ForgotPasswordViewModel : BaseViewModel
    {
        private string _errorMessage;

        public ForgotPasswordViewModel(string email)
        {
            Email = email;
            SendResetPasswordEmailCommand = new Command(ExecuteSendResetPasswordEmailCommand);
            LogInCommand = new Command(() => NavigationService.GoToLogInEmailPage(Email));
        }

        public string Email { get; }

        public Command SendResetPasswordEmailCommand { get; }

        public Command LogInCommand { get; }

        public string ErrorMessage
        {
            get => _errorMessage;
            set => SetProperty(ref _errorMessage, value);
        }

        private void ExecuteSendResetPasswordEmailCommand()
        {
            try
            {
                ErrorMessage = string.Empty;
                IsBusy = true;
                // Email is not checked locally; the API gets it exactly as passed to the
                // constructor.
                var result = ApiClient.SendResetPasswordEmail(Email);
                IsBusy = false;

                // A Success code with Data false is still treated as a failure.
                if (result == null || result.ResultCode != ResultCodes.Success || !result.Data)
                {
                    ShowApiCommandErrorMessage(result);
                    return;
                }

                NavigationService.GoToPasswordResetEmailSentPage(Email);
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
