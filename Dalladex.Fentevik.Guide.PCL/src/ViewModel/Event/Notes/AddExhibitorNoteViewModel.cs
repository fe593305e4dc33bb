/*
 * Attaches a free-text note to one exhibitor of the selected event. The constructor builds
 * ExhibitorList from SelectedEventHelper, puts a placeholder entry first and preselects the
 * requested exhibitor. SaveExhibitorNotes checks the selection and the trimmed note, then posts
 * the note through GuideApiClient on a worker thread. It then either reports the failure or shows
 * a two-second success flag and pops the page. IsBusy covers the whole save, and its finally block
 * clears it on every exit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dalladex.Fentevik.Api.Models;
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Exhibitors;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Shared;
using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Notes
{
    public class AddExhibitorNoteViewModel : BaseViewModel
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

        public List<EventExhibitorSummaryViewModel> ExhibitorList { get; set; }
        public EventExhibitorSummaryViewModel SelectedExhibitor { get; set; }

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
        /// Set in every branch of the worker lambda in SaveExhibitorNotes and read after that
        /// lambda is awaited.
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

        public AddExhibitorNoteViewModel()
        {
        }

        public AddExhibitorNoteViewModel(int exhibitorId)
        {
            try
            {
                // Placeholder entry showing the localized Select text; its ExhibitorId keeps its
                // default, and the save rejects any selected id below 1.
                ExhibitorList = new List<EventExhibitorSummaryViewModel>
                {
                    new EventExhibitorSummaryViewModel
                    {
                        ExhibitorName = LocalizedResources.strings.Select
                    }
                };

                // If the helper or its list is null this throws; the catch logs it and the list
                // keeps only the placeholder, with nothing selected.
                ExhibitorList.AddRange(SelectedEventHelper.Instance.ExhibitorList);

                SelectedExhibitor = ExhibitorList?.FirstOrDefault(x => x.ExhibitorId == exhibitorId);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public async void SaveExhibitorNotes()
        {
            try
            {
                IsBusy = true;

                //validation before submit
                if (SelectedExhibitor == null || SelectedExhibitor.ExhibitorId < 1)
                {
                    // If the helper or its event info is null, the ?. chain yields null, and that
                    // null becomes the dialog title and the format argument.
                    var exhibitorsDisplayName = SelectedEventHelper.Instance?.EventInfo?.GetExhibitorsDisplayNameOrDefault();

                    await Task.Run(() =>
                    {
                        ShowErrorMessage(exhibitorsDisplayName, string.Format(LocalizedResources.strings.SelectFromList, exhibitorsDisplayName));
                    });    

                    return;
                }

                // The trimmed text is written back through the setter, so the limit counts only
                // trimmed characters: 2,003 characters ending in three spaces pass as exactly
                // 2,000.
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
                    var apiCommandResult = GuideApiClient.SaveExhibitorNote(SelectedExhibitor.ExhibitorId, Note);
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
                        // A true Data paired with a code other than Success still reaches the
                        // failure branch after the await.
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

                // With no server text the shared handler reports the code; text over 40 characters
                // goes to an alert and shorter text shows inline, so a 55-character message
                // becomes an alert and a 20-character one appears through SubmitFailedMessage.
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
                // Hides the flag on the main thread after 2,000 ms; the page is popped only after
                // that hide has been queued.
                await Task.Delay(2000).ContinueWith(_ => Device.BeginInvokeOnMainThread(() => { ShowActionSuccessfulMessage = false; }));
                // The cast throws unless MainPage is a FlyoutPage; the catch then logs it and the
                // page stays open.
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
