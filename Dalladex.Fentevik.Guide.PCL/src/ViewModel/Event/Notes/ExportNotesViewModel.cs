/*
 * Backs the export-notes page, which emails all of the user's event notes in the chosen file type.
 * The constructor sends signed-out users to the login page and users with no loaded event to My
 * Events. In both cases SendEmailCommand stays null. Otherwise the constructor stores the
 * registration id, fetches the note counts synchronously on the calling thread, and builds the
 * command. The command validates the email, calls the API on a background task, shows a success
 * message for about two seconds, and then pops the detail page.
 */
using Dalladex.Fentevik.Api.Models;
using Dalladex.Fentevik.Api.Models.Guide;
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.LocalizedResources;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Shared;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Notes
{
    public class ExportNotesViewModel : BaseViewModel
    {
        /// <summary>
        /// Read once in the constructor from the selected event's user profile and passed with each
        /// send request.
        /// </summary>
        private int RegistrationId { get; set; }

        public Command SendEmailCommand { get; set; }

        #region Properties
        private ExportFileType _selectedEmailFileType;
        public ExportFileType SelectedEmailFileType
        {
            get => _selectedEmailFileType;
            set
            {
                _selectedEmailFileType = value;
                RaisePropertyChange(nameof(SelectedEmailFileType));
            }
        }

        private string _email;
        public string Email
        {
            get => _email;
            set
            {
                _email = value;
                RaisePropertyChange(nameof(Email));
            }
        }

        private bool _showIndicator;

        public bool ShowIndicator
        {
            get => _showIndicator;
            set
            {
                _showIndicator = value;
                RaisePropertyChange(nameof(ShowIndicator));
            }
        }

        private bool _showActionSuccessfulMessage;

        public bool ShowActionSuccessfulMessage
        {
            get => _showActionSuccessfulMessage;
            set
            {
                _showActionSuccessfulMessage = value;
                RaisePropertyChange(nameof(ShowActionSuccessfulMessage));
            }
        }

        public ExportNotesViewModel()
        {
            if (!SettingsHelper.Instance.IsUserSignedIn())
            {
                NavigationService.GoToLogInEmailPage();
                return;
            }

            if (!SelectedEventHelper.Instance.IsLoaded())
            {
                NavigationService.GoToMyEventsPage();
                return;
            }

            RegistrationId = SelectedEventHelper.Instance.UserProfile.RegistrationId;
            // A failing fetch leaves all three counts at 0, so NumberOfNotes reads 0.
            GetNotesCount();

            SendEmailCommand = new Command(async () =>
            {
                try
                {
                    // An empty address and an invalid address both show the same missing-email
                    // title and message.
                    if (string.IsNullOrEmpty(Email))
                    {
                        ShowErrorMessage(strings.EmailMissingTitle, strings.EmailMissingMessage);
                        return;
                    }

                    if (!StringHelper.IsEmailAddressValid(Email))
                    {
                        ShowErrorMessage(strings.EmailMissingTitle, strings.EmailMissingMessage);
                        return;
                    }

                    ShowIndicator = true;

                    bool emailSentSuccessfully = false;
                    // The result is carried out of the background task through the captured local
                    // emailSentSuccessfully.
                    await Task.Run(() =>
                    {
                        ApiCommandResult<bool> result =
                            GuideApiClient.SendExportedEventNotesEmail(RegistrationId, Email,
                                SelectedEmailFileType);

                        if (result == null || result.ResultCode != ResultCodes.Success)
                        {
                            // Every failure is reported as ActionNotSupported, whatever code the
                            // server returned.
                            GeneralErrorApiResultHandle(ResultCodes.ActionNotSupported);
                            return;
                        }

                        // A Success result whose Data is false still counts as not sent.
                        emailSentSuccessfully = result.Data;
                    });

                    // On failure the page stays open and no success message is shown. The finally
                    // block turns the indicator off.
                    if (!emailSentSuccessfully)
                    {
                        return;
                    }

                    ShowIndicator = false;
                    ShowActionSuccessfulMessage = true;

                    // Waits about two seconds, then posts the hiding of the success message to the
                    // main thread. The check skips the hide if the message is already off.
                    await Task.Delay(2000).ContinueWith(_ => Device.BeginInvokeOnMainThread(() =>
                    {
                        if (!ShowActionSuccessfulMessage)
                        {
                            return;
                        }

                        ShowActionSuccessfulMessage = false;
                    }));
                    // Assumes the main page is a FlyoutPage and pops the top page of its Detail
                    // navigation stack.
                    await ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PopAsync();
                }
                catch (Exception ex)
                {
                    ex.LogException();
                    ShowIndicator = false;
                }
                finally
                {
                    // Runs on every exit, including the validation returns, so the indicator is
                    // never left on.
                    ShowIndicator = false;
                }
            });
        }

        #endregion

        #region Notes Count
        private int SessionNotesCount { get; set; }
        private int SpeakerNotesCount { get; set; }
        private int ExhibitorNotesCount { get; set; }
        /// <summary>
        /// Sums the three counts on each read. Example: 2 session, 0 speaker and 3 exhibitor notes
        /// give 5.
        /// </summary>
        public int NumberOfNotes => SessionNotesCount + SpeakerNotesCount + ExhibitorNotesCount;

        /// <summary>
        /// A null result gives ActionNotSupported. A result with a failing code, or with null Data,
        /// returns its own code and leaves the counts unchanged. Missing individual counts become
        /// 0.
        /// </summary>
        private ResultCodes GetNotesCount()
        {
            try
            {
                ApiCommandResult<NotesSummaryModel> noteCountResult = GuideApiClient.GetNotesSummary();
                if (noteCountResult?.Data == null || noteCountResult.ResultCode != ResultCodes.Success)
                {
                    return noteCountResult?.ResultCode ?? ResultCodes.ActionNotSupported;
                }

                if (noteCountResult.Data == null)
                {
                    return ResultCodes.Success;
                }

                SessionNotesCount = noteCountResult.Data?.SessionNotesCount ?? 0;
                SpeakerNotesCount = noteCountResult.Data?.SpeakerNotesCount ?? 0;
                ExhibitorNotesCount = noteCountResult.Data?.ExhibitorNotesCount ?? 0;

                return noteCountResult.ResultCode;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return ResultCodes.GeneralError;
            }
        }
        #endregion
    }
}
