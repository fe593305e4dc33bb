/*
 * View model for the first log-in page. The command trims and checks the typed email, asks the API
 * for the account status, and navigates by that status. Unlike the other account view models,
 * Email is editable here, and the next page gets the trimmed value rather than the bound one.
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
    /// First log-in step: the account status of the email decides the next page.
    /// </summary>
    public class LogInEmailViewModel : BaseViewModel
    {
        private string _email;
        private string _errorMessage;

        public LogInEmailViewModel(string email)
        {
            Email = email;
            NextCommand = new Command(ExecuteNextCommand);
        }

        public Command NextCommand { get; }

        public string Email
        {
            get => _email;
            set => SetProperty(ref _email, value);
        }

        public string ErrorMessage
        {
            get => _errorMessage;
            set => SetProperty(ref _errorMessage, value);
        }

        /// <summary>
        /// An email no exhibitor gave access to stops here; otherwise an unknown email creates an
        /// account, an inactive one asks for activation, and an active one asks for the password.
        /// </summary>
        private void ExecuteNextCommand()
        {
            try
            {
                ErrorMessage = string.Empty;
                var email = Email?.Trim();
                if (!StringHelper.IsEmailAddressValid(email))
                {
                    ErrorMessage = strings.InvalidEmailMessage;
                    return;
                }

                IsBusy = true;
                var result = ApiClient.GetUserAccountStatus(email);
                IsBusy = false;

                // A Success code with null Data is treated as a failed call.
                if (result == null || result.ResultCode != ResultCodes.Success || result.Data == null)
                {
                    ShowApiCommandErrorMessage(result);
                    return;
                }

                var status = result.Data;
                // Order matters: the staff check comes first, so an email without exhibitor access
                // never reaches the create-account page, even when it has no account.
                if (!status.IsExhibitorStaff)
                {
                    NavigationService.GoToEmailNotAllowedForExhibitorPage();
                }
                else if (!status.UserExists)
                {
                    NavigationService.GoToCreateAccountPage(email);
                }
                else if (status.IsDisabled)
                {
                    // A disabled account is the only status that stays on this page, with an
                    // inline message.
                    ErrorMessage = strings.AccountDisabledMessage;
                }
                else if (!status.IsActivated)
                {
                    NavigationService.GoToActivationRequiredPage(email);
                }
                else
                {
                    NavigationService.GoToLogInPasswordPage(email);
                }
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
