/*
 * Attaches a free-text note to one speaker of the selected event. The constructor builds
 * SpeakerList from SelectedEventHelper, puts a placeholder entry first and preselects the
 * requested speaker. SaveSpeakerNotes checks the selection and the trimmed note, then posts the
 * note through GuideApiClient on a worker thread. It then either reports the failure or shows a
 * two-second success flag and pops the page. IsBusy covers the whole save, and its finally block
 * clears it on every exit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dalladex.Fentevik.Api.Models;
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Speakers;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Shared;
using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Notes
{
    public class AddSpeakerNoteViewModel : BaseViewModel
    {
        private string _note;
        private string _submitFailedMessage;
        private bool _showActionSuccessfulMessage;

        public string Note
        {
            get => _note;
            set
            {
                _note = value;
                RaisePropertyChange();
            }
        }

        public List<EventSpeakerSummaryViewModel> SpeakerList { get; set; }
        public EventSpeakerSummaryViewModel SelectedSpeaker { get; set; }

        public string SubmitFailedMessage
        {
            get => _submitFailedMessage;
            set
            {
                _submitFailedMessage = value;
                RaisePropertyChange();
            }
        }

        /// <summary>
        /// Every branch of the worker lambda in SaveSpeakerNotes writes this before it is read
        /// after that lambda's await.
        /// </summary>
        private ResultCodes DataFetchResultCode { get; set; }

        public bool ShowActionSuccessfulMessage
        {
            get => _showActionSuccessfulMessage;
            set
            {
                _showActionSuccessfulMessage = value;
                RaisePropertyChange();
            }
        }

        public AddSpeakerNoteViewModel()
        {
        }

        public AddSpeakerNoteViewModel(int speakerId)
        {
            try
            {
                SpeakerList = new List<EventSpeakerSummaryViewModel>
                {
                    new EventSpeakerSummaryViewModel
                    {
                        // Placeholder item named with the localized Select text; its
                        // EventSpeakerId is left at its default, and any selected id below 1 is
                        // rejected by the save.
                        Name = LocalizedResources.strings.Select
                    }
                };

                // Throws when the helper or its speaker list is null; the catch logs it, and only
                // the placeholder remains, with no speaker selected.
                SpeakerList.AddRange(SelectedEventHelper.Instance.SpeakerList);

                SelectedSpeaker = SpeakerList?.FirstOrDefault(x => x.EventSpeakerId == speakerId);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public async void SaveSpeakerNotes()
        {
            try
            {
                IsBusy = true;

                //validation before submit
                if (SelectedSpeaker == null || SelectedSpeaker.EventSpeakerId < 1)
                {
                    // A null helper or event info makes the ?. chain return null, which then
                    // serves as the dialog title and the format argument.
                    var speakersDisplayName = SelectedEventHelper.Instance?.EventInfo?.GetSpeakersDisplayNameOrDefault();

                    await Task.Run(() =>
                    {
                        ShowErrorMessage(speakersDisplayName, string.Format(LocalizedResources.strings.SelectFromList, speakersDisplayName));
                    });

                    return;
                }

                // Writing the trimmed text back means the 2,000 limit applies to trimmed length:
                // 2,001 characters with one trailing space pass as 2,000.
                Note = Note?.Trim();
                if (string.IsNullOrEmpty(Note))
                {
                    await Task.Run(() =>
                    {
                        ShowErrorMessage(LocalizedResources.strings.Note, LocalizedResources.strings.NoteCannotBeNullMessage);
                    });
                    return;
                }

                if (Note.Length > 2000)
                {
                    await Task.Run(() =>
                    {
                        ShowErrorMessage(LocalizedResources.strings.Note, string.Format(LocalizedResources.strings.FieldTooLong, LocalizedResources.strings.Notes, 2000));
                    });
                    return;
                }

                string errorMessage = null;
                await Task.Run(() =>
                {
                    var apiCommandResult = GuideApiClient.SaveSpeakerNote(SelectedSpeaker.EventSpeakerId, Note);
                    if (apiCommandResult == null || apiCommandResult.ResultCode == ResultCodes.GeneralError)
                    {
                        DataFetchResultCode = ResultCodes.GeneralError;
                        return;
                    }

                    var success = apiCommandResult.Data;

                    DataFetchResultCode = apiCommandResult.ResultCode;
                    // Success comes from Data, not the result code; a false flag with a successful
                    // code is reported as a general error below.
                    if (success)
                    {
                        // The failure branch after the await still runs when Data is true but the
                        // code differs from Success.
                        return;
                    }

                    if (DataFetchResultCode == ResultCodes.Success)
                    {
                        DataFetchResultCode = ResultCodes.GeneralError;
                    }

                    if (!string.IsNullOrEmpty(apiCommandResult.ErrorMessage))
                    {
                        errorMessage = apiCommandResult.ErrorMessage;
                    }
                });

                // Without server text the shared handler reports the code; server text over 40
                // characters appears in an alert, and up to 40 characters appears inline through
                // SubmitFailedMessage.
                if (DataFetchResultCode != ResultCodes.Success)
                {
                    if (string.IsNullOrEmpty(errorMessage))
                    {
                        GeneralErrorApiResultHandle(DataFetchResultCode);
                        return;
                    }

                    if (errorMessage.Length > 40)
                    {
                        ShowErrorMessage(LocalizedResources.strings.Alert, errorMessage);
                        return;
                    }

                    SubmitFailedMessage = errorMessage;
                    return;
                }

                IsBusy = false;
                ShowActionSuccessfulMessage = true;
                // After 2,000 ms the flag is cleared on the main thread; the page is popped once
                // that clear is queued.
                await Task.Delay(2000).ContinueWith(_ => Device.BeginInvokeOnMainThread(() => { ShowActionSuccessfulMessage = false; }));
                // If MainPage is not a FlyoutPage the cast throws, the catch logs it and the page
                // remains.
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
    }
}
