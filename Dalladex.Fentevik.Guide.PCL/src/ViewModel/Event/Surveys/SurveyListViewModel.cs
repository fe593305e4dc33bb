/*
 * Backs a survey list screen for the selected event. It reads that event's cached survey
 * summaries, sorts them by close date with the newest first, and splits them into open surveys (no
 * response yet) and submitted surveys (already answered). SelectedSurveyList points at whichever
 * of the two lists the Open/Submitted toggle selects, and its setter recomputes the empty-list
 * message. GetData must be called to fill the lists; after its checks, its finally block re-points
 * the selection. Tapping an item opens the detail page only for surveys not yet answered.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Dalladex.Fentevik.Api.Models;
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.LocalizedResources;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Shared;
using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Surveys
{
    public class SurveyListViewModel : BaseViewModel
    {
        private SurveyStatus _selectedSurveyStatus;
        private string _noSurveysAvailableMessage;
        private string _mustBeRegisteredUserMessage;
        private bool _showMustBeRegisteredUserMessage;
        /// <summary>
        /// Starting with empty collections means UpdateNoSurveysAvailableMessage can read Count
        /// before GetData has ever run.
        /// </summary>
        private ObservableCollection<SurveySummaryViewModel> _openSurveys = new ObservableCollection<SurveySummaryViewModel>();
        private ObservableCollection<SurveySummaryViewModel> _submittedSurveys = new ObservableCollection<SurveySummaryViewModel>();
        private ObservableCollection<SurveySummaryViewModel> _selectedSurveyList = new ObservableCollection<SurveySummaryViewModel>();
        private Command _refreshCommand;
        private Command _showOpenSurveysCommand;
        private Command _showSubmittedSurveysCommand;

        public enum SurveyStatus
        {
            Open,
            Submitted
        }

        public ObservableCollection<SurveySummaryViewModel> OpenSurveys
        {
            get => _openSurveys;
            set => SetProperty(ref _openSurveys, value);
        }

        public ObservableCollection<SurveySummaryViewModel> SubmittedSurveys
        {
            get => _submittedSurveys;
            set => SetProperty(ref _submittedSurveys, value);
        }

        public ObservableCollection<SurveySummaryViewModel> SelectedSurveyList
        {
            get => _selectedSurveyList;
            set
            {
                // The message update below runs on every assignment, even when SetProperty sees
                // the same reference.
                SetProperty(ref _selectedSurveyList, value);
                UpdateNoSurveysAvailableMessage();
            }
        }

        public SurveyStatus SelectedSurveyStatus
        {
            get => _selectedSurveyStatus;
            set => SetProperty(ref _selectedSurveyStatus, value);
        }

        public string NoSurveysAvailableMessage
        {
            get => _noSurveysAvailableMessage;
            set => SetProperty(ref _noSurveysAvailableMessage, value);
        }

        public string MustBeRegisteredUserMessage
        {
            get => _mustBeRegisteredUserMessage;
            set => SetProperty(ref _mustBeRegisteredUserMessage, value);
        }

        public bool ShowMustBeRegisteredUserMessage
        {
            get => _showMustBeRegisteredUserMessage;
            set => SetProperty(ref _showMustBeRegisteredUserMessage, value);
        }

        public Command RefreshCommand
        {
            get => _refreshCommand;
            set => SetProperty(ref _refreshCommand, value);
        }

        public Command ShowOpenSurveysCommand
        {
            get => _showOpenSurveysCommand;
            set => SetProperty(ref _showOpenSurveysCommand, value);
        }

        public Command ShowSubmittedSurveysCommand
        {
            get => _showSubmittedSurveysCommand;
            set => SetProperty(ref _showSubmittedSurveysCommand, value);
        }

        /// <summary>
        /// This is read from SelectedEventHelper on each access, and nothing in this class raises a
        /// change notification for it.
        /// </summary>
        public bool EnableUi => SelectedEventHelper.Instance.IsUserRegisteredForEvent();

        public SurveyListViewModel()
        {
            // With no event loaded, the constructor returns before any command is created, so all
            // three command properties stay null.
            if (!SelectedEventHelper.Instance.IsLoaded())
            {
                NavigationService.GoToRootPage();
                return;
            }

            SelectedSurveyStatus = SurveyStatus.Open;

            RefreshCommand = new Command(() =>
            {
                // GetData runs right after the cache is cleared, so unless SelectedEventHelper
                // fills SurveyList again, GetData takes its null branch and reports
                // LastFetchResultCode.
                SelectedEventHelper.Instance.SurveyList = null;
                GetData();
            });

            ShowOpenSurveysCommand = new Command(() =>
            {
                // If Open is already selected, nothing is reassigned and the message is not
                // recomputed.
                if (SelectedSurveyStatus != SurveyStatus.Open)
                {
                    SelectedSurveyStatus = SurveyStatus.Open;
                    SelectedSurveyList = OpenSurveys;
                }
            });

            ShowSubmittedSurveysCommand = new Command(() =>
            {
                if (SelectedSurveyStatus != SurveyStatus.Submitted)
                {
                    SelectedSurveyStatus = SurveyStatus.Submitted;
                    SelectedSurveyList = SubmittedSurveys;
                }
            });
        }

        public void GetData()
        {
            // The work is queued on the UI thread, so GetData returns before the bound collections
            // are rebuilt.
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    IsBusy = true;

                    // On these early returns the existing lists are kept, and the finally block
                    // still re-points the selection and clears IsBusy.
                    if (!SettingsHelper.Instance.IsUserSignedIn())
                    {
                        ShowMustBeRegisteredUserMessage = true;
                        MustBeRegisteredUserMessage = strings.LogInRequiredToAccessSurveysMessage;
                        return;
                    }

                    if (!SelectedEventHelper.Instance.IsUserRegisteredForEvent())
                    {
                        ShowMustBeRegisteredUserMessage = true;
                        MustBeRegisteredUserMessage = strings.RegistrationRequiredToAccessSurveysMessage + Environment.NewLine + Environment.NewLine + strings.LogInAsDifferentUserMessage;
                        return;
                    }

                    ShowMustBeRegisteredUserMessage = false;

                    // Both lists are reset before the null check, so a failed fetch shows empty
                    // lists instead of earlier surveys.
                    OpenSurveys = new ObservableCollection<SurveySummaryViewModel>();
                    SubmittedSurveys = new ObservableCollection<SurveySummaryViewModel>();

                    // ToList takes a snapshot, so sorting and filtering don't enumerate the shared
                    // cache again.
                    var surveys = SelectedEventHelper.Instance.SurveyList?.ToList();

                    if (surveys == null)
                    {
                        var resultCode = SelectedEventHelper.Instance.LastFetchResultCode;
                        GeneralErrorApiResultHandle(resultCode, "");
                        return;
                    }

                    // A descending sort puts the latest close first; close days 5, 12 and 8 come
                    // out as 12, 8, 5.
                    var sortedList = new ObservableCollection<SurveySummaryViewModel>(surveys.OrderByDescending(x => x.CloseDate));

                    // Where keeps the sorted order, and HasResponded sends each survey to exactly
                    // one of the two lists.
                    OpenSurveys = new ObservableCollection<SurveySummaryViewModel>(sortedList.Where(x => !x.HasResponded));
                    SubmittedSurveys = new ObservableCollection<SurveySummaryViewModel>(sortedList.Where(x => x.HasResponded));

                    UpdateNoSurveysAvailableMessage();
                }
                catch (Exception ex)
                {
                    ex.LogException();
                }
                finally
                {
                    // This runs after every path through the try, including the early returns and
                    // caught exceptions, so the screen always shows the collection for the current
                    // status.
                    UpdateSelectedSurveyList();
                    IsBusy = false;
                }
            });
        }

        /// <summary>
        /// Being static, this can be called from an item-tap handler without an instance; a null
        /// item or an answered survey is ignored.
        /// </summary>
        public static void GoToSelectedItem(SurveySummaryViewModel surveySummaryViewModel)
        {
            try
            {
                if (surveySummaryViewModel == null || surveySummaryViewModel.HasResponded)
                {
                    return;
                }

                NavigationService.GoToSurveyDetailPage(surveySummaryViewModel.EventId, surveySummaryViewModel.SurveyId);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void UpdateSelectedSurveyList()
        {
            try
            {
                // Any status other than Submitted falls back to the open list.
                if (SelectedSurveyStatus == SurveyStatus.Submitted)
                {
                    SelectedSurveyList = SubmittedSurveys;
                }
                else
                {
                    SelectedSurveyList = OpenSurveys;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void UpdateNoSurveysAvailableMessage()
        {
            try
            {
                // The text is chosen by reference identity, so it depends on SelectedSurveyList
                // being the same instance as SubmittedSurveys. Three items give an empty string;
                // zero submitted give HasNotRespondedToSurveys; zero open give NoSurveysOpen.
                NoSurveysAvailableMessage = SelectedSurveyList.Count != 0 ? string.Empty :
                    SelectedSurveyList == SubmittedSurveys ? strings.HasNotRespondedToSurveys : strings.NoSurveysOpen;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
