/*
 * Runs the forgot-password page. The send command checks the e-mail and skips the server when a
 * reset e-mail went out less than two minutes ago. Otherwise it asks the server to send one on a
 * worker thread, then records the send time before opening the sent page. The send time lives in
 * the shared settings, so the two-minute wait holds across new instances of this view model. A
 * second command goes back to the log-in e-mail page with the same address.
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
    /// Sends the password-reset e-mail, at most once every two minutes per device setting, like
    /// the activation page does for its e-mail.
    /// </summary>
    public class ForgotPasswordViewModel : BaseViewModel
    {
        private string _errorMessage;

        public string Email { get; }

        public ForgotPasswordViewModel() { }

        public ForgotPasswordViewModel(string email)
        {
            Email = email;
            SendResetPasswordEmailCommand = new Command(async () =>
            {
                // Clears the last message first, so an old error does not stay on screen during
                // this attempt.
                ErrorMessage = string.Empty;
                try
                {
                    if (string.IsNullOrEmpty(Email))
                    {
                        ErrorMessage = strings.EmailRequiredMessage;
                        return;
                    }

                    var lastSendDateTime = SettingsHelper.Instance.LastPasswordResetEmailSendDateTime;
                    // Example: a last send at 10:00:00 gives a cutoff of 10:02:00. A tap at
                    // 10:01:30 goes straight to the sent page without a server call, and a tap at
                    // 10:02:01 sends again.
                    if (lastSendDateTime.HasValue && lastSendDateTime.Value.AddMinutes(2) > DateTime.Now)
                    {
                        NavigationService.GoToPasswordResetEmailSentPage(Email);
                        return;
                    }

                    IsBusy = true;
                    ApiCommandResult<bool> resetResult = null;
                    await Task.Run(() => resetResult = GuideApiClient.SendResetPasswordEmail(Email));

                    // A null result means no response object came back, which is shown as a
                    // connection error.
                    if (resetResult == null)
                    {
                        ErrorMessage = strings.UnableConnectToServer;
                        return;
                    }

                    // A false Data counts as failure even with a Success code. Server text over 40
                    // characters goes to an alert, and shorter text shows inline.
                    if (resetResult.ResultCode != ResultCodes.Success || !resetResult.Data)
                    {
                        var errorMessage = resetResult.ErrorMessage;
                        if (string.IsNullOrEmpty(errorMessage))
                            GeneralErrorApiResultHandle(resetResult.ResultCode, Email);
                        else if (errorMessage.Length > 40)
                            ShowErrorMessage(strings.Alert, errorMessage);
                        else
                            ErrorMessage = errorMessage;
                        return;
                    }

                    // The time is stored only after a confirmed send, so a failed attempt does not
                    // start the two-minute wait.
                    SettingsHelper.Instance.LastPasswordResetEmailSendDateTime = DateTime.Now;

                    NavigationService.GoToPasswordResetEmailSentPage(Email);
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

        public Command SendResetPasswordEmailCommand { get; set; }

        /// <summary>
        /// A new Command is built on each read of this property.
        /// </summary>
        public Command LogInCommand => new Command(() => NavigationService.GoToLogInEmailPage(Email));

        public string ErrorMessage
        {
            get => _errorMessage;
            set => SetProperty(ref _errorMessage, value);
        }
    }
}
