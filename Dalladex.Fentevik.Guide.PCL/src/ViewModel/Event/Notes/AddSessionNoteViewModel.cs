/*
 * Attaches a free-text note to one session of the selected event's agenda. The constructor builds
 * SessionList from SelectedEventHelper, puts a placeholder entry first and preselects the
 * requested session. SaveSessionNotes checks the selection and the trimmed note, then posts the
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
using Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Sessions;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Shared;
using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Notes
{
    public class AddSessionNoteViewModel : BaseViewModel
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

        public List<SessionListItemViewModel> SessionList { get; set; }
        public SessionListItemViewModel SelectedSession { get; set; }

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
        /// Assigned in every branch of the worker lambda in SaveSessionNotes and read once that
        /// lambda has been awaited.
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

        public AddSessionNoteViewModel()
        {
        }

        public AddSessionNoteViewModel(int sessionId)
        {
            try
            {
                SessionList = new List<SessionListItemViewModel>
                {
                    new SessionListItemViewModel
                    {
                        // Placeholder row labelled with the localized Select text; its
                        // EventSessionId keeps its default, and the save rejects any selected id
                        // below 1.
                        Title = LocalizedResources.strings.Select
                    }
                };

                // A null helper or session list makes this throw; the catch logs it, leaving only
                // the placeholder and no selected session.
                SessionList.AddRange(SelectedEventHelper.Instance.SessionList);

                SelectedSession = SessionList?.FirstOrDefault(x => x.EventSessionId == sessionId);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public async void SaveSessionNotes()
        {
            try
            {
                IsBusy = true;

                //validation before submit
                if (SelectedSession == null || SelectedSession.EventSessionId < 1)
                {
                    // When the helper or its event info is null, the ?. chain gives null, which is
                    // then used as the dialog title and the format argument.
                    var agendaDisplayName = SelectedEventHelper.Instance?.EventInfo?.GetAgendaDisplayNameOrDefault();

                    await Task.Run(() =>
                    {
                        ShowErrorMessage(agendaDisplayName, string.Format(LocalizedResources.strings.SelectItemFromAgenda, agendaDisplayName));
                    });
                    return;
                }

                // The setter receives the trimmed text, so the 2,000 limit applies after trimming:
                // a 2,005-character note with five leading spaces passes as exactly 2,000.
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
                    var apiCommandResult = GuideApiClient.SaveSessionNote(SelectedSession.EventSessionId, Note);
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
                        // If Data is true but the code is not Success, the failure branch after
                        // the await still runs.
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

                // Missing server text goes to the shared code handler; text longer than 40
                // characters becomes an alert, and shorter text is shown inline, so 41 characters
                // alert while 40 set SubmitFailedMessage.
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
                // Clears the flag on the main thread once 2,000 ms have passed; the pop waits only
                // until that clear has been queued.
                await Task.Delay(2000).ContinueWith(_ => Device.BeginInvokeOnMainThread(() => { ShowActionSuccessfulMessage = false; }));
                // Unless MainPage is a FlyoutPage the cast throws, the catch logs it and the page
                // is not popped.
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
