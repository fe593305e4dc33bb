/*
 * Sends a titled notification message through GuideApiClient, optionally limited to a set of
 * registration options. Options are chosen outside this class: RegistrationOptionCommand raises
 * ShowFilterPopup with the current selection, and ApplyPopupFilter stores the returned list and
 * refreshes the two properties derived from it. SendNotification runs IsNotificationValid, posts
 * on a worker thread, then either reports a failure or shows a two-second success flag and pops
 * the page. IsBusy spans the whole send, and its finally block clears it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dalladex.Fentevik.Api.Models;
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Shared;
using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Notifications
{
    public class SendNotificationViewModel : BaseViewModel
    {
        /// <summary>
        /// Limits checked by IsNotificationValid against the untrimmed title and message; a
        /// 56-character title or a 256-character message is rejected.
        /// </summary>
        private const int MaxLengthShortName = 55;
        private const int MaxLengthShortText = 255;

        private bool _showActionSuccessfulMessage;

        public Command RegistrationOptionCommand { get; set; }

        /// <summary>
        /// Message and NotificationTitle raise no change notification; SendFailedMessage is
        /// announced explicitly where SendNotification sets it.
        /// </summary>
        public string Message { get; set; }
        public string NotificationTitle { get; set; }
        public string SendFailedMessage { get; set; }

        public List<RegistrationOptionViewModel> SelectedRegistrationOptions { get; set; }

        /// <summary>
        /// Computed from SelectedRegistrationOptions, and true only with at least one option; its
        /// change is raised by ApplyPopupFilter.
        /// </summary>
        public bool ShowRegistrationOptionAddButton => SelectedRegistrationOptions != null && SelectedRegistrationOptions.Count > 0;

        public bool ShowActionSuccessfulMessage
        {
            get => _showActionSuccessfulMessage;
            set
            {
                _showActionSuccessfulMessage = value;
                RaisePropertyChange();
            }
        }

        public string SelectedRegistrationOptionsDescription
        {
            get
            {
                if (SelectedRegistrationOptions == null || SelectedRegistrationOptions.Count == 0)
                {
                    return string.Empty;
                }

                // Aggregate without a seed throws on an empty sequence, which the check above
                // prevents; titles A, B and C give "A, B, C".
                return SelectedRegistrationOptions.Select(r => r.Title).Aggregate((a, b) => { return a + ", " + b; });
            }
        }

        public SendNotificationViewModel()
        {
            RegistrationOptionCommand = new Command(ExecuteOpenRegistrationOptionCommand);
        }

        /// <summary>
        /// Returns true if the form is valid
        /// </summary>
        public async Task<bool> IsNotificationValid()
        {
            //validation rule:
            // 1. notification name can't be empty
            // 2. notification name need to be within specific length
            // 3. notification message can't be empty
            // 4. notification message need to be within specific length
            try
            {
                // Whitespace-only text counts as empty, but nothing is trimmed, so surrounding
                // spaces count toward the length limits below.
                if (string.IsNullOrWhiteSpace(NotificationTitle))
                {
                    await Task.Run(() =>
                    {
                        ShowErrorMessage(LocalizedResources.strings.NotificationName,
                            LocalizedResources.strings.NotificationNameCannotBeNullMessage);
                    });
                    return false;
                }

                if (NotificationTitle.Length > MaxLengthShortName)
                {
                    await Task.Run(() =>
                    {
                        ShowErrorMessage(LocalizedResources.strings.NotificationName,
                            LocalizedResources.strings.NotificationNameMaxLengthErrorMessage);
                    });
                    return false;
                }

                if (string.IsNullOrWhiteSpace(Message))
                {
                    await Task.Run(() =>
                    {
                        ShowErrorMessage(LocalizedResources.strings.Message,
                            LocalizedResources.strings.NotificationMessageCannotBeNullMessage);
                    });
                    return false;
                }

                if (Message.Length > MaxLengthShortText)
                {
                    await Task.Run(() =>
                    {
                        ShowErrorMessage(LocalizedResources.strings.Message,
                            LocalizedResources.strings.NotificationMessageMaxLengthErrorMessage);
                    });
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                // Any exception makes the form count as invalid, so no send is attempted.
                ex.LogException();
                return false;
            }
        }

        /// <summary>
        /// Returns void, so callers cannot await it; exceptions inside are logged by the catch
        /// instead of reaching the caller.
        /// </summary>
        public async void SendNotification()
        {
            try
            {
                // Set before validation so the form stays busy while error dialogs are raised; the
                // finally block clears it even when validation fails.
                IsBusy = true;

                //validation before submit
                if (!await IsNotificationValid())
                {
                    return;
                }

                ResultCodes? dataFetchResultCode = null;
                var selectedRegOptionIds = new List<int>();
                string errorMessage = null;
                await Task.Run(() =>
                {
                    // With no options selected, an empty id list is sent rather than null.
                    if (SelectedRegistrationOptions != null && SelectedRegistrationOptions.Count > 0)
                    {
                        selectedRegOptionIds = SelectedRegistrationOptions.Select(r => r.RegistrationOptionId).ToList();
                    }

                    var apiCommandResult = GuideApiClient.SendNotification(NotificationTitle, Message, selectedRegOptionIds);
                    if (apiCommandResult == null || apiCommandResult.ResultCode == ResultCodes.GeneralError)
                    {
                        dataFetchResultCode = ResultCodes.GeneralError;
                        return;
                    }

                    dataFetchResultCode = apiCommandResult.ResultCode;
                    // Here success depends on ResultCode alone, with no separate data flag as in
                    // the note view models.
                    if (dataFetchResultCode == ResultCodes.Success)
                    {
                        return;
                    }

                    if (!string.IsNullOrEmpty(apiCommandResult.ErrorMessage))
                    {
                        errorMessage = apiCommandResult.ErrorMessage;
                    }
                });

                // Failures are reported three ways: with no server text the shared handler reports
                // the code, text over 40 characters goes to an alert, and shorter text goes to
                // SendFailedMessage, whose change is raised by hand because its setter does not
                // notify.
                if (dataFetchResultCode != ResultCodes.Success)
                {
                    if (string.IsNullOrEmpty(errorMessage))
                    {
                        GeneralErrorApiResultHandle(dataFetchResultCode);
                        return;
                    }

                    if (errorMessage.Length > 40)
                    {
                        ShowErrorMessage(LocalizedResources.strings.Alert, errorMessage);
                        return;
                    }

                    SendFailedMessage = errorMessage;
                    RaisePropertyChange(nameof(SendFailedMessage));
                    return;
                }

                IsBusy = false;
                ShowActionSuccessfulMessage = true;
                // Hides the flag on the main thread after 2,000 ms, then pops the page; the cast
                // throws unless MainPage is a FlyoutPage, and the catch logs it.
                await Task.Delay(2000).ContinueWith(_ => Device.BeginInvokeOnMainThread(() => { ShowActionSuccessfulMessage = false; }));
                await ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PopAsync();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            finally
            {
                IsBusy = false;
            }
        }

        private void ExecuteOpenRegistrationOptionCommand()
        {
            try
            {
                // Handlers receive the current selection, which starts as null because the
                // constructor never sets it.
                ShowFilterPopup?.Invoke(SelectedRegistrationOptions);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public delegate void ShowFilterPopupDelegate(List<RegistrationOptionViewModel> selectedRegistrationOptions);

        public event ShowFilterPopupDelegate ShowFilterPopup;

        public void ApplyPopupFilter(List<RegistrationOptionViewModel> selectedRegistrationOptions)
        {
            try
            {
                // Neither derived property has a setter, so their changes are raised here to make
                // the view re-read the summary text and the button state.
                SelectedRegistrationOptions = selectedRegistrationOptions;
                RaisePropertyChange(nameof(SelectedRegistrationOptionsDescription));
                RaisePropertyChange(nameof(ShowRegistrationOptionAddButton));
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
