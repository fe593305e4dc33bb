/*
 * Carries out the password step of logging in, for an email fixed when the view model is built.
 * The log-in command first checks that a password was typed. It then calls ApiClient.LogIn
 * synchronously and sorts the answer: no answer, a wrong password shown inline, other failure
 * codes passed to the base class's GeneralErrorApiResultHandle, or success. On success the
 * credentials are stored in Settings and the app goes home. Password and ErrorMessage raise
 * PropertyChanged through SetProperty, so the page's bindings follow them.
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
    /// Second log-in step: a password the server accepts is stored with the email, which signs
    /// the user in.
    /// </summary>
    public class LogInPasswordViewModel : BaseViewModel
    {
        private string _errorMessage;
        private string _password;

        /// <summary>
        /// The one the page's XAML builds; the page replaces it with one that knows the email.
        /// </summary>
        public LogInPasswordViewModel()
        {
        }

        public LogInPasswordViewModel(string email)
        {
            Email = email;
            LogInCommand = new Command(ExecuteLogInCommand);
            ForgotPasswordHyperlinkCommand = new Command(() => NavigationService.GoToForgotPasswordPage(Email));
        }

        private string Email { get; }

        public Command LogInCommand { get; }

        public Command ForgotPasswordHyperlinkCommand { get; }

        public string Password
        {
            get => _password;
            set => SetProperty(ref _password, value);
        }

        public string ErrorMessage
        {
            get => _errorMessage;
            set => SetProperty(ref _errorMessage, value);
        }

        private void ExecuteLogInCommand()
        {
            try
            {
                ErrorMessage = string.Empty;
                // A password made only of spaces passes this check and goes to the server.
                if (string.IsNullOrEmpty(Password))
                {
                    ErrorMessage = strings.PasswordRequired;
                    return;
                }

                IsBusy = true;
                var result = ApiClient.LogIn(Email, Password);
                IsBusy = false;

                // Given null, ShowApiCommandErrorMessage shows the connection-error alert.
                if (result == null)
                {
                    ShowApiCommandErrorMessage(result);
                    return;
                }

                // A wrong password comes back either as InvalidCredentials or as Success with Data
                // false. Handling both here keeps the user on this page, whereas the general
                // handler would send InvalidCredentials back to the email page.
                if (result.ResultCode == ResultCodes.InvalidCredentials || (result.ResultCode == ResultCodes.Success && !result.Data))
                {
                    ErrorMessage = strings.InvalidPasswordMessage;
                    return;
                }

                if (result.ResultCode != ResultCodes.Success)
                {
                    // Because the email is passed, AccountNotActivated opens the activation page
                    // for that email.
                    GeneralErrorApiResultHandle(result.ResultCode, Email);
                    return;
                }

                Settings.Instance.Email = Email;
                Settings.Instance.Password = Password;
                NavigationService.GoToHomePage();
            }
            catch (Exception ex)
            {
                ex.LogException();
                ShowGeneralErrorMessage();
            }
            finally
            {
                // This also clears the flag when LogIn throws, so the page does not stay busy.
                IsBusy = false;
            }
        }
    }
}
