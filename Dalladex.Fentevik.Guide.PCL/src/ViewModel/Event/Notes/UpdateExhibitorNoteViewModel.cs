/*
 * Backs a page that edits one saved exhibitor note. The constructor takes the note id and the
 * event's exhibitor list from SelectedEventHelper. GetData fetches the note text and its exhibitor
 * id from GuideApiClient on a worker thread, then selects the matching list entry.
 * SaveExhibitorNotes checks the selection and the text before sending the update, then shows a
 * timed success banner and pops the page. Call GetData first so the picker and text hold the
 * stored values; a signed-out user is sent to the notes summary page instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dalladex.Fentevik.Api.Models;
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.LocalizedResources;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Exhibitors;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Shared;
using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Notes
{
    public class UpdateExhibitorNoteViewModel : BaseViewModel
    {
        private string _note;
        /// <summary>
        /// Set once at construction and sent with both the fetch and the update; the parameterless
        /// constructor leaves it 0.
        /// </summary>
        private int SelectedExhibitorNoteId { get; }

        public string Note
        {
            get => _note;
            set
            {
                _note = value;
                RaisePropertyChange(nameof(Note));
            }
        }
        public List<EventExhibitorSummaryViewModel> ExhibitorList { get; set; }
        
        private EventExhibitorSummaryViewModel _selectedExhibitor;
        public EventExhibitorSummaryViewModel SelectedExhibitor
        {
            get => _selectedExhibitor;
            set
            {
                _selectedExhibitor = value;
                RaisePropertyChange(nameof(SelectedExhibitor));
            }
        }

        private string _submitFailedMessage;
        public string SubmitFailedMessage
        {
            get => _submitFailedMessage;
            set
            {
                _submitFailedMessage = value;
                RaisePropertyChange(nameof(SubmitFailedMessage));
            }
        }

        /// <summary>
        /// Written inside the worker task of SaveExhibitorNotes and read after the await, so it
        /// holds the outcome of the latest update call.
        /// </summary>
        private ResultCodes DataFetchResultCode { get; set; }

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
        
        /// <summary>
        /// Exhibitor id taken from the fetched note and used only to find the matching
        /// ExhibitorList entry; after a failed first fetch it is still 0.
        /// </summary>
        private int SelectedExhibitorId { get; set; }

        /// <summary>
        /// Leaves ExhibitorList null, so the null-conditional lookup in GetData selects nothing.
        /// </summary>
        public UpdateExhibitorNoteViewModel()
        {
        }

        public UpdateExhibitorNoteViewModel(int exhibitorNoteId)
        {
            // The reference is captured once; if the helper's property is later reassigned, this
            // view model keeps the old list.
            ExhibitorList = SelectedEventHelper.Instance.ExhibitorList;
            SelectedExhibitorNoteId = exhibitorNoteId;
        }

        /// <summary>
        /// Returns at once because the load is queued on the main thread; IsLoaded becomes true in
        /// finally whatever the outcome.
        /// </summary>
        public void GetData()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    IsBusy = true;

                    if (!SettingsHelper.Instance.IsUserSignedIn())
                    {
                        NavigationService.GoToNotesSummaryPage();
                        return;
                    }

                    // Null means no error to report: a null or GeneralError response leaves it
                    // unset and shows nothing.
                    ResultCodes? dataFetchResultCode = null;
                    // The blocking API call runs off the main thread, and Note and
                    // SelectedExhibitorId are also assigned there.
                    await Task.Run(() =>
                    {
                        var result = GuideApiClient.GetExhibitorNote(SelectedExhibitorNoteId);

                        if (result == null || result.ResultCode == ResultCodes.GeneralError)
                        {
                            return;
                        }

                        dataFetchResultCode = result.ResultCode;
                        // Example: a Success code with null Data is turned into GeneralError, as
                        // is any other non-Success code, and the check after the await reports it.
                        if (dataFetchResultCode != ResultCodes.Success || result.Data == null)
                        {
                            dataFetchResultCode = ResultCodes.GeneralError;
                            return;
                        }

                        Note = result.Data.Notes;
                        SelectedExhibitorId = result.Data.ExhibitorId;
                    });

                    // If no entry matches, SelectedExhibitor becomes null and a later save stops
                    // at the selection check.
                    SelectedExhibitor = ExhibitorList?.FirstOrDefault(x => x.ExhibitorId == SelectedExhibitorId);

                    if (dataFetchResultCode.HasValue && dataFetchResultCode != ResultCodes.Success)
                        GeneralErrorApiResultHandle(dataFetchResultCode);
                }
                catch (Exception ex)
                {
                    ex.LogException();
                    // Also covers an exception thrown inside the worker task, which the await
                    // rethrows here.
                    GeneralErrorApiResultHandle(ResultCodes.GeneralError);
                }
                finally
                {
                    IsLoaded = true;
                    IsBusy = false;
                }
            });
        }

        /// <summary>
        /// Because it is async void, callers cannot await it. Checks run in this order: selection,
        /// empty text, then length.
        /// </summary>
        public async void SaveExhibitorNotes()
        {
            try
            {
                IsBusy = true;

                if (SelectedExhibitor == null)
                {
                    var exhibitorsDisplayName = SelectedEventHelper.Instance.EventInfo?.GetExhibitorsDisplayNameOrDefault();
                    await Task.Run(() =>
                    {
                        ShowErrorMessage(exhibitorsDisplayName,
                            string.Format(strings.SelectFromList, exhibitorsDisplayName));
                    });
                    return;
                }

                // The trimmed value is written back to Note, so whitespace-only input becomes
                // empty and fails the next check.
                Note = Note?.Trim();
                if (string.IsNullOrEmpty(Note))
                {
                    await Task.Run(() =>
                    {
                        ShowErrorMessage(strings.Note, strings.NoteCannotBeNullMessage);
                    });
                    return;
                }

                // Counted after trimming: 2000 characters pass, 2001 fail.
                if (Note.Length > 2000)
                {
                    await Task.Run(() =>
                    {
                        ShowErrorMessage(strings.Note, string.Format(strings.FieldTooLong, strings.Notes, 2000));
                    });
                    return;
                }

                string errorMessage = null;
                await Task.Run(() =>
                {
                    var result = GuideApiClient.UpdateExhibitorNote(SelectedExhibitorNoteId, SelectedExhibitor.ExhibitorId,
                        Note);

                    // Records GeneralError with no server message, so the general handler is used
                    // below.
                    if (result == null || result.ResultCode == ResultCodes.GeneralError)
                    {
                        DataFetchResultCode = ResultCodes.GeneralError;
                        return;
                    }

                    // Data is a success flag; when true, the returned code is kept as it is.
                    var succeeded = result.Data;
                    DataFetchResultCode = result.ResultCode;

                    if (succeeded)
                        return;

                    if (DataFetchResultCode == ResultCodes.Success)
                        DataFetchResultCode = ResultCodes.GeneralError;

                    if (!string.IsNullOrEmpty(result.ErrorMessage)) 
                        errorMessage = result.ErrorMessage;
                });

                // A false Data with a Success code is recorded as a general error and enters this branch.
                if (DataFetchResultCode != ResultCodes.Success)
                {
                    // Routing: with no server message the code goes to the general handler; a
                    // message over 40 characters opens an alert; a message of 40 or fewer goes to
                    // SubmitFailedMessage. Example: a 41-character message opens the alert.
                    if (string.IsNullOrEmpty(errorMessage))
                        GeneralErrorApiResultHandle(DataFetchResultCode);
                    else if (errorMessage.Length > 40)
                        ShowErrorMessage(strings.Alert, errorMessage);
                    else
                        SubmitFailedMessage = errorMessage;
                }

                else
                {
                    // Cleared before the two-second wait, so the page is not busy while the banner
                    // shows.
                    IsBusy = false;
                    ShowActionSuccessfulMessage = true;

                    // The await finishes once the hide is queued, so the page is popped about two
                    // seconds after the banner appears.
                    await Task.Delay(2000).ContinueWith(_ => Device.BeginInvokeOnMainThread(() => ShowActionSuccessfulMessage = false));

                    // The cast requires the app's MainPage to be a FlyoutPage; any other root page
                    // throws, and the catch below logs the exception.
                    await ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PopAsync();
                }
            }
            catch (Exception ex)
            {
                // Failures here are only logged; no error message is shown to the user.
                ex.LogException();
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
