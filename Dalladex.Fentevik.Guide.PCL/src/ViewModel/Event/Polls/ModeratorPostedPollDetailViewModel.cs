/*
 * Loads one posted poll for a moderator and turns it into bindable display state. GetData runs the
 * API call on a worker thread and copies the question, session, posting time and response count
 * into notifying properties. It then rebuilds the shared PollOptions list according to the
 * question type and raises PollAnswerChoicesChangedEvent so the view can redraw the choices.
 * DefaultValue, CheckedImage and UnCheckedImage carry state from the type switch into the option
 * building that follows it. The constructor taking a poll id must run first, since PollId can only
 * be set there, and ViewResponses hands this same instance to the responses page.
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
using System.Threading.Tasks;

namespace Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Polls
{
    public class ModeratorPostedPollDetailViewModel : BaseViewModel
    {
        #region Fields

        private string _responsesCountMessage;
        private bool _showSessionTitle;
        private string _sessionTitle;
        private QuestionType _questionType;
        private string _question;
        private List<PollOptionModel> _pollOptions = new List<PollOptionModel>();
        private bool _includeOtherOption;
        private bool _dataFetchFailed;
        private string _postedOnMessage;

        #endregion

        #region Properties

        /// <summary>
        /// Hold the preselected answer and the image names for the current question type. They are
        /// set in the type switch of GetData, read when the options are built, and not reset
        /// between loads.
        /// </summary>
        private string DefaultValue { get; set; }
        private string CheckedImage { get; set; }
        private string UnCheckedImage { get; set; }

        /// <summary>
        /// Written on the worker thread inside GetData and read after the await to choose between
        /// the error path and raising the choices event.
        /// </summary>
        private ResultCodes DataFetchResultCode { get; set; }

        /// <summary>
        /// Assigned only by the constructor that takes a poll id. The parameterless constructor and
        /// the early return when no event is loaded leave it at 0.
        /// </summary>
        public int PollId { get;} 

        public string ResponsesCountMessage
        {
            get
            {
                return _responsesCountMessage;
            }
            set
            {
                _responsesCountMessage = value;
                RaisePropertyChange(nameof(ResponsesCountMessage));
            }
        }

        public bool ShowSessionTitle
        {
            get
            {
                return _showSessionTitle;
            }
            set
            {
                _showSessionTitle = value;
                RaisePropertyChange(nameof(ShowSessionTitle));
            }
        }

        public string SessionTitle
        {
            get
            {
                return _sessionTitle;
            }
            set
            {
                _sessionTitle = value;
                RaisePropertyChange(nameof(SessionTitle));
            }
        }

        public QuestionType QuestionType
        {
            get
            {
                return _questionType;
            }
            private set
            {
                _questionType = value;
                RaisePropertyChange(nameof(QuestionType));
            }
        }

        public string Question
        {
            get
            {
                return _question;
            }
            set
            {
                _question = value;
                RaisePropertyChange(nameof(Question));
            }
        }

        /// <summary>
        /// Views learn of reloaded choices through PollAnswerChoicesChangedEvent rather than
        /// through this setter.
        /// </summary>
        public List<PollOptionModel> PollOptions
        {
            get
            {
                return _pollOptions;
            }
            set
            {
                _pollOptions = value;
                RaisePropertyChange(nameof(PollOptions));
            }
        }

        /// <summary>
        /// Set only for multiple choice and radio questions. A SingleCheckbox load leaves the value
        /// from any earlier load, which is false on the first.
        /// </summary>
        public bool IncludeOtherOption
        {
            get
            {
                return _includeOtherOption;
            }
            private set
            {
                _includeOtherOption = value;
                RaisePropertyChange(nameof(IncludeOtherOption));
            }
        }

        public bool DataFetchFailed
        {
            get
            {
                return _dataFetchFailed;
            }
            set
            {
                _dataFetchFailed = value;
                RaisePropertyChange(nameof(DataFetchFailed));
            }
        }

        #endregion

        #region ctor

        public ModeratorPostedPollDetailViewModel()
        {

        }

        public ModeratorPostedPollDetailViewModel(int pollId)
        {
            // GetData later reads the selected event's time zone. Without a loaded event, the user
            // is sent to the root page and the constructor returns with PollId still 0 and IsBusy
            // untouched.
            if (!SelectedEventHelper.Instance.IsLoaded())
            {
                NavigationService.GoToRootPage();
                return;
            }

            PollId = pollId;
            // Keeps the view busy from construction until the finally block of GetData clears it.
            IsBusy = true;
        }

        #endregion

        #region Public Properties

        public string PostedOnMessage
        {
            get
            {
                return _postedOnMessage;
            }
            set
            {
                _postedOnMessage = value;
                RaisePropertyChange(nameof(PostedOnMessage));
            }
        }

        #endregion

        #region Public Event Handlers

        public delegate void PollAnswerChoicesChangedEventHandler();
        /// <summary>
        /// Raised after each GetData that ends in Success, once PollOptions has been rebuilt and
        /// the await has returned.
        /// </summary>
        public event PollAnswerChoicesChangedEventHandler PollAnswerChoicesChangedEvent;

        #endregion

        #region Public Methods

        /// <summary>
        /// Declared async void, so callers cannot await it or catch its exceptions. Every failure
        /// is handled inside and reported through DataFetchFailed, and IsLoaded and IsBusy are
        /// updated in the finally block even when loading fails.
        /// </summary>
        public async void GetData()
        {
            try
            {
                IsBusy = true;
                DataFetchFailed = false;

                // The API call is synchronous, so it runs on a worker thread. The property setters
                // inside therefore raise their change notifications from that thread.
                await Task.Run(() => {
                    var pollDetailResult = GuideApiClient.GetPollDetailForModerator(PollId);

                    // A missing result and a general error are both recorded as GeneralError. Any
                    // other non-success code is kept as returned so the handler after the await
                    // can report it.
                    if (pollDetailResult == null || pollDetailResult.ResultCode == ResultCodes.GeneralError)
                    {
                        DataFetchResultCode = ResultCodes.GeneralError;
                        return;
                    }

                    var pollDetailModel = pollDetailResult.Data;
                    DataFetchResultCode = pollDetailResult.ResultCode;

                    if (DataFetchResultCode != ResultCodes.Success)
                    {
                        return;
                    }

                    // A session id of 0 or less hides the session title.
                    ShowSessionTitle = pollDetailModel.SessionId > 0;
                    SessionTitle = pollDetailModel.SessionTitle;
                    QuestionType = pollDetailModel.QuestionType;
                    Question = pollDetailModel.Question;

                    // A null posting time leaves the message null. Otherwise the time is shown in
                    // the event's time zone and the user's language.
                    PostedOnMessage = pollDetailModel.PostedOn == null ? null : string.Format(strings.Posted,
                        DateTimeHelper.FormatDateTimeForDisplay(
                            pollDetailModel.PostedOn,
                            SelectedEventHelper.Instance.EventInfo.EventTimeZone,
                            SettingsHelper.Instance.LanguageId,
                            false,
                            false,
                            false,
                            false));

                    ResponsesCountMessage = string.Format(strings.ResponsesCount, pollDetailModel.ResponsesCount.ToString());

                    PollOptions.Clear();

                    // The index counts only the items from the server list. SingleCheckbox sets its own
                    // indexes of 0 and 1 and never adds server items, so an "Other" entry after
                    // SingleCheckbox would start at 0.
                    int index = 0;
                    // Computed once from the new question type and copied onto every server item
                    // and the Other entry.
                    var isMultiSelect = QuestionType == QuestionType.MultiselectCheckbox;

                    switch (QuestionType)
                    {
                        case QuestionType.SingleCheckbox:
                            DefaultValue = pollDetailModel.DefaultValue;
                            CheckedImage = StringHelper.PrependFolderNameToUwpImageName("checked.png");
                            UnCheckedImage = StringHelper.PrependFolderNameToUwpImageName("unchecked.png");

                            // Only the exact strings Yes and No preselect an answer. Any other
                            // default, including null, leaves both entries unchecked.
                            var yesChecked = DefaultValue == "Yes";
                            var noChecked = DefaultValue == "No";

                            // PollOptions is cleared at the start of each load and then appended
                            // to, never replaced. Because the list instance does not change, no
                            // PollOptions change notification is raised.
                            PollOptions.Add(new PollOptionModel()
                            {
                                IsSelected = yesChecked,
                                SelectionImageName = yesChecked ? CheckedImage : UnCheckedImage,
                                ListItemText = strings.Yes,
                                Index = 0,
                                IsMultiSelect = false
                            });
                            PollOptions.Add(new PollOptionModel()
                            {
                                IsSelected = noChecked,
                                SelectionImageName = noChecked ? CheckedImage : UnCheckedImage,
                                ListItemText = strings.No,
                                Index = 1,
                                IsMultiSelect = false
                            });
                            break;
                        // Multiple choice uses checkbox images and takes no default value from the
                        // server.
                        case QuestionType.MultiselectCheckbox:
                            IncludeOtherOption = pollDetailModel.IncludeOtherOption;
                            CheckedImage = StringHelper.PrependFolderNameToUwpImageName("checked_checkbox.png");
                            UnCheckedImage = StringHelper.PrependFolderNameToUwpImageName("unchecked_checkbox.png");
                            break;
                        case QuestionType.Radiobutton:
                            DefaultValue = pollDetailModel.DefaultValue;
                            IncludeOtherOption = pollDetailModel.IncludeOtherOption;
                            CheckedImage = StringHelper.PrependFolderNameToUwpImageName("checked.png");
                            UnCheckedImage = StringHelper.PrependFolderNameToUwpImageName("unchecked.png");
                            break;
                    }

                    if (pollDetailModel.Items != null && pollDetailModel.Items.Count > 0)
                    {
                        // Server items are used only for multiple choice and radio questions. A
                        // SingleCheckbox poll ignores them in favour of its fixed Yes and No
                        // entries.
                        if (QuestionType == QuestionType.MultiselectCheckbox || QuestionType == QuestionType.Radiobutton)
                        {
                            foreach (var form in pollDetailModel.Items)
                            {
                                // Each item is the choice text, optionally followed by the
                                // separator and a description. For example, "Blue*!*Sky colour"
                                // gives text "Blue" and description "Sky colour", while "Red"
                                // gives a null description. Segments after the second are dropped.
                                string[] chosenStringArray = form.Split(new string[] { "*!*" }, StringSplitOptions.None);
                                string text = chosenStringArray[0];
                                string description = null;
                                if (chosenStringArray.Length > 1)
                                {
                                    description = chosenStringArray[1];
                                }
                                // A choice is preselected only when DefaultValue is non-empty and
                                // equals the text exactly. For multiple choice DefaultValue is
                                // never set here, so it keeps whatever value an earlier SingleCheckbox or
                                // Radiobutton load left, or null on a first load.
                                var isSelected = !string.IsNullOrEmpty(DefaultValue) && DefaultValue == text;

                                PollOptions.Add(new PollOptionModel()
                                {
                                    IsSelected = isSelected,
                                    SelectionImageName = isSelected ? CheckedImage : UnCheckedImage,
                                    ListItemText = text,
                                    ListItemDescription = description,
                                    IsMultiSelect = isMultiSelect,
                                    Index = index
                                });

                                // Counts one per server item. For example, two items get indexes 0
                                // and 1, and an Other entry then gets 2.
                                index++;
                            }
                        }
                    }

                    // The Other entry has no text, is never preselected and starts with the
                    // unchecked image of the current type.
                    if (IncludeOtherOption)
                    {
                        PollOptions.Add(new PollOptionModel()
                        {
                            IsMultiSelect = isMultiSelect,
                            SelectionImageName = UnCheckedImage,
                            Index = index,
                            IsOtherOption = true
                        });
                    }
                });

                // Covers both early returns inside the task. The finally block still runs after
                // this return.
                if (DataFetchResultCode != ResultCodes.Success)
                {
                    DataFetchFailed = true;
                    this.GeneralErrorApiResultHandle(DataFetchResultCode, "");
                    return;
                }

                // Copying the delegate first avoids a null reference if the last handler
                // unsubscribes between the check and the call.
                PollAnswerChoicesChangedEventHandler eventHandler = PollAnswerChoicesChangedEvent;
                if (eventHandler != null)
                {
                    eventHandler();
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the API call or from option building end up here. The view then
                // shows its failure state, and PollOptions may hold only the options added before
                // the exception.
                ex.LogException();
                DataFetchFailed = true;
            }
            finally
            {
                // Set on success and failure alike, so IsLoaded means that a load attempt
                // finished, not that data is present.
                IsLoaded = true;
                IsBusy = false;
            }
        }

        public void ViewResponses()
        {
            try
            {
                // The responses page receives this instance, with its PollId and loaded question.
                NavigationService.GoToModeratorPostedPollResponsesPage(this);
            }
            catch (Exception ex)
            {
                ex.LogException();
                // A navigation failure reuses the data failure flag, so the view shows its error
                // state.
                DataFetchFailed = true;
            }
        }
        #endregion
    }
}
