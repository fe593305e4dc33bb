/*
 * Runs one self check-in or check-out for a session from a popup. The submit command checks the
 * code when one is needed, calls the guide API off the UI thread, and reports any failure through
 * the shared error messages. IsBusy blocks a second submit while a call runs. Together with Code
 * it drives IsSubmitButtonEnabled, which is raised by hand whenever either changes. On success the
 * command shows the confirmation, waits, then raises ReloadSession; ClosePopup is raised only by
 * CloseCommand.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Dalladex.Fentevik.Api.Models;
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.LocalizedResources;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Shared;
using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Sessions
{
    /// <summary>
    /// Popup view model for checking in to or out of one session, with the session's code when
    /// it asks for one; on success the host reloads the session and closes the popup.
    /// </summary>
    public class CheckInOutPopupViewModel : BaseViewModel
    {
        /// <summary>
        /// Backs Code and stays null until the user types.
        /// </summary>
        private string _code;
        private bool _showActionSuccessfulMessage;

        /// <summary>
        /// Raised by the submit command after a successful call and the confirmation delay.
        /// </summary>
        public event Action ReloadSession;
        /// <summary>
        /// Raised only by CloseCommand, never by the submit path.
        /// </summary>
        public event Action ClosePopup;

        /// <summary>
        /// The parameterless constructor, used by the XAML, leaves both commands null.
        /// </summary>
        public CheckInOutPopupViewModel()
        { }

        /// <summary>
        /// If anything in the try throws, it is logged, and any command not yet made stays null.
        /// </summary>
        public CheckInOutPopupViewModel(int sessionId, bool isCheckIn, bool isCodeRequired)
        {
            try
            {
                SessionId = sessionId;
                IsCheckIn = isCheckIn;
                IsCodeRequired = isCodeRequired;

                CheckInOutCommand = new Command(ExecuteCheckInOut);
                CloseCommand = new Command(() => ClosePopup?.Invoke());
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private int SessionId { get; }

        private bool IsCheckIn { get; }

        public bool IsCodeRequired { get; }

        /// <summary>
        /// A fixed limit of 20 characters, exposed for the code entry to bind to.
        /// </summary>
        public int MaxCodeLen => 20;

        public string Title => IsCheckIn ? strings.CheckIn : strings.CheckOut;

        /// <summary>
        /// Picks one of four texts: code entry or plain confirmation, each for check-in or
        /// check-out.
        /// </summary>
        public string Instructions => IsCodeRequired
            ? (IsCheckIn ? strings.CheckInCodeInstructions : strings.CheckOutCodeInstructions)
            : (IsCheckIn ? strings.CheckInConfirmInstructions : strings.CheckOutConfirmInstructions);

        public string Code
        {
            get => _code;
            set
            {
                SetProperty(ref _code, value);
                // IsSubmitButtonEnabled is computed from Code, so each edit must raise it for the
                // button to update.
                RaisePropertyChange(nameof(IsSubmitButtonEnabled));
            }
        }

        /// <summary>
        /// Example: when a code is required, a Code of "  " gives false; when none is required, the
        /// button is enabled whenever no call is running.
        /// </summary>
        public bool IsSubmitButtonEnabled => !IsBusy && (!IsCodeRequired || !string.IsNullOrWhiteSpace(Code));

        public bool ShowActionSuccessfulMessage
        {
            get => _showActionSuccessfulMessage;
            set => SetProperty(ref _showActionSuccessfulMessage, value);
        }

        public ICommand CheckInOutCommand { get; }

        public ICommand CloseCommand { get; }

        private async void ExecuteCheckInOut()
        {
            try
            {
                if (IsBusy)
                    return;

                // The code is trimmed before sending; when no code is required, null is sent
                // whatever the entry holds.
                var code = IsCodeRequired ? Code?.Trim() : null;
                // A whitespace-only code trims to empty and is refused here without calling the
                // server.
                if (IsCodeRequired && string.IsNullOrEmpty(code))
                {
                    ShowErrorMessage(strings.Alert, strings.RequiredField);
                    return;
                }

                IsBusy = true;
                // IsSubmitButtonEnabled depends on IsBusy, so it is raised by hand to disable the
                // button during the call.
                RaisePropertyChange(nameof(IsSubmitButtonEnabled));

                ApiCommandResult<bool> result = null;
                // The API call runs on a worker thread; the lambda stores its result in the local,
                // which is read after the await.
                await Task.Run(() => result = IsCheckIn
                    ? GuideApiClient.SelfCheckInForSession(SessionId, code)
                    : GuideApiClient.SelfCheckOutForSession(SessionId, code));

                // A null result is treated as no connection to the server.
                if (result == null)
                {
                    ShowErrorMessage(strings.ConnectionErrorTitle, strings.UnableConnectToServer);
                    return;
                }

                // Success needs both a Success result code and a true Data value; anything else
                // counts as a refusal.
                if (result.ResultCode != ResultCodes.Success || !result.Data)
                {
                    // A wrong code and other refusals come with the server's own text.
                    if (!string.IsNullOrEmpty(result.ErrorMessage))
                        ShowErrorMessage(strings.Alert, result.ErrorMessage);
                    else
                        GeneralErrorApiResultHandle(result.ResultCode);
                    // The finally block below still clears IsBusy and refreshes the button on this
                    // early exit.
                    return;
                }

                // Cleared before the delay, so the confirmation shows while the call is no longer
                // marked busy.
                IsBusy = false;
                ShowActionSuccessfulMessage = true;

                // The tick stays on screen briefly before the session reloads and the popup closes.
                await Task.Delay(1500);
                ReloadSession?.Invoke();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            finally
            {
                // Clears the busy flag after success, refusal or an exception, and re-raises
                // IsSubmitButtonEnabled so the button reflects it.
                IsBusy = false;
                RaisePropertyChange(nameof(IsSubmitButtonEnabled));
            }
        }
    }
}
