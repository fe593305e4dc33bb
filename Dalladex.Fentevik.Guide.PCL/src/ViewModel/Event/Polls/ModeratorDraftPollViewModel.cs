/*
 * Edits one moderator poll draft and sends it to the API. The constructor builds the three
 * question types, selects yes/no, checks sign-in and moderator access and, when a poll id is
 * given, starts GetData, which fills the fields and keeps the raw items in _loadedItems. The page
 * edits the options as plain text through AddOption, RemoveOption and ReplaceOption, and SavePoll
 * maps each text back to its raw loaded item where one matches. _pollId decides whether SavePoll
 * adds or updates and whether PostPoll and DeletePoll call the server; SavePoll and PostPoll end
 * by showing a success banner and popping the page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Dalladex.Fentevik.Api.Models;
using Dalladex.Fentevik.Api.Models.Guide;
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.LocalizedResources;
using Dalladex.Fentevik.Guide.PCL.Models;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Shared;
using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Polls
{
    /// <summary>
    /// A moderator's draft poll for one session: a new poll when no poll id is given, otherwise the
    /// saved draft loaded for editing. It can be saved, posted or deleted.
    /// </summary>
    public class ModeratorDraftPollViewModel : BaseViewModel
    {
        /// <summary>
        /// Null until the poll exists on the server; set by the constructor or by a successful add
        /// in SavePoll.
        /// </summary>
        private int? _pollId;
        private string _question;
        private PollQuestionTypeModel _selectedQuestionType;
        private bool _includeOtherOption;
        private bool _showActionSuccessfulMessage;
        private ObservableCollection<string> _answerOptions = new ObservableCollection<string>();
        /// <summary>
        /// Raw items as the server sent them, suffix included; only GetData sets them, so a new
        /// poll has none and SavePoll sends the texts as typed.
        /// </summary>
        private List<string> _loadedItems = new List<string>();

        public int SelectedSessionId { get; }
        public string SelectedSessionTitle { get; }

        /// <summary>
        /// Kept from the loaded draft and sent back unchanged; the page does not edit it.
        /// </summary>
        public string DefaultAnswer { get; private set; }

        public string Question
        {
            get => _question;
            set => SetProperty(ref _question, value);
        }

        public List<PollQuestionTypeModel> PollQuestionTypes { get; }

        public PollQuestionTypeModel SelectedQuestionType
        {
            get => _selectedQuestionType;
            set
            {
                // Nothing is refreshed when the same type is set again.
                if (!SetProperty(ref _selectedQuestionType, value)) return;

                foreach (var questionType in PollQuestionTypes)
                {
                    // Compared by reference, so only the chosen entry is flagged for its button; a
                    // value not in the list flags none.
                    questionType.IsSelected = questionType == value;
                }
                // ShowAnswerOptions is computed from the selected type and has no setter, so its
                // change is raised here.
                RaisePropertyChange(nameof(ShowAnswerOptions));
            }
        }

        /// <summary>
        /// With no type selected this falls back to yes/no, which hides the options.
        /// </summary>
        public QuestionType QuestionType => SelectedQuestionType?.QuestionType ?? QuestionType.SingleCheckbox;

        /// <summary>
        /// A yes/no poll has fixed answers, so there are no options to edit.
        /// </summary>
        public bool ShowAnswerOptions => QuestionType != QuestionType.SingleCheckbox;

        public ObservableCollection<string> AnswerOptions
        {
            get => _answerOptions;
            set => SetProperty(ref _answerOptions, value);
        }

        public bool IncludeOtherOption
        {
            get => _includeOtherOption;
            set => SetProperty(ref _includeOtherOption, value);
        }

        /// <summary>
        /// Only a saved draft can be posted or deleted.
        /// </summary>
        public bool IsSavedPoll => _pollId.HasValue;

        public bool ShowActionSuccessfulMessage
        {
            get => _showActionSuccessfulMessage;
            set => SetProperty(ref _showActionSuccessfulMessage, value);
        }

        public ModeratorDraftPollViewModel(int selectedSessionId, string selectedSessionTitle, int? pollId)
        {
            SelectedSessionId = selectedSessionId;
            SelectedSessionTitle = selectedSessionTitle;
            _pollId = pollId;

            PollQuestionTypes = new List<PollQuestionTypeModel>
            {
                new PollQuestionTypeModel { QuestionType = QuestionType.SingleCheckbox, DisplayName = strings.Yes + "/" + strings.No },
                new PollQuestionTypeModel { QuestionType = QuestionType.Radiobutton, DisplayName = strings.SelectOne },
                new PollQuestionTypeModel { QuestionType = QuestionType.MultiselectCheckbox, DisplayName = strings.SelectOneOrMore }
            };
            // Set through the property so the first button is flagged; it runs before the checks
            // below, so the list and the selection exist even when the page navigates away.
            SelectedQuestionType = PollQuestionTypes[0];

            // A signed-out user is sent to the log-in page and no draft is fetched.
            if (!SettingsHelper.Instance.IsUserSignedIn())
            {
                NavigationService.LogOutAndGoToLogInEmailPage();
                return;
            }

            if (!SelectedEventHelper.Instance.IsLoaded() || !SelectedEventHelper.Instance.IsModeratorForEvent)
            {
                NavigationService.GoToRootPage();
                return;
            }

            if (pollId.HasValue)
            {
                // GetData is async void, so the constructor returns at once and the fields fill in
                // later.
                GetData();
            }
        }

        /// <summary>
        /// Loads the saved draft. Options arrive as "text*!*description"; only the text is edited.
        /// </summary>
        public async void GetData()
        {
            try
            {
                IsBusy = true;
                // Copied to a local, so the worker reads a fixed value.
                var pollId = _pollId.GetValueOrDefault();
                var apiResult = await Task.Run(() => GuideApiClient.GetPollDetailForModerator(pollId));
                // A missing payload and a failure code are both reported; the fields keep their
                // constructed values (yes/no, no question, no options).
                if (apiResult?.Data == null || apiResult.ResultCode != ResultCodes.Success)
                {
                    GeneralErrorApiResultHandle(apiResult?.ResultCode);
                    return;
                }

                var poll = apiResult.Data;
                Question = poll.Question;
                // A type not among the three falls back to yes/no.
                SelectedQuestionType = PollQuestionTypes.FirstOrDefault(t => t.QuestionType == poll.QuestionType) ?? PollQuestionTypes[0];
                IncludeOtherOption = poll.IncludeOtherOption;
                DefaultAnswer = poll.DefaultValue;
                _loadedItems = poll.Items ?? new List<string>();
                // "Red*!*bright" is shown as "Red", and "Blue" stays "Blue".
                AnswerOptions = new ObservableCollection<string>(_loadedItems
                    .Select(ItemText));
                IsLoaded = true;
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

        public void AddOption(string newOption)
        {
            try
            {
                // Empty or duplicate text is not checked; a duplicate becomes a second entry.
                AnswerOptions.Add(newOption);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public void RemoveOption(string option)
        {
            try
            {
                // Removes the first equal string; text that is not present changes nothing.
                AnswerOptions.Remove(option);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// The new text takes the old option's place, so the order of the options is kept.
        /// </summary>
        public void ReplaceOption(string option, string newValue)
        {
            try
            {
                // IndexOf finds the first equal string; text that is not present leaves the list
                // unchanged.
                var index = AnswerOptions.IndexOf(option);
                if (index < 0) return;

                AnswerOptions[index] = newValue;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// A new poll is added and keeps its new id; a saved draft is updated. The question is
        /// required, and every type but yes/no needs at least one option.
        /// </summary>
        public async void SavePoll()
        {
            try
            {
                // The trimmed question is written back, so the page shows what is saved.
                Question = Question?.Trim();
                if (string.IsNullOrEmpty(Question))
                {
                    ShowErrorMessage(strings.Question, strings.RequiredField);
                    return;
                }

                // A yes/no poll skips this check.
                if (ShowAnswerOptions && AnswerOptions.Count == 0)
                {
                    ShowErrorMessage(strings.AddOption, strings.RequiredField);
                    return;
                }

                IsBusy = true;
                // An option left as loaded keeps its "*!*description".
                var answerOptions = ShowAnswerOptions
                    ? AnswerOptions.Select(option => _loadedItems.FirstOrDefault(item => ItemText(item) == option) ?? option).ToList()
                    : new List<string>();
                // The type is read here, on the UI thread, and passed to the worker.
                var questionType = QuestionType;
                var saved = false;
                ResultCodes? resultCode = null;

                await Task.Run(() =>
                {
                    if (_pollId.HasValue)
                    {
                        var updateResult = GuideApiClient.UpdatePoll(SelectedSessionId, _pollId.Value, Question, questionType, answerOptions, IncludeOtherOption, DefaultAnswer);
                        resultCode = updateResult?.ResultCode;
                        // An update counts as saved only when the call succeeds and its Data is
                        // true.
                        saved = updateResult != null && updateResult.ResultCode == ResultCodes.Success && updateResult.Data;
                        return;
                    }

                    var addResult = GuideApiClient.AddPoll(SelectedSessionId, Question, questionType, answerOptions, IncludeOtherOption, DefaultAnswer);
                    resultCode = addResult?.ResultCode;
                    if (addResult?.Data != null && addResult.ResultCode == ResultCodes.Success)
                    {
                        // Storing the new id makes a second save update this poll instead of
                        // adding another.
                        _pollId = addResult.Data;
                        saved = true;
                    }
                });

                if (!saved)
                {
                    GeneralErrorApiResultHandle(resultCode);
                    return;
                }

                // IsSavedPoll is computed from _pollId, so its change is raised by hand.
                RaisePropertyChange(nameof(IsSavedPoll));
                // ShowSuccessAndClose clears IsBusy itself before the banner; the finally block
                // clears it again.
                await ShowSuccessAndClose();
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

        /// <summary>
        /// Posts the saved draft as it is on the server; edits not yet saved are not sent.
        /// </summary>
        public async void PostPoll()
        {
            try
            {
                // A poll never saved has no id to post, so only an error is shown.
                if (!_pollId.HasValue)
                {
                    ShowErrorMessage(strings.Alert, strings.PostPollFailed);
                    return;
                }

                IsBusy = true;
                var pollId = _pollId.Value;
                var apiResult = await Task.Run(() => GuideApiClient.PostPollWithResultCode(pollId));
                // A null result is reported as a failure to reach the server.
                if (apiResult == null)
                {
                    ShowErrorMessage(strings.Alert, strings.UnableConnectToServer);
                    return;
                }

                // The call can succeed while the post itself fails; AccessDenied gets its own
                // message and any other failure gets the general one.
                if (apiResult.ResultCode != ResultCodes.Success || apiResult.Data != PostPollResultCode.Success)
                {
                    ShowErrorMessage(strings.Alert, apiResult.Data == PostPollResultCode.AccessDenied ? strings.PostPollFailedAccessDenied : strings.PostPollFailed);
                    return;
                }

                await ShowSuccessAndClose();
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

        /// <summary>
        /// A poll never saved has nothing to delete on the server, so the page just closes.
        /// </summary>
        public async void DeletePoll()
        {
            try
            {
                if (_pollId.HasValue)
                {
                    IsBusy = true;
                    var pollId = _pollId.Value;
                    var apiResult = await Task.Run(() => GuideApiClient.DeletePoll(SelectedSessionId, pollId));
                    // A Data of false counts as a failure, and the page stays open.
                    if (apiResult == null || apiResult.ResultCode != ResultCodes.Success || !apiResult.Data)
                    {
                        GeneralErrorApiResultHandle(apiResult?.ResultCode);
                        return;
                    }
                }

                // Casts the main page to FlyoutPage and pops the top page of its detail stack; if
                // the cast fails, the exception is caught and logged.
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

        /// <summary>
        /// The banner stays two seconds, then the page is popped back to the poll list.
        /// </summary>
        private async Task ShowSuccessAndClose()
        {
            // The busy indicator is cleared first, so it is gone while the banner shows.
            IsBusy = false;
            ShowActionSuccessfulMessage = true;
            // The wait is 2000 ms.
            await Task.Delay(2000);
            ShowActionSuccessfulMessage = false;
            await ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PopAsync();
        }

        /// <summary>
        /// The text of a poll item, without the "*!*description" that may follow it.
        /// </summary>
        private static string ItemText(string item) => item.Split(new[] { "*!*" }, StringSplitOptions.None)[0];
    }
}
