/*
 * Loads the signed-in user's notes for one exhibitor from the guide API and exposes them grouped
 * by exhibitor name for a list view. The int constructor needs a loaded event; without one it
 * navigates to the root page and leaves RefreshCommand unset. GetData, run through RefreshCommand,
 * clears the groups, checks sign-in, fetches and converts the notes off the main thread, groups
 * them, and then chooses the message shown with the list. DeleteExhibitorNote deletes a note on a
 * background task and then calls GetData to reload. ExhibitorNotesList is only ever assigned empty
 * collections here, and the notes themselves reach the view through GroupedExhibitorNotes.
 */
using Dalladex.Fentevik.Api.Models;
using Dalladex.Fentevik.Api.Models.Guide;
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.LocalizedResources;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Shared;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Notes
{
    public class ExhibitorNoteListViewModel : BaseViewModel
    {
        /// <summary>
        /// Starts as an empty collection, so a binding never reads null from ExhibitorNotesList.
        /// </summary>
        private ObservableCollection<ExhibitorNote> _exhibitorNotesList = new ObservableCollection<ExhibitorNote>();
        /// <summary>
        /// Stays null until GetData first runs, because neither constructor sets it.
        /// </summary>
        private ObservableCollection<ListViewGroupingClass<string, ExhibitorNotesSummaryViewModel>> _groupedExhibitorNotes;
        private string _displayMessage;

        /// <summary>
        /// Get-only and set only by the int constructor, so it stays 0 when that constructor
        /// returns early or the parameterless one is used.
        /// </summary>
        public int SelectedExhibitorId { get; }

        public ObservableCollection<ListViewGroupingClass<string, ExhibitorNotesSummaryViewModel>>
            GroupedExhibitorNotes
        {
            get => _groupedExhibitorNotes;
            set
            {
                _groupedExhibitorNotes = value;
                RaisePropertyChange(nameof(GroupedExhibitorNotes));
            }
        }

        /// <summary>
        /// Recomputed from the selected event on every read, so the add icon is hidden once the
        /// event ended long ago.
        /// </summary>
        public bool ShowAddIcon => !SelectedEventHelper.Instance.EventEndedLongAgo();

        public ObservableCollection<ExhibitorNote> ExhibitorNotesList
        {
            get => _exhibitorNotesList;
            set
            {
                _exhibitorNotesList = value;
                RaisePropertyChange(nameof(ExhibitorNotesList));
            }
        }

        public string DisplayMessage
        {
            get => _displayMessage;
            set
            {
                _displayMessage = value;
                RaisePropertyChange(nameof(DisplayMessage));
            }
        }
        public Command RefreshCommand { get; set; }

        /// <summary>
        /// Leaves RefreshCommand null and SelectedExhibitorId at 0.
        /// </summary>
        public ExhibitorNoteListViewModel()
        {

        }
        /// <summary>
        /// The loaded-event check comes first, so on failure neither the id nor RefreshCommand is
        /// set.
        /// </summary>
        public ExhibitorNoteListViewModel(int exhibitorId)
        {
            if (!SelectedEventHelper.Instance.IsLoaded())
            {
                NavigationService.GoToRootPage();
                return;
            }
            SelectedExhibitorId = exhibitorId;

            RefreshCommand = new Command(GetData);
        }

        /// <summary>
        /// Returns at once; the posted lambda fills GroupedExhibitorNotes and DisplayMessage later.
        /// </summary>
        public void GetData()
        {
            // The whole load is posted to the main thread; only the API call inside Task.Run
            // leaves it, and the groups it builds are set after that task.
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    IsBusy = true;
                    DisplayMessage = string.Empty;
                    ResultCodes? dataFetchResultCode = null;
                    bool hasRegisteredThisEvent = false;

                    // The groups are reset before the sign-in check, so a signed-out user sees an
                    // empty list and not groups left from an earlier load.
                    GroupedExhibitorNotes = new ObservableCollection<ListViewGroupingClass<string, ExhibitorNotesSummaryViewModel>>();

                    if (!SettingsHelper.Instance.IsUserSignedIn())
                    {
                        DisplayMessage = strings.LogInRequiredToAccessNotesMessage;
                        // Returning here still runs the finally block, which clears IsBusy.
                        return;
                    }

                    // The lambda captures this local. On every early return inside the task it
                    // still holds the empty collection from above, so the assignment after the
                    // await sets an empty list.
                    var groupedNotes = GroupedExhibitorNotes;
                    await Task.Run(() =>
                    {
                        ApiCommandResult<List<ExhibitorNote>> exhibitorNoteResult =
                            GuideApiClient.GetNotesForExhibitor(SelectedExhibitorId);
                        // A null result and an ActionNotSupported code are treated alike, so the
                        // caller sees one failure code for both.
                        if (exhibitorNoteResult == null || exhibitorNoteResult.ResultCode == ResultCodes.ActionNotSupported)
                        {
                            dataFetchResultCode = ResultCodes.ActionNotSupported;
                            ExhibitorNotesList = new ObservableCollection<ExhibitorNote>();
                            return;
                        }
                        dataFetchResultCode = exhibitorNoteResult.ResultCode;

                        if (dataFetchResultCode != ResultCodes.Success)
                        {
                            ExhibitorNotesList = new ObservableCollection<ExhibitorNote>();
                            return;
                        }

                        List<ExhibitorNote> notes = exhibitorNoteResult.Data;
                        if (notes == null)
                        {
                            ExhibitorNotesList = new ObservableCollection<ExhibitorNote>();
                            return;
                        }
                        // Set only when the call succeeded and returned a non-null list.
                        hasRegisteredThisEvent = true;

                        ObservableCollection<ExhibitorNotesSummaryViewModel> notesItems =
                            ConvertModelHelper.ConvertApiExhibitorNoteListToViewModels(notes);
                        // The grouping is built off the main thread and is only assigned to the
                        // bound property after the await.
                        groupedNotes = GroupExhibitorNotes(notesItems);
                    });
                    GroupedExhibitorNotes = groupedNotes;

                    if (dataFetchResultCode.HasValue && dataFetchResultCode != ResultCodes.Success)
                    {
                        GeneralErrorApiResultHandle(dataFetchResultCode);
                    }

                    // Example: Success with null Data leaves the flag false, so the
                    // registration-required message shows. Any failing code gives NoNotesFound.
                    // Success with an empty list sets the flag but makes zero groups, so
                    // NoNotesFound shows. One or more notes give an empty message.
                    DisplayMessage = !hasRegisteredThisEvent 
                        ? (dataFetchResultCode != ResultCodes.Success ? strings.NoNotesFound : strings.RegistrationRequiredToAccessNotesMessage) 
                        : (GroupedExhibitorNotes.Count == 0 ? strings.NoNotesFound : string.Empty);
                }
                catch (Exception ex)
                {
                    // Exceptions thrown inside Task.Run reach this block through the await. The
                    // groups keep whatever value was last assigned to them.
                    ex.LogException();
                    ExhibitorNotesList = new ObservableCollection<ExhibitorNote>();
                    GeneralErrorApiResultHandle(ResultCodes.GeneralError);
                }
                finally
                {
                    IsBusy = false;
                }
            });
        }

        /// <summary>
        /// Returns before the delete runs. The background task deletes the note and then calls
        /// GetData, which posts the reload back to the main thread.
        /// </summary>
        public void DeleteExhibitorNote(int exhibitorNoteId)
        {
            try
            {
                Task.Run(() =>
                {
                    GuideApiClient.DeleteExhibitorNote(exhibitorNoteId);
                    GetData();
                });
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// The notes are sorted by ExhibitorName before grouping. GroupBy keeps the order in which
        /// keys first appear, so the groups come out alphabetical. Example: names B, A, B give
        /// group A with one note and then group B with two. The query is enumerated inside the
        /// ObservableCollection constructor, so a failure during enumeration is caught here and
        /// produces an empty collection.
        /// </summary>
        private static ObservableCollection<ListViewGroupingClass<string, ExhibitorNotesSummaryViewModel>> GroupExhibitorNotes(IEnumerable<ExhibitorNotesSummaryViewModel> exhibitorNotes)
        {
            try
            {
                return
                    new ObservableCollection<ListViewGroupingClass<string, ExhibitorNotesSummaryViewModel>>(
                        exhibitorNotes.OrderBy(exhibitorNote => exhibitorNote.ExhibitorName)
                            .GroupBy(exhibitorNote => exhibitorNote.ExhibitorName)
                            .Select(exhibitorNoteGroup =>
                                new ListViewGroupingClass<string, ExhibitorNotesSummaryViewModel>(
                                    exhibitorNoteGroup.Key,
                                    exhibitorNoteGroup)));
            }
            catch (Exception ex)
            {
                ex.LogException();
                return new ObservableCollection<ListViewGroupingClass<string, ExhibitorNotesSummaryViewModel>>();
            }
        }
    }
}
