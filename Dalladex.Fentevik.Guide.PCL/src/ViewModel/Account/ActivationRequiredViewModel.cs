/*
 * Backs the screen shown while an account still needs activation. Its send command asks the API to
 * send an activation e-mail to the stored address and, on success, opens the activation-email-sent
 * page. A repeat tap within two minutes of the last recorded send skips the API and opens that
 * page directly. Failures appear inline through ErrorMessage, in an alert when the text is long,
 * or through the shared API-result handler.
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
    public class ActivationRequiredViewModel : BaseViewModel
    {
        private string _errorMessage;
        /// <summary>
        /// Set inside the background task and read after it, so the outcome of the API call passes
        /// through this property rather than through a return value.
        /// </summary>
        private ResultCodes DataFetchResultCode { get; set; }

        private string Email { get; }

        /// <summary>
        /// Leaves Email null and SendActivationEmailCommand unassigned; only the other constructor
        /// creates the command.
        /// </summary>
        public ActivationRequiredViewModel() { }

        public ActivationRequiredViewModel(string email)
        {
            Email = email;
            SendActivationEmailCommand = new Command(async () =>
            {
                // Clears any earlier message first so a stale error does not stay visible during a
                // new attempt.
                ErrorMessage = string.Empty;
                try
                {
                    if (string.IsNullOrEmpty(Email))
                    {
                        ErrorMessage = strings.EmailRequiredMessage;
                        return;
                    }
                    var lastPwcEmailSendDateTime = SettingsHelper.Instance.LastAccountActivationEmailSendDateTime;
                    // With a send recorded at 10:00 and a tap at 10:01, 10:02 is still later than
                    // now, so no second e-mail is requested and the user sees the sent page again.
                    if (lastPwcEmailSendDateTime.HasValue && lastPwcEmailSendDateTime.Value.AddMinutes(2) > DateTime.Now)
                    {
                        NavigationService.GoToActivationEmailSentPage(Email);
                        return;
                    }

                    IsBusy = true;
                    var errorMessage = "";
                    // The API call runs on a worker thread, and its results come back through the
                    // captured errorMessage local and DataFetchResultCode.
                    await Task.Run(() =>
                    {
                        var activationEmailResponse = GuideApiClient.SendActivationEmail(Email);
                        if (activationEmailResponse == null || activationEmailResponse.ResultCode == ResultCodes.ConnectionError)
                        {
                            errorMessage = strings.UnableConnectToServer;
                            DataFetchResultCode = ResultCodes.ConnectionError;
                            return;
                        }

                        var created = activationEmailResponse.Data;
                        DataFetchResultCode = activationEmailResponse.ResultCode;
                        // A server message is copied only when Data is false and the message is
                        // not empty.
                        if (created != false) return;

                        if (!(string.IsNullOrEmpty(activationEmailResponse.ErrorMessage)))
                        {
                            errorMessage = activationEmailResponse.ErrorMessage;
                        }
                    });

                    if (DataFetchResultCode != ResultCodes.Success)
                    {
                        if (string.IsNullOrEmpty(errorMessage))
                        {
                            GeneralErrorApiResultHandle(DataFetchResultCode, Email);
                            return;
                        }

                        // Messages longer than 40 characters go to an alert instead of the inline
                        // label.
                        if (errorMessage.Length > 40)
                        {
                            ShowErrorMessage(strings.Alert, errorMessage);
                            return;
                        }

                        ErrorMessage = errorMessage;
                        return;

                    }

                    // Recorded only after a successful send, so a failed attempt does not start
                    // the two-minute wait.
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

        public Command SendActivationEmailCommand { get; set; }

        /// <summary>
        /// Builds a new Command on each read.
        /// </summary>
        public Command LogInCommand => new Command(() => NavigationService.GoToLogInEmailPage(Email));

        public string ErrorMessage
        {
            get => _errorMessage;
            set
            {
                _errorMessage = value;
                RaisePropertyChange(nameof(ErrorMessage));
            }
        }
    }
}
