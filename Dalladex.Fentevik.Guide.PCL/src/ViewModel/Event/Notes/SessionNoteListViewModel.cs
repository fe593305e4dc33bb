/*
 * Loads the signed-in user's notes for one session and shows them in a list grouped by session
 * name, with a status message for the signed-out, empty and failed cases. GetData does the whole
 * load. It starts on the main thread and clears the groups, then calls GuideApiClient on a worker
 * task, publishes the groups, and picks DisplayMessage from the result code and from whether data
 * came back. DeleteSessionNote calls the delete API on a worker and then reruns GetData.
 * GroupSessionNotes only orders and buckets the converted summaries.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Dalladex.Fentevik.Api.Models;
using Dalladex.Fentevik.Api.Models.Guide;
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Shared;
using JetBrains.Annotations;
using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Notes
{
    public class SessionNoteListViewModel : BaseViewModel
    {
        private ObservableCollection<SessionNote> _sessionNotesList = 
            new ObservableCollection<SessionNote>();
        /// <summary>
        /// GetData swaps in a whole new collection rather than editing this one, so each reload
        /// raises one property change.
        /// </summary>
        private ObservableCollection<ListViewGroupingClass<string, SessionNotesSummaryViewModel>> _groupedSessionNotes;
        private string _displayMessage;

        public int SelectedSessionId { get; }
        public ObservableCollection<ListViewGroupingClass<string, SessionNotesSummaryViewModel>> GroupedSessionNotes
        {
            get => _groupedSessionNotes;
            set { _groupedSessionNotes = value; RaisePropertyChange(); }
        }

        /// <summary>
        /// This is worked out on every read and raises no change notification of its own.
        /// </summary>
        public bool ShowAddIcon => !SelectedEventHelper.Instance.EventEndedLongAgo();

        public ObservableCollection<SessionNote> SessionNotesList
        {
            get => _sessionNotesList;
            set
            {
                _sessionNotesList = value;
                RaisePropertyChange();
            }
        }

        public string DisplayMessage
        {
            get => _displayMessage;
            set { _displayMessage = value; RaisePropertyChange(); }
        }
        public Command RefreshCommand { get; set; }

        #region Constructors

        [UsedImplicitly]
        public SessionNoteListViewModel()
        {
        }

        public SessionNoteListViewModel(int sessionId)
        {
            // With no loaded event the constructor returns to the root page before
            // SelectedSessionId or RefreshCommand are set, so that instance has no refresh
            // command.
            if (SelectedEventHelper.Instance.IsLoaded() == false)
            {
                NavigationService.GoToRootPage();
                return;
            }

            SelectedSessionId = sessionId;
            RefreshCommand = new Command(GetData);
        }

        #endregion

        #region Methods

        public void GetData()
        {
            // All bound properties except SessionNotesList are set on the main thread here; only
            // the API call, the conversion and the grouping run on the worker inside Task.Run.
            Device.BeginInvokeOnMainThread(async () =>
            { 
                try
                {
                    ResultCodes? dataFetchResultCode = null;
                    IsBusy = true;
                    DisplayMessage = string.Empty;
                    bool hasRegisteredThisEvent = false;

                    // The groups are cleared first, so stale groups vanish even when a signed-out
                    // user makes the method return early.
                    GroupedSessionNotes = new ObservableCollection<ListViewGroupingClass<string, SessionNotesSummaryViewModel>>();

                    if (SettingsHelper.Instance.IsUserSignedIn() == false)
                    {
                        DisplayMessage = LocalizedResources.strings.LogInRequiredToAccessNotesMessage;
                        // Returning inside try still runs finally, so IsBusy goes back to false.
                        return;
                    }

                    // The groups are built on the worker but set after it, on the main thread.
                    var groupedNotes = GroupedSessionNotes;
                    await Task.Run(() =>
                    {
                        var getResult = GuideApiClient.GetNotesForSession(SelectedSessionId);

                        // A null result falls into the same branch as GeneralError, so it is later
                        // reported as GeneralError.
                        if (getResult == null || getResult.ResultCode == ResultCodes.GeneralError)
                        {
                            dataFetchResultCode = ResultCodes.GeneralError;
                            SessionNotesList = new ObservableCollection<SessionNote>();
                        }
                        else
                        {
                            dataFetchResultCode = getResult.ResultCode;

                            if ((dataFetchResultCode == ResultCodes.Success) == false)
                            {
                                SessionNotesList = new ObservableCollection<SessionNote>();
                            }
                            else
                            {
                                var sessionNotes = getResult.Data;
                                if (sessionNotes == null)
                                {
                                    SessionNotesList = new ObservableCollection<SessionNote>();
                                }
                                else
                                {
                                    // This flag is set only when the call succeeded with non-null
                                    // data, and an empty list still counts as data.
                                    hasRegisteredThisEvent = true;

                                    var sessionNoteSummaryViewModelList = ConvertModelHelper.ConvertApiSessionNoteListToViewModels(sessionNotes);
                                    groupedNotes = GroupSessionNotes(sessionNoteSummaryViewModelList);
                                }
                            }
                        }
                    });
                    GroupedSessionNotes = groupedNotes;

                    // The worker always assigns a code before this point. A thrown call never gets
                    // here, because it goes to the catch block instead.
                    if (dataFetchResultCode != null && dataFetchResultCode != ResultCodes.Success)
                    {
                        GeneralErrorApiResultHandle(dataFetchResultCode, "");
                    }

                    if (hasRegisteredThisEvent == false)
                    {
                        // If the fetch failed, the user sees NoNotesFound. If it succeeded but
                        // Data was null, the flag stays false and the code is Success, so the
                        // registration message is shown.
                        DisplayMessage = dataFetchResultCode != ResultCodes.Success ? 
                            LocalizedResources.strings.NoNotesFound : 
                            LocalizedResources.strings.RegistrationRequiredToAccessNotesMessage;
                    }
                    else
                    {
                        // The groups are already published, so zero groups means the API returned
                        // an empty list or grouping failed.
                        DisplayMessage = GroupedSessionNotes.Count == 0 ? LocalizedResources.strings.NoNotesFound : string.Empty;
                    }
                }
                catch (Exception ex)
                {
                    // Any exception from the fetch, the conversion or the property updates is
                    // reported here as a general error.
                    ex.LogException();
                    SessionNotesList = new ObservableCollection<SessionNote>();
                    GeneralErrorApiResultHandle(ResultCodes.GeneralError, "");
                }
                finally
                { IsBusy = false; }
            });
        }

        public void DeleteSessionNote(int sessionNoteId)
        {
            try
            {
                // The delete and the reload run in order on one worker, and GetData then moves its
                // own work back to the main thread.
                Task.Run(() =>
                {
                    GuideApiClient.DeleteSessionNote(sessionNoteId);
                    GetData();
                });
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// OrderBy is stable and GroupBy keeps the order in which keys first appear, so the groups
        /// come out sorted by SessionName. For example, notes named B, A, B give group A with one
        /// note, then group B with two.
        /// </summary>
        private static ObservableCollection<ListViewGroupingClass<string, SessionNotesSummaryViewModel>> GroupSessionNotes(
            IEnumerable<SessionNotesSummaryViewModel> sessionNotes)
        {
            try
            {
                return new ObservableCollection<ListViewGroupingClass<string, SessionNotesSummaryViewModel>>(
                    sessionNotes.OrderBy(sessioNote => sessioNote.SessionName)
                    .GroupBy(sessioNote => sessioNote.SessionName)
                    .Select(sessionNoteGroup => new ListViewGroupingClass<string, SessionNotesSummaryViewModel>(sessionNoteGroup.Key, sessionNoteGroup)));
            }
            catch (Exception ex)
            {
                ex.LogException();
                // An empty result here makes GetData show NoNotesFound.
                return new ObservableCollection<ListViewGroupingClass<string, SessionNotesSummaryViewModel>>();
            }
        }

        #endregion
    }
}
