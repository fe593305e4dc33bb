/*
 * Loads one event survey from the guide API, shows its fields as bindable properties, checks the
 * user's answers locally and posts them back. GetData fetches on a background task, fills the
 * title, response state and SurveyForm, then raises SurveyFormChangedEvent so the view can build
 * the form. SubmitSurveyCommand first runs IsSurveyFormValid, which writes error flags and
 * messages into the form elements themselves and returns the first failing element, so the view
 * can scroll to it through ScrollToElementEvent. DataFetchResultCode holds the outcome of the
 * latest fetch or submit, and both flows read it after their background task to choose between
 * success and error handling. After an accepted submit, the command clears the cached survey list,
 * shows a confirmation for two seconds and pops the page.
 */
using Dalladex.Fentevik.Api.Models;
using Dalladex.Fentevik.Api.Models.Common.FormElements;
using Dalladex.Fentevik.Api.Models.Guide;
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.LocalizedResources;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Shared;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Surveys
{
    public class SurveyDetailViewModel : BaseViewModel
    {
        /// <summary>
        /// Character limits checked by IsSurveyFormValid. Short text and radio-button "other"
        /// answers allow 255 characters, long text allows 4000, and multi-select "other" answers
        /// allow 2000. A value of exactly the limit passes; one more character fails.
        /// </summary>
        private const int MaxLengthShortText = 255;
        private const int MaxLengthLongText = 4000;
        private const int MaxLengthMultiSelectText = 2000;

        private string _surveyName;
        private ObservableCollection<MobileFormElements> _surveyForm;
        private bool _showSessionTitle;
        private string _sessionTitle;
        private bool _submitButtonEnabled;
        private bool _hasResponded;
        private string _hasRespondedMessage;
        private string _submitFailedMessage;
        private bool _dataFetchFailed;
        private ResultCodes _dataFetchResultCode;
        private bool _showActionSuccessfulMessage;

        /// <summary>
        /// Set only by the parameterized constructor. With the parameterless constructor it stays
        /// 0, and GetData and submit pass that 0 to the API.
        /// </summary>
        private int SurveyId { get; }
        /// <summary>
        /// Raised only when validation fails. It carries the Id of the first invalid element in
        /// form order. The value is null when SurveyForm itself is null, because IsSurveyFormValid
        /// returns false before it assigns an Id.
        /// </summary>
        public event EventHandler<EventArgs<Guid?>> ScrollToElementEvent;
        public delegate void SurveyFormChangedEventHandler();
        /// <summary>
        /// Raised only at the end of a successful GetData, after SurveyForm has been replaced.
        /// </summary>
        public event SurveyFormChangedEventHandler SurveyFormChangedEvent;

        public string SurveyName
        {
            get => _surveyName;
            set
            {
                _surveyName = value;
                RaisePropertyChange();
            }
        }

        public ObservableCollection<MobileFormElements> SurveyForm
        {
            get => _surveyForm;
            set
            {
                _surveyForm = value;
                RaisePropertyChange();
            }
        }

        public bool ShowSessionTitle
        {
            get => _showSessionTitle;
            set
            {
                _showSessionTitle = value;
                RaisePropertyChange();
            }
        }

        public string SessionTitle
        {
            get => _sessionTitle;
            set
            {
                _sessionTitle = value;
                RaisePropertyChange();
            }
        }

        public bool SubmitButtonEnabled
        {
            get => _submitButtonEnabled;
            set
            {
                _submitButtonEnabled = value;
                RaisePropertyChange();
            }
        }

        /// <summary>
        /// Always disables the button. It is called after every fetch, whether the fetch succeeded
        /// or failed. Any exception thrown by property-change handlers is logged and not rethrown.
        /// </summary>
        public void RefreshSubmitButton()
        {
            try
            {
                SubmitButtonEnabled = false;
            }
            catch (Exception exception)
            {
                exception.LogException();
            }
        }

        public bool HasResponded
        {
            get => _hasResponded;
            set
            {
                _hasResponded = value;
                RaisePropertyChange();
            }
        }

        public string HasRespondedMessage
        {
            get => _hasRespondedMessage;
            set
            {
                _hasRespondedMessage = value;
                RaisePropertyChange();
            }
        }

        public string SubmitFailedMessage
        {
            get => _submitFailedMessage;
            set
            {
                _submitFailedMessage = value;
                RaisePropertyChange();
            }
        }

        public bool DataFetchFailed
        {
            get => _dataFetchFailed;
            set
            {
                _dataFetchFailed = value;
                RaisePropertyChange();
            }
        }

        /// <summary>
        /// Written inside the background tasks of both GetData and the submit command. The code
        /// that runs after each await reads it back to decide which path to take.
        /// </summary>
        public ResultCodes DataFetchResultCode
        {
            get => _dataFetchResultCode;
            set
            {
                _dataFetchResultCode = value;
                RaisePropertyChange();
            }
        }

        public Command SubmitSurveyCommand { get; set; }

        public bool ShowActionSuccessfulMessage
        {
            get => _showActionSuccessfulMessage;
            set
            {
                _showActionSuccessfulMessage = value;
                RaisePropertyChange();
            }
        }

        /// <summary>
        /// Leaves SurveyId at 0 and SubmitSurveyCommand at null.
        /// </summary>
        public SurveyDetailViewModel()
        {
        }

        /// <summary>
        /// When no selected event is loaded, this navigates to the root page and returns before
        /// SurveyId or the command is assigned. SubmitSurveyCommand is then null.
        /// </summary>
        public SurveyDetailViewModel(int eventId, int surveyId)
        {
            if (!SelectedEventHelper.Instance.IsLoaded())
            {
                NavigationService.GoToRootPage();
                return;
            }

            SurveyId = surveyId;

            SubmitSurveyCommand = new Command(async () =>
            {
                // Clears the inline failure text from an earlier attempt before this attempt
                // starts.
                SubmitFailedMessage = string.Empty;
                try
                {
                    // Validation runs before IsBusy is set. A form that fails validation therefore
                    // never shows the busy state; the view is only asked to scroll to the error.
                    if (!IsSurveyFormValid(out var firstElementIdWithError))
                    {
                        ScrollToElementEvent?.Invoke(this, new EventArgs<Guid?>(firstElementIdWithError));
                        return;
                    }

                    IsBusy = true;

                    // Captured by the lambda below. It is filled on the background task and read
                    // after the await. It stays empty on success, on a connection error and when
                    // the server sends no text.
                    var errorMessage = "";                    
                    await Task.Run(() =>
                    {
                        var result = GuideApiClient.SubmitEventSurveyResponse(SurveyId, SurveyForm);
                        // A null result and an explicit ConnectionError are handled the same way.
                        // errorMessage stays empty, so the code below passes ConnectionError to
                        // GeneralErrorApiResultHandle.
                        if (result == null || result.ResultCode == ResultCodes.ConnectionError)
                        {
                            DataFetchResultCode = ResultCodes.ConnectionError;
                            return;
                        }

                        var success = result.Data;
                        DataFetchResultCode = result.ResultCode;
                        // On success errorMessage stays empty, and the check after the Task.Run
                        // relies on DataFetchResultCode alone; a false flag with a successful code
                        // is reported as a general error.
                        if (success) return;
                        if (DataFetchResultCode == ResultCodes.Success) DataFetchResultCode = ResultCodes.GeneralError;

                        // Server text is kept only when it is non-empty. Without it, the generic
                        // handler for the result code is used instead.
                        if (!string.IsNullOrEmpty(result.ErrorMessage))
                            errorMessage = result.ErrorMessage;
                    });

                    // Worked case: the server returns code Success with Data false and no message.
                    // The code becomes GeneralError, errorMessage stays empty, and
                    // GeneralErrorApiResultHandle(GeneralError) runs.
                    if (DataFetchResultCode != ResultCodes.Success)
                    {
                        IsBusy = false;
                        if (string.IsNullOrEmpty(errorMessage))
                            GeneralErrorApiResultHandle(DataFetchResultCode);
                        else
                        {
                            // A message longer than 40 characters opens an alert dialog; a message
                            // of 40 characters or fewer is shown inline through
                            // SubmitFailedMessage. For example, a 41-character message goes to the
                            // alert and a 12-character message appears inline.
                            if (errorMessage.Length > 40)
                                ShowErrorMessage(strings.Alert, errorMessage);
                            else 
                                SubmitFailedMessage = errorMessage;
                        }
                            
                        return;
                    }

                    // Nulls the survey list held by the shared SelectedEventHelper. This happens
                    // only on this success path; no failure path touches it.
                    SelectedEventHelper.Instance.SurveyList = null;

                    IsBusy = false;
                    ShowActionSuccessfulMessage = true;
                    // Waits 2000 ms, then hides the confirmation through BeginInvokeOnMainThread.
                    // The PopAsync below therefore comes after the delay.
                    await Task.Delay(2000).ContinueWith(_ => Device.BeginInvokeOnMainThread(() => { ShowActionSuccessfulMessage = false; }));
                    // The cast requires MainPage to be a FlyoutPage; any other page type throws
                    // here, and the catch below logs the exception.
                    await ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PopAsync();
                }
                catch (Exception exception)
                {
                    // Exceptions from validation, the API call or navigation end the command here
                    // and are only logged.
                    exception.LogException();
                }
            });
        }        

        /// <summary>
        /// Because the method is async void, callers cannot await it. Every exception is caught
        /// inside, and the finally block marks the view model as loaded on every path.
        /// </summary>
        public async void GetData()
        {
            try
            {
                IsBusy = true;
                // Reset before each fetch so that a retry clears an earlier failure state.
                DataFetchFailed = false;

                await Task.Run(() =>
                {
                    var result = GuideApiClient.GetEventSurveyDetail(SurveyId);
                    // A null result and ConnectionError both leave DataFetchResultCode as
                    // ConnectionError, and the code after the await reports that code.
                    if (result == null || result.ResultCode == ResultCodes.ConnectionError)
                    {
                        DataFetchResultCode = ResultCodes.ConnectionError;
                        return;
                    }

                    var eventSurvey = result.Data;
                    DataFetchResultCode = result.ResultCode;
                    // On any code other than Success, the display properties below keep their
                    // previous values.
                    if (DataFetchResultCode != ResultCodes.Success) return;
                    
                    ShowSessionTitle = !string.IsNullOrEmpty(eventSurvey.SessionTitle);
                    SessionTitle = eventSurvey.SessionTitle;
                    HasResponded = eventSurvey.HasResponded;
                    // Null when there is no response. Otherwise the response date is converted to
                    // local time and formatted with strings.Culture in a 12-hour pattern with an
                    // AM/PM marker, then placed into the localized Responded text.
                    HasRespondedMessage = HasResponded ? string.Format(strings.Responded, eventSurvey.ResponseDate.ToLocalTime().ToString("MMM dd, yyyy hh:mm tt", strings.Culture)) : null;
                    SurveyName = eventSurvey.SurveyName;
                    // Assigned last. These element objects are the ones IsSurveyFormValid later
                    // marks with errors and the submit command posts.
                    SurveyForm = eventSurvey.SurveyForm;
                });

                // Runs before the success check, so it also runs after a failed fetch.
                RefreshSubmitButton();

                if (DataFetchResultCode != ResultCodes.Success)
                {
                    DataFetchFailed = true;
                    GeneralErrorApiResultHandle(DataFetchResultCode);
                    return;
                }

                SurveyFormChangedEvent?.Invoke();
            }
            catch (Exception exception)
            {
                exception.LogException();
                DataFetchFailed = true;
            }
            finally
            {
                // Runs on success, on an API failure and on an exception, so the busy state never
                // stays set after a fetch.
                IsLoaded = true;
                IsBusy = false;
            }
        }

        /// <summary>
        /// Checks every element and does not stop at the first error, so all invalid fields get
        /// marked. It clears each element's earlier error before checking it. It returns false when
        /// SurveyForm is null and true for an empty form. firstElementIdWithError holds the first
        /// invalid element in collection order.
        /// </summary>
        private bool IsSurveyFormValid(out Guid? firstElementIdWithError)
        {
            firstElementIdWithError = null;

            try
            {
                if (SurveyForm == null)
                    return false;

                var foundError = false;

                foreach (var formElement in SurveyForm)
                {
                    switch (formElement.ElementType)
                    {
                        case MobileFormElementType.ShortText:
                            var shortTextFormElement = formElement.MobileShortTextFormElement;
                            // Clears the result of an earlier validation, so a field the user has
                            // corrected no longer shows its old message.
                            shortTextFormElement.HasValidationErrors = false;
                            shortTextFormElement.ValidationErrors = null;

                            // The required check comes first, and the length check sits in the
                            // else branch. A blank required field gets only the required message.
                            // A null value on an optional field passes, because the lifted
                            // comparison null > 255 is false. A value of 256 characters gets
                            // ShortTextErrorMessage.
                            if (shortTextFormElement.IsRequired && string.IsNullOrWhiteSpace(shortTextFormElement.Value))
                            {
                                foundError = true;
                                shortTextFormElement.HasValidationErrors = true;
                                shortTextFormElement.ValidationErrors = strings.RequiredField;
                            }
                            else if (shortTextFormElement.Value?.Length > MaxLengthShortText)
                            {
                                foundError = true;
                                shortTextFormElement.HasValidationErrors = true;
                                shortTextFormElement.ValidationErrors = strings.ShortTextErrorMessage;
                            }

                            // Only the first invalid element is recorded; later errors leave the
                            // Id unchanged.
                            if (shortTextFormElement.HasValidationErrors && !firstElementIdWithError.HasValue)
                                firstElementIdWithError = shortTextFormElement.Id;

                            break;

                        case MobileFormElementType.LongText:
                            var longTextFormElement = formElement.MobileLongTextFormElement;
                            longTextFormElement.HasValidationErrors = false;
                            longTextFormElement.ValidationErrors = null;

                            // Same rules as short text, with the 4000-character limit and
                            // LongTextErrorMessage.
                            if (longTextFormElement.IsRequired && string.IsNullOrWhiteSpace(longTextFormElement.Value))
                            {
                                foundError = true;
                                longTextFormElement.HasValidationErrors = true;
                                longTextFormElement.ValidationErrors = strings.RequiredField;
                            }
                            else if (longTextFormElement.Value?.Length > MaxLengthLongText)
                            {
                                foundError = true;
                                longTextFormElement.HasValidationErrors = true;
                                longTextFormElement.ValidationErrors = strings.LongTextErrorMessage;
                            }

                            if (longTextFormElement.HasValidationErrors && !firstElementIdWithError.HasValue)
                                firstElementIdWithError = longTextFormElement.Id;

                            break;

                        // Drop-down lists are checked only for a required, non-blank Value. They
                        // have no length limit.
                        case MobileFormElementType.DropDownList:
                            var dropDownListFormElement = formElement.MobileDropDownListFormElement;
                            dropDownListFormElement.HasValidationErrors = false;
                            dropDownListFormElement.ValidationErrors = null;

                            if (dropDownListFormElement.IsRequired && string.IsNullOrWhiteSpace(dropDownListFormElement.Value))
                            {
                                foundError = true;
                                dropDownListFormElement.HasValidationErrors = true;
                                dropDownListFormElement.ValidationErrors = strings.RequiredField;
                            }

                            if (dropDownListFormElement.HasValidationErrors && !firstElementIdWithError.HasValue)
                                firstElementIdWithError = dropDownListFormElement.Id;

                            break;

                        case MobileFormElementType.SingleCheckbox:
                            var singleCheckboxFormElement = formElement.MobileSingleCheckboxFormElement;
                            singleCheckboxFormElement.HasValidationErrors = false;
                            singleCheckboxFormElement.ValidationErrors = null;

                            // The checkbox state is read as a string. A required checkbox fails
                            // when Value is null, empty or whitespace.
                            if (singleCheckboxFormElement.IsRequired && string.IsNullOrWhiteSpace(singleCheckboxFormElement.Value))
                            {
                                foundError = true;
                                singleCheckboxFormElement.HasValidationErrors = true;
                                singleCheckboxFormElement.ValidationErrors = strings.RequiredField;
                            }

                            if (singleCheckboxFormElement.HasValidationErrors && !firstElementIdWithError.HasValue)
                                firstElementIdWithError = singleCheckboxFormElement.Id;

                            break;

                        case MobileFormElementType.MultiSelectCheckbox:
                            var multiSelectCheckboxFormElement = formElement.MobileMultiSelectCheckboxFormElement;
                            multiSelectCheckboxFormElement.HasValidationErrors = false;
                            multiSelectCheckboxFormElement.ValidationErrors = null;

                            if (multiSelectCheckboxFormElement.IsRequired && string.IsNullOrWhiteSpace(multiSelectCheckboxFormElement.Value))
                            {
                                foundError = true;
                                multiSelectCheckboxFormElement.HasValidationErrors = true;
                                multiSelectCheckboxFormElement.ValidationErrors = strings.RequiredField;
                            }
                            else if (multiSelectCheckboxFormElement.IncludeOtherOption)
                            {
                                if (multiSelectCheckboxFormElement.OtherValue?.Length > MaxLengthMultiSelectText)
                                {
                                    foundError = true;
                                    multiSelectCheckboxFormElement.HasValidationErrors = true;
                                    multiSelectCheckboxFormElement.ValidationErrors = strings.MultiSelectTextErrorMessage;
                                }
                            }

                            if (multiSelectCheckboxFormElement.HasValidationErrors && !firstElementIdWithError.HasValue)
                                firstElementIdWithError = multiSelectCheckboxFormElement.Id;

                            break;

                        case MobileFormElementType.RadioButton:
                            var radioButtonFormElement = formElement.MobileRadioButtonFormElement;
                            radioButtonFormElement.HasValidationErrors = false;
                            radioButtonFormElement.ValidationErrors = null;

                            if (radioButtonFormElement.IsRequired && string.IsNullOrWhiteSpace(radioButtonFormElement.Value))
                            {
                                foundError = true;
                                radioButtonFormElement.HasValidationErrors = true;
                                radioButtonFormElement.ValidationErrors = strings.RequiredField;
                            }
                            else
                            {
                                // Radio buttons use the 255-character short-text limit and
                                // ShortTextErrorMessage for their "other" text.
                                if (radioButtonFormElement.IncludeOtherOption)
                                {
                                    if (radioButtonFormElement.OtherValue?.Length > MaxLengthShortText)
                                    {
                                        foundError = true;
                                        radioButtonFormElement.HasValidationErrors = true;
                                        radioButtonFormElement.ValidationErrors = strings.ShortTextErrorMessage;
                                    }
                                }
                            }

                            if (radioButtonFormElement.HasValidationErrors && !firstElementIdWithError.HasValue)
                                firstElementIdWithError = radioButtonFormElement.Id;
                            break;

                        // Display-only elements have nothing to check. Any element type not named
                        // in this switch is also skipped.
                        case MobileFormElementType.Heading:
                        case MobileFormElementType.Paragraph:
                        case MobileFormElementType.DividingRule:
                            break;
                    }
                }

                // foundError is set by any failing element.
                return !foundError;
            }
            catch (Exception exception)
            {
                // A missing type-specific element, for example a ShortText entry with a null
                // MobileShortTextFormElement, throws here. It is logged and counted as invalid.
                // firstElementIdWithError keeps any Id recorded before the throw.
                exception.LogException();
                return false;
            }
        }
    }
}
