/*
 * Runs the password step of signing in. LogInCommand sends the e-mail and password to the server
 * on a worker thread. It sorts the answer into activation required, wrong credentials, other
 * errors, or success. On success it saves the e-mail, password and user id in the shared settings.
 * Then, on a worker thread, it registers for push messages and reloads the event list that
 * EventListHelper holds. Only after that finishes does it ask the navigation service to reload the
 * event. The e-mail is fixed by the constructor, and a second command opens the forgot-password
 * page for it.
 */
using Dalladex.Fentevik.Api.Models;
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.Interfaces;
using Dalladex.Fentevik.Guide.PCL.LocalizedResources;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Shared;
using Xamarin.Forms;
using System;
using System.Threading.Tasks;

namespace Dalladex.Fentevik.Guide.PCL.ViewModel.Account
{
    /// <summary>
    /// Second log-in step: checks the password, stores the credentials, registers for push
    /// messages and opens the user's events (or the event that was being viewed).
    /// </summary>
    public class LogInPasswordViewModel : BaseViewModel
    {
        private string _password;
        private string _errorMessage;

        /// <summary>
        /// Private and set only by the constructor. The parameterless constructor leaves it null
        /// and creates no commands.
        /// </summary>
        private string Email { get; }

        public LogInPasswordViewModel() { }

        public LogInPasswordViewModel(string email)
        {
            Email = email;
            LogInCommand = new Command(async () =>
            {
                ErrorMessage = string.Empty;
                try
                {
                    var password = Password;
                    // Only emptiness is checked here; the server judges whether the password is
                    // right.
                    if (string.IsNullOrEmpty(password))
                    {
                        ErrorMessage = strings.PasswordRequired;
                        return;
                    }

                    IsBusy = true;
                    ApiCommandResult<int?> logInResult = null;
                    await Task.Run(() => logInResult = GuideApiClient.LogIn(Email, password));

                    if (logInResult == null)
                    {
                        ErrorMessage = strings.UnableConnectToServer;
                        return;
                    }

                    // Checked before the credential test, so an unactivated account goes to the
                    // activation page instead of seeing an error.
                    if (logInResult.ResultCode == ResultCodes.AccountNotActivated)
                    {
                        NavigationService.GoToActivationRequiredPage(Email);
                        return;
                    }

                    // A Success code with a null, zero or negative id counts as bad credentials:
                    // null becomes 0 through ??, and 0 < 1. So a result that reaches the saving
                    // step carries an id of at least 1, which keeps Data.Value below from being
                    // null.
                    if (logInResult.ResultCode == ResultCodes.InvalidCredentials
                        || (logInResult.ResultCode == ResultCodes.Success && (logInResult.Data ?? 0) < 1))
                    {
                        ErrorMessage = strings.InvalidCredentialsMessage;
                        return;
                    }

                    // Any remaining non-success code goes to the shared handler with the e-mail.
                    if (logInResult.ResultCode != ResultCodes.Success)
                    {
                        GeneralErrorApiResultHandle(logInResult.ResultCode, Email);
                        return;
                    }

                    // The credentials are stored before the background work below starts, so the
                    // event list fetch comes after they are in place.
                    SettingsHelper.Instance.Email = Email;
                    SettingsHelper.Instance.Password = password;
                    SettingsHelper.Instance.UserId = logInResult.Data.Value;

                    // Awaited, so navigation waits for both push registration and the event list
                    // reload. The reload's return value is not used here. A failed load leaves the
                    // list null, and the next read of MyEventList fetches again.
                    await Task.Run(async () =>
                    {
                        try
                        {
                            // Registration failures are logged only; the user is signed in either
                            // way.
                            var pushNotifications = DependencyService.Get<IPushNotifications>();
                            // DependencyService.Get gives null when the platform registered no
                            // implementation, and registration is then skipped.
                            if (pushNotifications != null)
                                await pushNotifications.RegisterForPushNotificationsAsync();
                        }
                        catch (Exception ex)
                        {
                            ex.LogException();
                        }

                        // Sits outside the inner try, so it runs even when push registration
                        // threw. ReloadMyEventLists catches its own exceptions.
                        EventListHelper.Instance.ReloadMyEventLists();
                    });

                    // Reloads the event that was open before signing in, now with the user's
                    // profile; with none it opens My Events.
                    NavigationService.ReloadEvent();
                }
                catch (Exception ex)
                {
                    ex.LogException();
                }
                finally
                {
                    // Clears the busy state on every path, including the early returns and
                    // exceptions.
                    IsBusy = false;
                }
            });

            // Passes the same e-mail, so the reset e-mail goes to the address used on this page.
            ForgotPasswordHyperlinkCommand = new Command(() => NavigationService.GoToForgotPasswordPage(Email));
        }

        public Command LogInCommand { get; set; }

        public Command ForgotPasswordHyperlinkCommand { get; set; }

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
    }
}
