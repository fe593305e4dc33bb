/*
 * Backs a popup that lets the user submit a question about one session. The Question setter
 * re-raises IsSubmitButtonEnabled so the button follows the text. AskQuestionCommand trims the
 * text and sends it, with the session id and the current registration id, through the API client
 * on a worker thread. A failing result code goes to the shared error handler; otherwise a success
 * message shows and ClosePopup is raised two seconds later. CloseCommand raises ClosePopup at
 * once.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Dalladex.Fentevik.Api.Models;
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Sessions
{
    public class AskQuestionPopupViewModel : ViewModel.Shared.BaseViewModel
    {
        private string _question;
        private bool _showActionSuccessfulMessage;

        public int QuestionMaxLen { get => 255; }

        public AskQuestionPopupViewModel() : base()
        {
        }

        public AskQuestionPopupViewModel(int sessionId) : base()
        {
            try
            {
                SessionId = sessionId;

                AskQuestionCommand = new Command(ExecuteAskQuestion);
                CloseCommand = new Command(ExecuteCloseCommand);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        #region ICommands

        private int SessionId { get; }
        public event Action ClosePopup;

        public ICommand AskQuestionCommand { get; }

        public string Question
        {
            get => _question;
            set
            {
                SetProperty(ref _question, value);
                // Enablement depends on the text, so the view is told to re-read it on every
                // change, including the trimmed value written back on submit.
                RaisePropertyChange(nameof(IsSubmitButtonEnabled));
            }
        }
        public ICommand CloseCommand { get; }

        #endregion

        /// <summary>
        /// For example, three spaces give false, as does any text while IsBusy is set.
        /// </summary>
        public bool IsSubmitButtonEnabled => !IsBusy && !string.IsNullOrWhiteSpace(Question);

        public bool ShowActionSuccessfulMessage
        {
            get => _showActionSuccessfulMessage;
            set => SetProperty(ref _showActionSuccessfulMessage, value);
        }

        #region Execute

        private void ExecuteAskQuestion()
        {
            // The submission runs on the main thread so bound properties change there; only the
            // API call moves to a worker.
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    IsBusy = true;
                    ResultCodes? dataFetchResultCode = default;

                    // Writing back through the setter updates the view; a null Question throws
                    // here and ends in the catch below.
                    Question = Question.Trim();

                    if (string.IsNullOrEmpty(Question))
                    {
                        // The finally block still clears IsBusy on this early return.
                        return;
                    }

                    var registrationId = SelectedEventHelper.Instance.UserProfile.RegistrationId;

                    await Task.Run(() =>
                    {
                        // Blocking call kept off the main thread; the captured local carries its
                        // outcome past the await.
                        var result = GuideApiClient.SubmitQuestion(SessionId, registrationId, Question);

                        if (result == null || result.ResultCode == ResultCodes.GeneralError)
                        {
                            dataFetchResultCode = ResultCodes.GeneralError;
                        }
                        else
                        {
                            dataFetchResultCode = result.ResultCode;
                        }
                    });

                    // A null result counts as GeneralError; any other code from the server is
                    // kept, so only Success shows the thank-you message.
                    if (dataFetchResultCode != null && dataFetchResultCode != ResultCodes.Success)
                    {
                        // The success message is not shown, and IsBusy is cleared only in the
                        // finally block.
                        GeneralErrorApiResultHandle(dataFetchResultCode, "");

                        return;
                    }

                    IsBusy = false;
                    ShowActionSuccessfulMessage = true;

                    // The continuation is scheduled on the main thread's context, so ClosePopup
                    // handlers are invoked on the main thread.
                    await Task.Delay(2000).ContinueWith(_ =>
                    {
                        ClosePopup?.Invoke();
                    }, TaskScheduler.FromCurrentSynchronizationContext());
                }
                catch (Exception ex)
                {
                    ex.LogException();
                }
                finally
                {
                    // Runs on every exit: empty text, failure, an exception, or success after
                    // ClosePopup fires.
                    IsBusy = false;
                }
            });
        }

        private void ExecuteCloseCommand()
        {
            try
            {
                // Subscribers close the popup; with none attached, nothing happens.
                ClosePopup?.Invoke();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        #endregion
    }
}
