/*
 * View model for the activation-required page. Its send command checks the email, applies a
 * two-minute wait stored in Settings, calls the API on a worker thread, and then opens the sent
 * page or shows an error. The worker lambda passes its outcome back through DataFetchResultCode
 * and a captured local string, which the UI side reads after the await. IsBusy is set around the
 * call and reset in finally.
 */
using Dalladex.Fentevik.Api.Models;
using Dalladex.Fentevik.LeadRetrieval.PCL.Helpers;
using Dalladex.Fentevik.LeadRetrieval.PCL.Helpers.Extensions;
using Dalladex.Fentevik.LeadRetrieval.PCL.LocalizedResources;
using Xamarin.Forms;
using System;
using System.Threading.Tasks;

namespace Dalladex.Fentevik.LeadRetrieval.PCL.ViewModel.Account
{
    /// <summary>
    /// Screen for an account that still needs activation: resends the activation e-mail, at most
    /// once every two minutes.
    /// </summary>
    public class ActivationRequiredViewModel : BaseViewModel
    {
        private string _errorMessage;
        /// <summary>
        /// It is written inside Task.Run and read after the await; it outlives a single send only
        /// as the last result.
        /// </summary>
        private ResultCodes DataFetchResultCode { get; set; }

        public string Email { get; }

        public ActivationRequiredViewModel(string email)
        {
            Email = email;
            SendActivationEmailCommand = new Command(async () =>
            {
                ErrorMessage = string.Empty;
                try
                {
                    if (string.IsNullOrEmpty(Email))
                    {
                        ErrorMessage = strings.EmailRequiredMessage;
                        return;
                    }
                    var lastEmailSendDateTime = Settings.Instance.LastAccountActivationEmailSendDateTime;
                    // Within the wait, the API is not called and the user goes straight to the
                    // sent page. Example: last send at 10:00, now 10:01; 10:02 > 10:01, so no new
                    // mail is sent.
                    if (lastEmailSendDateTime.HasValue && lastEmailSendDateTime.Value.AddMinutes(2) > DateTime.Now)
                    {
                        NavigationService.GoToActivationEmailSentPage(Email);
                        return;
                    }

                    IsBusy = true;
                    // Set inside the worker lambda; it stays empty when the API gave no text.
                    var errorMessage = "";
                    await Task.Run(() =>
                    {
                        var activationEmailResponse = ApiClient.SendActivationEmail(Email);
                        // A null response is treated as a connection error, so the code after the
                        // await sees a non-success code and a message.
                        if (activationEmailResponse == null || activationEmailResponse.ResultCode == ResultCodes.ConnectionError)
                        {
                            errorMessage = strings.ConnectionErrorMessage;
                            DataFetchResultCode = ResultCodes.ConnectionError;
                            return;
                        }

                        var sent = activationEmailResponse.Data;
                        DataFetchResultCode = activationEmailResponse.ResultCode;
                        // Only an explicit false reads the API's error text; otherwise the result
                        // code decides.
                        if (sent) return;

                        if (!string.IsNullOrEmpty(activationEmailResponse.ErrorMessage))
                        {
                            errorMessage = activationEmailResponse.ErrorMessage;
                        }
                    });

                    // A failure without a message goes to the shared result handler. A message
                    // longer than 40 characters opens an alert instead of the inline label; for
                    // example, a 60-character API text pops up, while a 30-character one shows
                    // inline.
                    if (DataFetchResultCode != ResultCodes.Success)
                    {
                        if (string.IsNullOrEmpty(errorMessage))
                        {
                            GeneralErrorApiResultHandle(DataFetchResultCode, Email);
                            return;
                        }

                        if (errorMessage.Length > 40)
                        {
                            ShowErrorMessage(strings.Alert, errorMessage);
                            return;
                        }

                        ErrorMessage = errorMessage;
                        return;
                    }

                    // The time is stored only after a successful send, so failed attempts never
                    // start the two-minute wait.
                    Settings.Instance.LastAccountActivationEmailSendDateTime = DateTime.Now;

                    NavigationService.GoToActivationEmailSentPage(Email);
                }
                catch (Exception ex)
                {
                    // The exception is only logged and no message is shown, unlike the other
                    // account view models here.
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
        /// A new Command is built on every read of this property.
        /// </summary>
        public Command LogInCommand => new Command(() => NavigationService.GoToLogInEmailPage(Email));

        /// <summary>
        /// Raises the change on every set, including the reset to empty at the start of each send.
        /// </summary>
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
