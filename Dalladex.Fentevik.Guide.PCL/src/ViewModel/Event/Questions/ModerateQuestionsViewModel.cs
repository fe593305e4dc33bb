/*
 * Runs the moderation screen for one session's Q&A. It loads the questions and the Q&A open flag,
 * filters the list by the chosen status, toggles whether the session accepts questions, and
 * changes a question's status. GetData fills AllQuestionsList, and ApplyFilterToQuestionsList
 * derives FilteredQuestionsList from it whenever the data or SelectedQuestionStatus changes. Each
 * API call follows one pattern: work is queued on the UI thread, the blocking GuideApiClient call
 * runs inside Task.Run, a ResultCodes value is collected in a local, and failures go to
 * GeneralErrorApiResultHandle. A successful status change calls GetData again to reload the list.
 */
using System;
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Shared;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Dalladex.Fentevik.Api.Models;
using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Questions
{
    public class ModerateQuestionsViewModel : BaseViewModel
    {
        #region PRIVATE_CONSTRUCTOR
        /// <summary>
        /// Sets nothing: SessionId stays 0 and neither command is created.
        /// </summary>
        public ModerateQuestionsViewModel()
        {
        }

        private ObservableCollection<QuestionListItemViewModel> _filteredQuestionsList;
        private bool _isQAndAOpen;
        private string _selectedQuestionStatus;
        private bool _isRefreshing;
        private bool _isSpeaker;

        /// <summary>
        /// Custom Constructor, used when creating this view model
        /// </summary>
        /// <param name="sessionId"></param>
        /// <param name="isSpeaker"></param>
        public ModerateQuestionsViewModel(int sessionId, bool isSpeaker)
        {
            // When the user is signed out or no event is selected, the navigation service is
            // called and the constructor returns before SessionId, the filter and the commands are
            // set.
            try
            {
                // if the user is not signed in, log out
                if (!SettingsHelper.Instance.IsUserSignedIn())
                {
                    NavigationService.LogOutAndGoToLogInEmailPage();
                    return;
                }
                // if no selected event is saved, go to main page so event can be selected
                if (!SelectedEventHelper.Instance.IsLoaded())
                {
                    NavigationService.GoToRootPage();
                    return;
                }

                // set session id
                SessionId = sessionId;
                IsSpeaker = isSpeaker;

                // set default filter question status
                SelectedQuestionStatus = isSpeaker
                    ? PCL.LocalizedResources.strings.QuestionStatusAccepted
                    : PCL.LocalizedResources.strings.QuestionStatusPending;
                
                // event handlers
                RefreshQuestionListCommand = new Command(GetData);
                ToggleIsQAndAOpenCommand = new Command(ExecuteToggleIsQAndAOpen);
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        #endregion

        #region PRIVATE_PROPERTIES

        private int SessionId { get; }

        #endregion

        #region PUBLIC_PROPERTIES

        public ICommand ToggleIsQAndAOpenCommand { get; }

        /// <summary>
        /// A new list is built on each read, in picker order. These strings must equal the ones
        /// compared in GetSelectedQuestionStatusFilter, because filtering matches on the text.
        /// </summary>
        public List<string> QuestionStatuses => new List<string>(){
            PCL.LocalizedResources.strings.QuestionStatusAll, 
            PCL.LocalizedResources.strings.QuestionStatusPending, 
            PCL.LocalizedResources.strings.QuestionStatusRejected, 
            PCL.LocalizedResources.strings.QuestionStatusAccepted, 
            PCL.LocalizedResources.strings.QuestionStatusAnswered
        };

        /// <summary>
        /// Changed only by GetData and the toggle. The setter also raises
        /// ToggleAllowQuestionsLinkText, because that property is computed from this one and has no
        /// setter to raise its own change.
        /// </summary>
        private bool IsQAndAOpen
        {
            get => _isQAndAOpen;
            set
            {
                SetProperty(ref _isQAndAOpen, value);
                RaisePropertyChange("ToggleAllowQuestionsLinkText");
            }
        }

        public string SelectedQuestionStatus
        {
            get => _selectedQuestionStatus;
            set
            {
                // apply question status filter
                if (SetProperty(ref _selectedQuestionStatus, value))
                {
                    ApplyFilterToQuestionsList();
                }
            }
        } 

        /// <summary>
        /// Holds every question from the last fetch, ordered by QuestionId. It is null until
        /// GetData first runs and is reset to empty at the start of each fetch.
        /// </summary>
        private ObservableCollection<QuestionListItemViewModel> AllQuestionsList { get; set; }
        public ObservableCollection<QuestionListItemViewModel> FilteredQuestionsList
        {
            get => _filteredQuestionsList;
            set => SetProperty(ref _filteredQuestionsList, value);
        }
        public ICommand RefreshQuestionListCommand { get; set; }
        /// <summary>
        /// Example: IsQAndAOpen true gives the On string, false gives Off.
        /// </summary>
        public string ToggleAllowQuestionsLinkText => IsQAndAOpen ? PCL.LocalizedResources.strings.On : PCL.LocalizedResources.strings.Off;

        public bool IsRefreshing
        {
            get => _isRefreshing;
            set => SetProperty(ref _isRefreshing, value);
        }

        public bool IsSpeaker
        {
            get => _isSpeaker;
            set => SetProperty(ref _isSpeaker, value);
        }

        #endregion
        
        /// <summary>
        /// Reloads the questions and the Q&amp;A flag for SessionId. IsRefreshing drives the
        /// refresh indicator and is cleared in finally. The filter is also reapplied there, so the
        /// visible list matches AllQuestionsList even after an error or a logged exception.
        /// </summary>
        public void GetData()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    IsRefreshing = true;
                    ResultCodes? dataFetchResultCode = null;
                    // Both lists are emptied before the fetch, so any failure below leaves an
                    // empty list on screen instead of the previous questions.
                    AllQuestionsList = new ObservableCollection<QuestionListItemViewModel>();
                    FilteredQuestionsList = new ObservableCollection<QuestionListItemViewModel>();

                    // Read on the UI thread before the worker starts. If the fetch fails or
                    // returns no data, this prior value is written back unchanged after the await.
                    var isQAndAOpen = IsQAndAOpen;
                    await Task.Run(() =>
                    {
                        var guideResult = GuideApiClient.GetQuestionList(SessionId);
                        if (guideResult == null || guideResult.ResultCode == ResultCodes.GeneralError)
                        {
                            dataFetchResultCode = ResultCodes.GeneralError;
                            return;
                        }

                        dataFetchResultCode = guideResult.ResultCode;
                        // A non-success code is kept for the error display below, and the question
                        // list stays empty.
                        if (dataFetchResultCode != ResultCodes.Success)
                        {
                            return;
                        }
                        // Success with no Data is not treated as an error: no message is shown and
                        // the list stays empty.
                        if (guideResult.Data == null)
                        {
                            return;
                        }

                        // Kept until the worker is done, so the link text changes on the main thread.
                        isQAndAOpen = guideResult.Data.IsQAndAEnabled;

                        // An empty question list skips conversion and leaves AllQuestionsList
                        // empty.
                        if (guideResult.Data.QuestionsForSession.Any())
                        {
                            var questionList =
                                ConvertModelHelper.ConvertApiQuestionsListToViewModels(guideResult.Data
                                    .QuestionsForSession.ToList());
                            // A null from the converter is reported as GeneralError even though
                            // the API call itself succeeded.
                            if (questionList == null)
                            {
                                dataFetchResultCode = ResultCodes.GeneralError;
                            }
                            else
                            {
                                // Example: questions with ids 7, 3 and 5 are stored as 3, 5, 7,
                                // and the filter keeps that order.
                                AllQuestionsList =
                                    new ObservableCollection<QuestionListItemViewModel>(
                                        questionList.OrderBy(x => x.QuestionId));
                            }
                        }
                    });
                    IsQAndAOpen = isQAndAOpen;

                    // display getting data error if one occurred  
                    if (dataFetchResultCode.HasValue && dataFetchResultCode != ResultCodes.Success)
                    {
                        GeneralErrorApiResultHandle(dataFetchResultCode);
                    }
                }
                catch (Exception e)
                {
                    e.LogException();
                }
                finally
                {
                    // apply question status filter
                    ApplyFilterToQuestionsList();

                    // turn off refreshing icon
                    IsRefreshing = false;
                }
            });
        }

        /// <summary>
        /// Replaces FilteredQuestionsList with a new collection through SetProperty instead of
        /// editing the old one. A null filter copies every question; otherwise only questions whose
        /// Status equals the filter are kept.
        /// </summary>
        private void ApplyFilterToQuestionsList()
        {
            try
            {
                if (AllQuestionsList == null)
                {
                    FilteredQuestionsList = new ObservableCollection<QuestionListItemViewModel>();
                    return;
                }

                var filter = GetSelectedQuestionStatusFilter();
                FilteredQuestionsList = filter == null 
                    ? new ObservableCollection<QuestionListItemViewModel>(AllQuestionsList) 
                    : new ObservableCollection<QuestionListItemViewModel>(AllQuestionsList.Where(q => q.Status == filter));
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        /// <summary>
        /// Maps the chosen display string back to a status by comparing it with each localized
        /// status string in turn. A string that matches none of them, including the All entry,
        /// gives null, which means no filter. A null SelectedQuestionStatus throws on Equals; the
        /// exception is logged and null is also returned.
        /// </summary>
        private Api.Models.Guide.QuestionsForSessionsHelper.QuestionStatus? GetSelectedQuestionStatusFilter()
        {
            try
            {
                if (SelectedQuestionStatus.Equals(PCL.LocalizedResources.strings.QuestionStatusPending))
                {
                    return Api.Models.Guide.QuestionsForSessionsHelper.QuestionStatus.Pending;
                }

                if (SelectedQuestionStatus.Equals(PCL.LocalizedResources.strings.QuestionStatusRejected))
                {
                    return Api.Models.Guide.QuestionsForSessionsHelper.QuestionStatus.Rejected;
                }

                if (SelectedQuestionStatus.Equals(PCL.LocalizedResources.strings.QuestionStatusAccepted))
                {
                    return Api.Models.Guide.QuestionsForSessionsHelper.QuestionStatus.Accepted;
                }

                if (SelectedQuestionStatus.Equals(PCL.LocalizedResources.strings.QuestionStatusSkipped))
                {
                    return Api.Models.Guide.QuestionsForSessionsHelper.QuestionStatus.Skipped;
                }

                if (SelectedQuestionStatus.Equals(PCL.LocalizedResources.strings.QuestionStatusAnswered))
                {
                    return Api.Models.Guide.QuestionsForSessionsHelper.QuestionStatus.Answered;
                }

                // if PCL.LocalizedResources.strings.QuestionStatusAll is selected, there should be no filter
                return null;
            }
            catch (Exception e)
            {
                e.LogException();
                return null;
            }
        }

        /// <summary>
        /// Sends the opposite of the current flag. Example: with IsQAndAOpen true, the API is asked
        /// to set false, and only on Success does the local flag become false, changing the link
        /// text from On to Off. On failure the flag and the link stay as they were.
        /// </summary>
        private void ExecuteToggleIsQAndAOpen()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    IsBusy = true;
                    ResultCodes? dataFetchResultCode = null;
                    
                    await Task.Run(() =>
                    {
                        // IsQAndAOpen is read on the worker thread here. The flip happens only
                        // after the await, so the value sent is always the negation of the
                        // pre-toggle state.
                        var guideResult =
                            GuideApiClient.SetQAndAStatusForSession(SessionId, !IsQAndAOpen);
                        if (guideResult == null || guideResult.ResultCode == ResultCodes.GeneralError)
                        {
                            dataFetchResultCode = ResultCodes.GeneralError;
                            return;
                        }
                        dataFetchResultCode = guideResult.ResultCode;
                    });

                    if (dataFetchResultCode.HasValue && dataFetchResultCode != ResultCodes.Success)
                    {
                        GeneralErrorApiResultHandle(dataFetchResultCode);
                        return;
                    }

                    // Set after call success so the link updates
                    IsQAndAOpen = !IsQAndAOpen;
                }
                catch (Exception e)
                {
                    e.LogException();
                }
                finally
                {
                    IsBusy = false;
                }
            });
        }

        /// <summary>
        /// Only navigates. The status change happens on the answer page through its own API call,
        /// and this list is not refreshed here.
        /// </summary>
        public void AnswerQuestion(QuestionListItemViewModel questionListItemViewModel)
        {
            try
            {
                NavigationService.GoToAnswerQuestionPage(questionListItemViewModel.SessionId, questionListItemViewModel.QuestionId, questionListItemViewModel.Question, questionListItemViewModel.AttendeeName);
            }
            catch (Exception e)
            {
                e.LogException();
            }

        }

        /// <summary>
        /// Shared by MarkQuestionAsAccepted and MarkQuestionAsRejected. IsBusy covers only the
        /// update call: GetData queues its own UI-thread work, so the reload runs after this
        /// finally clears IsBusy and shows IsRefreshing instead.
        /// </summary>
        private void UpdateQuestionStatus(int questionId,
            Api.Models.Guide.QuestionsForSessionsHelper.QuestionStatus newStatus)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    IsBusy = true;
                    ResultCodes? dataFetchResultCode = null;

                    await Task.Run(() =>
                    {
                        var guideResult = GuideApiClient.UpdateQuestionStatus(SessionId, questionId, newStatus);
                        if (guideResult == null || guideResult.ResultCode == ResultCodes.GeneralError)
                        {
                            dataFetchResultCode = ResultCodes.GeneralError;
                            return;
                        }
                        dataFetchResultCode = guideResult.ResultCode;
                    });

                    // On failure the list is not reloaded, so it keeps showing the old status.
                    if (dataFetchResultCode.HasValue && dataFetchResultCode != ResultCodes.Success)
                    {
                        GeneralErrorApiResultHandle(dataFetchResultCode);
                        return;
                    }

                    // refresh question list to display updated question
                    GetData();
                }
                catch (Exception e)
                {
                    e.LogException();
                }
                finally
                {
                    IsBusy = false;
                }
            });
        }

        /// <summary>
        /// The try only catches errors raised while queuing; failures inside the queued work are
        /// logged by UpdateQuestionStatus itself.
        /// </summary>
        public void MarkQuestionAsAccepted(int questionId)
        {
            try
            {
                UpdateQuestionStatus(questionId, Api.Models.Guide.QuestionsForSessionsHelper.QuestionStatus.Accepted);
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        public void MarkQuestionAsRejected(int questionId)
        {
            try
            {
                UpdateQuestionStatus(questionId, Api.Models.Guide.QuestionsForSessionsHelper.QuestionStatus.Rejected);
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

    }
}
