/*
 * Loads one poll for a registrant, turns it into selectable PollOptionModel entries and submits
 * the chosen answer. GetData fetches the poll on a background thread and fills the question,
 * session and response fields. It then rebuilds PollOptions according to QuestionType, marking
 * entries selected from the registrant's earlier response or from the poll's default. Selection
 * state lives on those entries, so RefreshSubmitButton and Response read it at the moment they are
 * called, and Response relies on the option layout that GetData built. SubmitResponseCommand sends
 * that text and, on success, shows a brief confirmation and pops the page; on failure it sets a
 * result code and shows an inline message or an alert.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dalladex.Fentevik.Api.Models;
using Dalladex.Fentevik.Api.Models.Guide;
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.Models;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Shared;
using Xamarin.Forms;
using NavigationPage = Xamarin.Forms.NavigationPage;

namespace Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Polls
{
    public class PollDetailViewModel : BaseViewModel
    {
        public PollDetailViewModel()
        {

        }
        /// <summary>
        /// Raised only after a successful GetData; PollOptions is refilled in place, so no
        /// PropertyChanged fires for it during a load and this event is the signal that the choices
        /// changed.
        /// </summary>
        public delegate void PollAnswerChoicesChangedEventHandler();
        public event PollAnswerChoicesChangedEventHandler PollAnswerChoicesChangedEvent;
        /// <summary>
        /// Assigned only by the two-argument constructor, and stays 0 if that constructor returns
        /// early.
        /// </summary>
        private int PollId { get; }
        public bool ShowSessionTitle { get { return _showSessionTitle; } set { _showSessionTitle = value; RaisePropertyChange("ShowSessionTitle"); } }

        private bool _showSessionTitle;
        public string SessionTitle { get { return _sessionTitle; } set { _sessionTitle = value; RaisePropertyChange("SessionTitle"); } }

        private string _sessionTitle;

        public QuestionType QuestionType { get { return _questionType; } set { _questionType = value; RaisePropertyChange("QuestionType"); } }

        private QuestionType _questionType;
        public string Question { get { return _question; } set { _question = value; RaisePropertyChange("Question"); } }

        private string _question;
        public string DefaultValue { get { return _defaultValue; } set { _defaultValue = value; RaisePropertyChange("DefaultValue"); } }

        private string _defaultValue;
        /// <summary>
        /// The setter notifies only when a new list is assigned; GetData clears and adds to the
        /// existing list instead.
        /// </summary>
        public List<PollOptionModel> PollOptions { get { return _listSelections; } set { _listSelections = value; RaisePropertyChange("PollOptions"); } }

        public bool SubmitButtonEnabled { get { return _submitButtonEnabled; } set { _submitButtonEnabled = value; RaisePropertyChange("SubmitButtonEnabled"); } }
        private bool _submitButtonEnabled;

        public void RefreshSubmitButton()
        {
            try
            {
                SubmitButtonEnabled = IsAnyOptionSelected();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// An Other entry counts only when its typed text is not blank; for example, if only Other
        /// is selected with "  " typed, this returns false and submit stays disabled.
        /// </summary>
        private bool IsAnyOptionSelected()
        {
            try
            {
                return PollOptions != null && PollOptions.Any(m => m.IsSelected && (!m.IsOtherOption || !string.IsNullOrWhiteSpace(m.OtherValue)));
            }
            catch (Exception ex)
            {
                ex.LogException();
                return false;
            }
        }

        public bool HasResponded { get { return _hasResponded; } set { _hasResponded = value; RaisePropertyChange("HasResponded"); } }
        private bool _hasResponded;
        public bool IncludeOtherOption { get { return _includeOtherOption; } set { _includeOtherOption = value; RaisePropertyChange("IncludeOtherOption"); } }
        private bool _includeOtherOption;
        /// <summary>
        /// Incoming text is trimmed on set, and null stays null.
        /// </summary>
        public string OtherValueFromResponse { get { return _otherValueFromResponse; } set { _otherValueFromResponse = value?.Trim(); RaisePropertyChange("OtherValueFromResponse"); } }
        private string _otherValueFromResponse;

        public string HasRespondedMessage { get { return _hasRespondedMessage; } set { _hasRespondedMessage = value; RaisePropertyChange("HasRespondedMessage"); } }
        private string _hasRespondedMessage;
        /// <summary>
        /// Image names for the checked and unchecked states, chosen per question type in GetData
        /// and copied into each option's SelectionImageName.
        /// </summary>
        public string CheckedImage { get; set; }
        public string UnCheckedImage { get; set; }

        private List<PollOptionModel> _listSelections = new List<PollOptionModel>();

        public string Response
        {
            get
            {

                switch (QuestionType)
                {
                    case QuestionType.SingleCheckbox:
                        // Reads only index 0, the Yes entry that GetData adds first, and returns
                        // the literal "Yes" or "No" that GetData compares a stored response
                        // against, whatever the localized labels say.
                        return PollOptions[0].IsSelected ? "Yes" : "No";
                    case QuestionType.MultiselectCheckbox:
                        // Selected values are appended, each preceded by the "*!*" separator; an
                        // Other entry adds its trimmed text only when that text is not blank.
                        var responses = string.Empty;
                        if(PollOptions != null)
                        {
                            foreach (var pollOption in PollOptions)
                            {
                                if (pollOption.IsSelected)
                                {
                                    if (pollOption.IsOtherOption)
                                    {
                                        if (!string.IsNullOrWhiteSpace(pollOption.OtherValue))
                                            responses += $"*!*{pollOption.OtherValue.Trim()}"; ;
                                    }
                                    else
                                    {
                                        responses += $"*!*{pollOption.ListItemText}";
                                    }
                                }
                            }
                        }

                        // Trim removes every leading and trailing '*' and '!' character, dropping
                        // the separator before the first value; for example, A plus Other "x"
                        // gives "*!*A*!*x" and then "A*!*x", and no selection gives an empty
                        // string.
                        responses = responses.Trim("*!*".ToCharArray());
                        return responses;
                    case QuestionType.Radiobutton:
                        if (PollOptions != null)
                        {
                            foreach (var pollOption in PollOptions)
                            {
                                if (pollOption.IsSelected)
                                {
                                    // The first selected option wins; for Other, the answer is its
                                    // trimmed typed text, or null if none was typed.
                                    return pollOption.IsOtherOption ? pollOption.OtherValue?.Trim() : pollOption.ListItemText;
                                }
                            }
                        }

                        return string.Empty;
                    default:
                        return string.Empty;
                }
            }
        }
        public string SubmitFailedMessage { get { return _submitFailedMessage; } set { _submitFailedMessage = value; RaisePropertyChange("SubmitFailedMessage"); } }
        private string _submitFailedMessage;
        public bool DataFetchFailed { get { return _dataFetchFailed; } set { _dataFetchFailed = value; RaisePropertyChange("DataFetchFailed"); } }

        private bool _dataFetchFailed;
        public ResultCodes DataFetchResultCode { get { return _dataFetchResultCode; } set { _dataFetchResultCode = value; RaisePropertyChange("DataFetchResultCode"); } }
        private ResultCodes _dataFetchResultCode;

        public Command SubmitResponseCommand { get; set; }

        public bool ShowActionSuccessfulMessage { get { return _showActionSuccessfulMessage; } set { _showActionSuccessfulMessage = value; RaisePropertyChange("ShowActionSuccessfulMessage"); } }
        private bool _showActionSuccessfulMessage;
        public PollDetailViewModel(int eventId, int pollId)
        {
            // Returning here happens before SubmitResponseCommand is created, so the command stays
            // null.
            if (!SelectedEventHelper.Instance.IsLoaded())
            {
                NavigationService.GoToRootPage();
                return;
            }

            PollId = pollId;
            // Stays busy until GetData's finally block clears it.
            IsBusy = true;

            SubmitResponseCommand = new Command(async () =>
            {
                SubmitFailedMessage = string.Empty;
                try
                {
                    IsBusy = true;
                    var errorMessage = "";
                    // The task writes DataFetchResultCode and errorMessage, which are read after
                    // the await.
                    await Task.Run(() =>
                    {
                        var result = GuideApiClient.SubmitPollResponse(PollId, Response);
                        if (result == null || result.ResultCode == ResultCodes.ConnectionError)
                        {
                            DataFetchResultCode = ResultCodes.ConnectionError;
                            return;
                        }

                        var success = result.Data;
                        DataFetchResultCode = result.ResultCode;

                        // result.Data is the success flag; when it is true, the server's result
                        // code is kept unchanged.
                        if (success) return;
                        // A refusal that arrives with a Success code is downgraded to GeneralError
                        // so that the failure branch below handles it.
                        if (DataFetchResultCode == ResultCodes.Success) DataFetchResultCode = ResultCodes.GeneralError;
                        if (!string.IsNullOrEmpty(result.ErrorMessage))
                        {
                            errorMessage = result.ErrorMessage;
                        }
                    });

                    if (DataFetchResultCode != Dalladex.Fentevik.Api.Models.ResultCodes.Success)
                    {
                        if (string.IsNullOrEmpty(errorMessage))
                        {
                            GeneralErrorApiResultHandle(DataFetchResultCode);
                        }
                        else
                        {
                            // Messages over 40 characters go to an alert dialog, and shorter ones
                            // are shown inline through SubmitFailedMessage; for example, a
                            // 25-character message appears inline.
                            if (errorMessage.Length > 40)
                            {
                                ShowErrorMessage(LocalizedResources.strings.Alert, errorMessage);
                            }
                            else
                            {
                                SubmitFailedMessage = errorMessage;
                            }
                        }
                        // The page stays open, and the finally block clears IsBusy.
                        return;
                    }

                    IsBusy = false;
                    ShowActionSuccessfulMessage = true;

                    // The awaited continuation only queues the hide on the main thread, so the pop
                    // below follows about two seconds after the confirmation appears.
                    await Task.Delay(2000).ContinueWith(_ => Device.BeginInvokeOnMainThread(() =>
                    {
                        ShowActionSuccessfulMessage = false;
                    }));

                    // MainPage must be a FlyoutPage; otherwise the cast throws, the exception is
                    // logged and the page stays open.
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
            });
        }

        /// <summary>
        /// Being async void, callers cannot await it, so every exception is caught here and marks
        /// the load as failed.
        /// </summary>
        public async void GetData()
        {
            try
            {
                IsBusy = true;
                DataFetchFailed = false;
                // The task sets bound properties directly from the background thread, and on
                // success it rebuilds PollOptions completely.
                await Task.Run(() =>
                {
                    var result = GuideApiClient.GetPollDetailForRegistrant(PollId);
                    if (result == null || result.ResultCode == ResultCodes.ConnectionError)
                    {
                        DataFetchResultCode = ResultCodes.ConnectionError;
                        return;
                    }

                    var pollDetail = result.Data;
                    DataFetchResultCode = result.ResultCode;

                    if (DataFetchResultCode != ResultCodes.Success)
                    {
                        return;
                    }

                    // The session title is shown only when SessionId is positive.
                    ShowSessionTitle = pollDetail.SessionId > 0;
                    SessionTitle = pollDetail.SessionTitle;
                    QuestionType = pollDetail.QuestionType;
                    Question = pollDetail.Question;
                    HasResponded = pollDetail.HasResponded;
                    // The message is built only when the poll was answered and a response date
                    // exists; the date is converted to local time and formatted with the localized
                    // culture.
                    HasRespondedMessage = HasResponded && pollDetail.ResponseDate != null ? string.Format(LocalizedResources.strings.Responded, pollDetail.ResponseDate?.ToLocalTime().ToString("MMM dd, yyyy hh:mm tt", LocalizedResources.strings.Culture)) : null;
                    var response = pollDetail.Response;
                    var listOfCbSelections = new List<bool>();
                    PollOptions.Clear();
                    switch (QuestionType)
                    {
                        case QuestionType.SingleCheckbox:
                            DefaultValue = pollDetail.DefaultValue;
                            CheckedImage = StringHelper.PrependFolderNameToUwpImageName("checked.png");
                            UnCheckedImage = StringHelper.PrependFolderNameToUwpImageName("unchecked.png");

                            // An earlier response takes priority over the default: once answered,
                            // the stored "Yes" or "No" decides, and before that DefaultValue does;
                            // if neither matches, both entries start unselected.
                            var yesSelected = (pollDetail.HasResponded && response == "Yes") || (!pollDetail.HasResponded && DefaultValue == "Yes");
                            var noSelected = (pollDetail.HasResponded && response == "No") || (!pollDetail.HasResponded && DefaultValue == "No");
                            // PollOptions is cleared at the start of each load and then added to.
                            PollOptions.Add(new PollOptionModel { IsSelected = yesSelected, SelectionImageName = yesSelected ? CheckedImage : UnCheckedImage, ListItemText = LocalizedResources.strings.Yes, Index = 0, IsMultiSelect = false });
                            PollOptions.Add(new PollOptionModel { IsSelected = noSelected, SelectionImageName = noSelected ? CheckedImage : UnCheckedImage, ListItemText = LocalizedResources.strings.No, Index = 1, IsMultiSelect = false });
                            break;
                        case QuestionType.MultiselectCheckbox:
                            IncludeOtherOption = pollDetail.IncludeOtherOption;
                            CheckedImage = StringHelper.PrependFolderNameToUwpImageName("checked_checkbox.png");
                            UnCheckedImage = StringHelper.PrependFolderNameToUwpImageName("unchecked_checkbox.png");
                            if (HasResponded)
                            {
                                // Per-item selection flags in the order of pollDetail.Items; there
                                // must be one for every item, or indexing in the loop below throws
                                // and the load is marked failed.
                                listOfCbSelections = pollDetail.IsSelected;
                                OtherValueFromResponse = pollDetail.OtherValue;
                            }

                            break;
                        case QuestionType.Radiobutton:
                            DefaultValue = pollDetail.DefaultValue;
                            IncludeOtherOption = pollDetail.IncludeOtherOption;
                            CheckedImage = StringHelper.PrependFolderNameToUwpImageName("checked.png");
                            UnCheckedImage = StringHelper.PrependFolderNameToUwpImageName("unchecked.png");

                            if (HasResponded)
                            {
                                OtherValueFromResponse = pollDetail.OtherValue;
                            }

                            break;
                    }

                    var counter = 0;
                    var isCheckbox = QuestionType == QuestionType.MultiselectCheckbox;
                    // A SingleCheckbox poll ignores Items because its Yes and No entries were
                    // already added.
                    if (pollDetail.Items != null && pollDetail.Items.Count > 0)
                    {
                        if (QuestionType == QuestionType.MultiselectCheckbox || QuestionType == QuestionType.Radiobutton)
                        {
                            foreach (var item in pollDetail.Items)
                            {
                                // Each item is "name*!*description", and an item without the
                                // separator has no description; for example, "Red*!*Warm colour"
                                // gives "Red" and "Warm colour".
                                var details = item.Split(new[] {"*!*"}, StringSplitOptions.None);
                                var cbn = details[0];
                                string cbd = null;
                                if (details.Length > 1)
                                {
                                    cbd = details[1];
                                }

                                var hasDefaultValue = !string.IsNullOrEmpty(DefaultValue);
                                // Because && binds tighter than ||, a radio entry is selected when
                                // the poll was answered with this name, or when it was not
                                // answered and a non-empty default equals this name; checkbox
                                // entries take their flag from the list.
                                var selected = isCheckbox ? pollDetail.HasResponded && listOfCbSelections != null && listOfCbSelections[counter] : pollDetail.HasResponded && response == cbn || !pollDetail.HasResponded && hasDefaultValue && DefaultValue == cbn;
                                PollOptions.Add(new PollOptionModel { IsSelected = selected, SelectionImageName = selected ? CheckedImage : UnCheckedImage, ListItemText = cbn, ListItemDescription = cbd, IsMultiSelect = isCheckbox, Index = counter });
                                counter++;
                            }
                        }
                    }

                    if (IncludeOtherOption)
                    {
                        // In a multiselect poll the Other entry always starts selected but affects
                        // Response and the submit button only once text is typed; in a radio poll
                        // it is selected when the earlier answer had a non-empty other value, and
                        // its Index follows the last item.
                        var selected = isCheckbox || pollDetail.HasResponded && !string.IsNullOrEmpty(OtherValueFromResponse);
                        PollOptions.Add(new PollOptionModel { IsMultiSelect = isCheckbox, IsSelected = selected, SelectionImageName = selected ? CheckedImage : UnCheckedImage, Index = counter, IsOtherOption = true, OtherValue = OtherValueFromResponse });
                    }
                });

                // Runs after failures too, recomputing from whatever PollOptions holds at that
                // point.
                RefreshSubmitButton();

                if (DataFetchResultCode != ResultCodes.Success)
                {
                    DataFetchFailed = true;
                    GeneralErrorApiResultHandle(DataFetchResultCode);
                }
                else
                {
                    // Copying the handler to a local before the null check prevents an unsubscribe
                    // between the check and the call from causing a null invocation.
                    PollAnswerChoicesChangedEventHandler handler = PollAnswerChoicesChangedEvent;
                    handler?.Invoke();
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
                DataFetchFailed = true;
            }
            finally
            {
                // Both flags are reset on every path, including failures and exceptions.
                IsLoaded = true;
                IsBusy = false;
            }
        }
    }
}
