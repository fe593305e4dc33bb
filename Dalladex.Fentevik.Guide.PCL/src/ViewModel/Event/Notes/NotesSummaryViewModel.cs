/*
 * Builds the notes summary menu: one row per content type the selected event has (exhibitors,
 * sessions, speakers), each showing how many notes the user has for it. The constructor needs a
 * loaded event and otherwise goes to the root page. GetData, run through RefreshCommand, checks
 * sign-in and event registration and sets a message when either fails. It then fetches the counts
 * on a background task through UpdateSessionList and builds the rows sorted by title. The three
 * private counts are written by UpdateSessionList and read both by the rows and by ExportCommand.
 */
using Dalladex.Fentevik.Api.Models;
using Dalladex.Fentevik.Api.Models.Guide;
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.LocalizedResources;
using Dalladex.Fentevik.Guide.PCL.Models;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Shared;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using MenuItem = Dalladex.Fentevik.Guide.PCL.Models.MenuItem;

namespace Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Notes
{
    public class NotesSummaryViewModel : BaseViewModel
    {
        #region Properties
        private bool _anyNotesPresent;
        private Command _exportCommand;
        private string _mustBeRegisteredUserMessage;

        private Command _refreshCommand;
        private ObservableCollection<MenuItem> _notesSummaryRows = new ObservableCollection<MenuItem>();

        /// <summary>
        /// An exception here is logged, and any command not yet created stays null.
        /// </summary>
        public NotesSummaryViewModel()
        {
            try
            {
                if (!SelectedEventHelper.Instance.IsLoaded())
                {
                    NavigationService.GoToRootPage();
                    return;
                }
                ExportCommand = new Command(() =>
                {
                    try
                    {
                        // Uses the counts from the last successful refresh. Before any refresh
                        // they are all 0, so export shows the no-notes message.
                        if (SessionNotesCount + SpeakerNotesCount + ExhibitorNotesCount == 0)
                        {
                            ShowErrorMessage(strings.NoNotesToExportTitle, strings.NoNotesToExportMessage);
                            return;
                        }

                        NavigationService.GoToExportNotesPage();
                    }
                    catch (Exception ex)
                    {
                        ex.LogException();
                    }
                });

                RefreshCommand = new Command(GetData);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// These three names are read from the selected event on every access and are null when
        /// EventInfo is null.
        /// </summary>
        private static string SpeakersDisplayName => SelectedEventHelper.Instance.EventInfo?.GetSpeakersDisplayNameOrDefault();
        private static string ExhibitorsDisplayName => SelectedEventHelper.Instance.EventInfo?.GetExhibitorsDisplayNameOrDefault();
        private static string AgendaDisplayName => SelectedEventHelper.Instance.EventInfo?.GetAgendaDisplayNameOrDefault();

        public Command ExportCommand { get => _exportCommand; set => SetProperty(ref _exportCommand, value); }

        #region Notes Count
        private int SessionNotesCount { get; set; }
        private int SpeakerNotesCount { get; set; }
        private int ExhibitorNotesCount { get; set; }

        /// <summary>
        /// Set only by UpdateSessionList after a successful fetch that returned data.
        /// </summary>
        public bool AnyNotesPresent { get => _anyNotesPresent; set => SetProperty(ref _anyNotesPresent, value); }
        #endregion

        public string MustBeRegisteredUserMessage { get => _mustBeRegisteredUserMessage; set => SetProperty(ref _mustBeRegisteredUserMessage, value); }
        public ObservableCollection<MenuItem> NotesSummaryRows { get => _notesSummaryRows; set => SetProperty(ref _notesSummaryRows, value); }
        public Command RefreshCommand { get => _refreshCommand; set => SetProperty(ref _refreshCommand, value); }
        #endregion

        #region Data Retrieval
        public void GetData()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    IsBusy = true;
                    // Cleared at the start of each refresh, so a message from an earlier refresh
                    // does not stay on screen.
                    MustBeRegisteredUserMessage = null;

                    if (!SettingsHelper.Instance.IsUserSignedIn())
                    {
                        MustBeRegisteredUserMessage = strings.LogInRequiredToAccessNotesMessage;
                        return;
                    }

                    if (!SelectedEventHelper.Instance.IsUserRegisteredForEvent())
                    {
                        // Two line breaks separate the registration message from the
                        // log-in-as-different-user message.
                        MustBeRegisteredUserMessage = strings.RegistrationRequiredToAccessNotesMessage + System.Environment.NewLine + System.Environment.NewLine + strings.LogInAsDifferentUserMessage;
                        return;
                    }

                    EventInfoModel eventInfo = SelectedEventHelper.Instance.EventInfo;
                    bool hasExhibitors = eventInfo.HasExhibitors;
                    bool hasSessions = eventInfo.HasSessions;
                    bool hasSpeakers = eventInfo.HasSpeakers;

                    // A failing fetch is reported, but the rows are still built using the counts
                    // from the last successful fetch, or 0.
                    ResultCodes noteRetrievalResult = await Task.Run(() => UpdateSessionList());
                    if (noteRetrievalResult != ResultCodes.Success)
                    {
                        GeneralErrorApiResultHandle(noteRetrievalResult);
                    }

                    List<MenuItem> notesSummaryList = new List<MenuItem>();

                    // A row is added only for content the event has, so a list can hold zero to
                    // three rows.
                    if (hasExhibitors)
                    {
                        notesSummaryList.Add(new MenuItem
                        {
                            Destination = MenuItem.Destinations.ExhibitorNotes,
                            Title = ExhibitorsDisplayName,
                            AlertCount = ExhibitorNotesCount
                        });
                    }
                    if (hasSessions)
                    {
                        notesSummaryList.Add(new MenuItem
                        {
                            Destination = MenuItem.Destinations.SessionNotes,
                            Title = AgendaDisplayName,
                            AlertCount = SessionNotesCount
                        });
                    }
                    if (hasSpeakers)
                    {
                        notesSummaryList.Add(new MenuItem
                        {
                            Destination = MenuItem.Destinations.SpeakerNotes,
                            Title = SpeakersDisplayName,
                            AlertCount = SpeakerNotesCount
                        });
                    }

                    // Rows are ordered by display title, not by the add order above. Example:
                    // titles Talks, Booths, People become Booths, People, Talks.
                    NotesSummaryRows = new ObservableCollection<MenuItem>(notesSummaryList.OrderBy(nsr => nsr.Title).ToList());
                }
                catch (Exception ex)
                {
                    ex.LogException();
                    GeneralErrorApiResultHandle(ResultCodes.GeneralError);
                }
                finally
                {
                    IsBusy = false;
                }
            });
        }

        /// <summary>
        /// Called on a background task by GetData. Its results reach the caller through the three
        /// count properties and AnyNotesPresent.
        /// </summary>
        private ResultCodes UpdateSessionList()
        {
            try
            {
                ApiCommandResult<NotesSummaryModel> noteCountResult = GuideApiClient.GetNotesSummary();
                // A null result gives ActionNotSupported. A failing code, or Success with null
                // Data, returns that code and leaves the counts untouched.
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
                // True when any count is positive. Example: counts 0, 0 and 1 give true.
                AnyNotesPresent = (SessionNotesCount > 0 || SpeakerNotesCount > 0 || ExhibitorNotesCount > 0);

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
