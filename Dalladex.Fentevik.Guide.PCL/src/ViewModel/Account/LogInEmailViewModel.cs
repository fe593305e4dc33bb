/*
 * Runs the first log-in step. NextCommand trims and validates the typed e-mail, then asks the
 * server for that address's account status on a worker thread. It picks the next page from the
 * returned flags. A disabled account goes to the shared error handler with the AccountDisabled
 * code before any other flag is read. Validation and connection failures show in ErrorMessage, and
 * other API failures go to the shared handler along with the address.
 */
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
    /// First log-in step: looks the e-mail up and sends the user to the page its account status
    /// calls for (password, activation, create account, or not registered).
    /// </summary>
    public class LogInEmailViewModel : BaseViewModel
    {
        private string _email;
        private string _errorMessage;

        public LogInEmailViewModel() { }

        public LogInEmailViewModel(string email)
        {
            Email = email;
            NextCommand = new Command(async () =>
            {
                ErrorMessage = string.Empty;
                try
                {
                    // Trimming lets an address typed with stray spaces pass the check and be sent
                    // without them, while the Email property keeps the text as typed.
                    var address = Email?.Trim();
                    if (string.IsNullOrEmpty(address) || !StringHelper.IsEmailAddressValid(address))
                    {
                        ErrorMessage = strings.EmailMissingMessage;
                        return;
                    }

                    IsBusy = true;
                    ApiCommandResult<UserAccountStatusModel> statusResult = null;
                    await Task.Run(() => statusResult = GuideApiClient.GetUserAccountStatus(address));

                    if (statusResult == null)
                    {
                        ErrorMessage = strings.UnableConnectToServer;
                        return;
                    }

                    // A Success code without data is treated as an error, since the checks below
                    // need the status object.
                    if (statusResult.ResultCode != ResultCodes.Success || statusResult.Data == null)
                    {
                        GeneralErrorApiResultHandle(statusResult.ResultCode, address);
                        return;
                    }

                    var status = statusResult.Data;
                    // IsDisabled is checked first, so a disabled account is stopped even when it
                    // exists and is activated.
                    if (status.IsDisabled)
                    {
                        GeneralErrorApiResultHandle(ResultCodes.AccountDisabled, address);
                        return;
                    }

                    // An account that exists signs in with its password once it is activated; a
                    // registrant without an account creates one; anyone else is not registered.
                    if (status.UserExists)
                    {
                        if (status.IsActivated)
                            NavigationService.GoToLogInPasswordPage(address);
                        else
                            NavigationService.GoToActivationRequiredPage(address);
                    }
                    else if (status.IsRegisteredForAnyEvent)
                    {
                        // The trimmed address is passed on, so the create-account page works with
                        // the value that was checked.
                        NavigationService.GoToCreateAccountPage(address);
                    }
                    else
                    {
                        // Unlike the other branches, no address is passed here.
                        NavigationService.GoToEmailNotRegisteredPage();
                    }
                }
                catch (Exception ex)
                {
                    ex.LogException();
                }
                finally
                {
                    // Runs on every exit path, including the early returns, so the busy state is
                    // cleared.
                    IsBusy = false;
                }
            });
        }

        public Command NextCommand { get; set; }

        /// <summary>
        /// Seeded by the constructor with the given address. The command reads it on each tap, so
        /// later edits are what gets looked up.
        /// </summary>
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
    }
}
