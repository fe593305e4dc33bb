using Dalladex.Fentevik.Api.Models;
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.LocalizedResources;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Shared;
using Xamarin.Forms;
using System;
using System.Threading.Tasks;

namespace Dalladex.Fentevik.Guide.PCL.ViewModel.Account
{
    /// <summary>
    /// Creates the account for a registrant's e-mail with the password typed twice; the server
    /// sends the activation e-mail, and the user is shown the sent page.
    /// </summary>
    public class CreateAccountViewModel : BaseViewModel
    {
        private string _password;
        private string _confirmPassword;
        private string _errorMessage;

        public string Email { get; }

        public CreateAccountViewModel() { }

        public CreateAccountViewModel(string email)
        {
            Email = email;
            RegisterCommand = new Command(async () =>
            {
                ErrorMessage = string.Empty;
                try
                {
                    var password = Password;
                    if (string.IsNullOrEmpty(password))
                    {
                        ErrorMessage = strings.PasswordRequired;
                        return;
                    }

                    if (password != ConfirmPassword)
                    {
                        ErrorMessage = strings.PasswordsDoNotMatch;
                        return;
                    }

                    IsBusy = true;
                    ApiCommandResult<bool> registerResult = null;
                    await Task.Run(() => registerResult = GuideApiClient.RegisterNewUser(Email, password));

                    if (registerResult == null)
                    {
                        ErrorMessage = strings.UnableConnectToServer;
                        return;
                    }

                    if (registerResult.ResultCode != ResultCodes.Success || !registerResult.Data)
                    {
                        // The server's own text is shown inline when short and as an alert when
                        // long, as on the activation page; without one the code decides.
                        var errorMessage = registerResult.ErrorMessage;
                        if (string.IsNullOrEmpty(errorMessage))
                            GeneralErrorApiResultHandle(registerResult.ResultCode, Email);
                        else if (errorMessage.Length > 40)
                            ShowErrorMessage(strings.Alert, errorMessage);
                        else
                            ErrorMessage = errorMessage;
                        return;
                    }

                    // Registering sends the activation e-mail, so this counts as a send for the
                    // activation page's two-minute wait.
                    SettingsHelper.Instance.LastAccountActivationEmailSendDateTime = DateTime.Now;

                    NavigationService.GoToActivationEmailSentPage(Email);
                }
                catch (Exception ex)
                {
                    ex.LogException();
                }
                finally
                {
                    IsBusy = false;
                }
            });
        }

        public Command RegisterCommand { get; set; }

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
    }
}
