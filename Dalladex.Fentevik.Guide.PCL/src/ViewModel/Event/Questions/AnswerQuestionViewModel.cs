/*
 * Lets a moderator mark one session question as answered. The constructor stores the session id,
 * the question id, the question text and a shortened attendee name, then creates
 * MarkAsAnsweredCommand. Running the command sends the Answered status through GuideApiClient on a
 * worker thread. Back on the main thread, it either shows the API error through
 * GeneralErrorApiResultHandle or pops this page off the navigation stack.
 */
using System;

using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Shared;
using System.Windows.Input;
using Xamarin.Forms;
using Dalladex.Fentevik.Api.Models;
using System.Threading.Tasks;

namespace Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Questions
{
    public class AnswerQuestionViewModel : BaseViewModel
    {
        #region PRIVATE_CONSTRUCTOR

        /// <summary>
        /// Leaves both ids at 0 and creates no command; only the four-argument constructor sets the
        /// view model up.
        /// </summary>
        public AnswerQuestionViewModel()
        {
            
        }

        private string _attendeeName;
        private string _question;

        /// <summary>
        /// Custom Constructor, used when creating this view model
        /// </summary>
        /// <param name="sessionId"></param>
        /// <param name="questionId"></param>
        /// <param name="question"></param>
        /// <param name="attendeeName"></param>
        public AnswerQuestionViewModel(int sessionId, int questionId, string question, string attendeeName)
        {
            // An exception in any step is logged, and the assignments after that step are skipped.
            try
            {
                SessionId = sessionId;
                QuestionId = questionId;
                Question = question;
                // The full name passed in is shortened by StringHelper before display;
                // ModerateQuestionsViewModel.AnswerQuestion passes the list item's name unchanged.
                AttendeeName = StringHelper.GetAbbreviatedNameFromFullNameString(attendeeName);

                // event handlers
                MarkAsAnsweredCommand = new Command(ExecuteMarkAsAnsweredCommand);
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        #endregion

        #region PRIVATE_PROPERTIES

        private int QuestionId { get; }
        private int SessionId { get; }

        #endregion

        #region PUBLIC_PROPERTIES

        public ICommand MarkAsAnsweredCommand { get; }

        public string Question
        {
            get => _question;
            set => SetProperty(ref _question, value);
        }

        public string AttendeeName
        {
            get => _attendeeName;
            set => SetProperty(ref _attendeeName, value);
        }

        #endregion
        
        private void ExecuteMarkAsAnsweredCommand()
        {
            // The body is queued on the UI thread and Task.Run moves the blocking API call to the
            // thread pool. The code after the await resumes on the UI thread, where it updates
            // properties and navigates.
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    IsBusy = true;
                    // Written by the worker lambda and read after the await; an exception in the
                    // API call is rethrown by the await into the catch below.
                    ResultCodes? dataFetchResultCode = null;
                    
                    await Task.Run(() =>
                    {
                        var guideResult = GuideApiClient.UpdateQuestionStatus(SessionId, QuestionId,
                            Api.Models.Guide.QuestionsForSessionsHelper.QuestionStatus.Answered);
                        // A null result counts as a client exception; any other failure code is
                        // kept, so the error is shown and the page stays open.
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

                    // return to previous page
                    NavigationService.PopNavigationStack();
                }
                catch (Exception e)
                {
                    e.LogException();
                }
                finally
                {
                    // Cleared on every path, including the early return on an API error and a
                    // logged exception.
                    IsBusy = false;
                }
            });
        }
    }
}
