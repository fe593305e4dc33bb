/*
 * Drives the lead capture screen. A registration code is typed or scanned into FilterText, checked
 * for length, and sent to the API to capture it as a lead for the selected event and exhibitor.
 * The result fills in the captured lead name, the lead count and a success message that hides
 * itself after ten seconds. The constructor first sends the user to the login or home page if no
 * user is signed in or no event is loaded; otherwise it builds the scanner and the commands the
 * page binds to. FilterText is shared by the search, scan, details and close commands, and
 * _isScanning is shared by ScanCommand and CancelScan.
 */
using System;
using Dalladex.Fentevik.Api.Models;
using Dalladex.Fentevik.Api.Models.LeadRetrieval;
using Dalladex.Fentevik.LeadRetrieval.PCL.Helpers;
using Dalladex.Fentevik.LeadRetrieval.PCL.Helpers.Extensions;
using Xamarin.Forms;
using ZXing;
using ZXing.Mobile;

namespace Dalladex.Fentevik.LeadRetrieval.PCL.ViewModel
{
    public class CaptureLeadViewModel : BaseViewModel
    {
        #region Private fields

        /// <summary>
        /// AddLead and GoToLeadDetailsPage both reject any code whose length differs from this
        /// before calling the API, so a 7- or 9-character code never reaches the server.
        /// </summary>
        private const int RegistrationCodeLen = 8;
        private readonly MobileBarcodeScanner _scanner;
        private LeadDetailsModel _capturedLeadDetails;
        private Command _closeCaptureSuccessfulMessage;
        private Command _goToLeadDetailsCommand;
        private Command _goToLeadListCommand;
        /// <summary>
        /// True while the scanner is open. ScanCommand ignores taps while it is set, and CancelScan
        /// only cancels when it is set.
        /// </summary>
        private bool _isScanning;
        private int _numberOfCapturedLeads;
        private Command _scanCommand;
        private Command _searchCommand;
        private bool _showCaptureSuccessfulMessage;
        private bool _showIndicator;

        #endregion

        #region Public methods

        public CaptureLeadViewModel()
        {
            // Each early return leaves _scanner and all the commands unset (null), so nothing on
            // this page can scan or search.
            if (!Helpers.Settings.Instance.IsUserSignedIn())
            {
                NavigationService.GoToLogInEmailPage();
                return;
            }

            if (!Helpers.SelectedEvent.Instance.IsLoaded())
            {
                NavigationService.GoToHomePage(true);
                return;
            }

            // Starts the count from the lead list already held for the event; a null list counts
            // as zero.
            NumberOfCapturedLeads = Helpers.SelectedEvent.Instance.LeadList?.Count ?? 0;
            _scanner = new MobileBarcodeScanner
            {
                CancelButtonText = LocalizedResources.strings.Back,
                TopText = LocalizedResources.strings.BarcodeScanLineOne,
                BottomText = LocalizedResources.strings.BarcodeScanLineTwo
            };

            ScanCommand = new Command(async () =>
            {
                try
                {
                    // Stops a second tap from opening another scanner on top of the one already
                    // running.
                    if (_isScanning) return;

                    _isScanning = true;
                    var scanResult = await _scanner.Scan();
                    // Reset only once Scan completes; if Scan throws, the catch below resets it
                    // instead.
                    _isScanning = false;
                    // A null result or empty text means no code was read, so there is nothing to
                    // capture.
                    if (string.IsNullOrEmpty(scanResult?.Text)) return;

                    // Keeps the scanned code in FilterText so GoToLeadDetailsCommand can open the
                    // details for it afterwards.
                    FilterText = scanResult.Text;
                    AddLead(scanResult.Text);
                }
                catch (Exception ex)
                {
                    ex.LogException();
                    _isScanning = false;
                }
            });

            SearchCommand = new Command(() =>
            {
                try
                {
                    // Trimming comes before the length check, so " ABCDEFGH " becomes an
                    // 8-character code and passes. A null FilterText stays null, and AddLead then
                    // reports an invalid code.
                    FilterText = FilterText?.Trim();
                    AddLead(FilterText);
                }
                catch (Exception ex)
                {
                    ex.LogException();
                }
            });

            GoToLeadListCommand = new Command(() =>
            {
                try
                {
                    // The inner try keeps an exception from navigation from skipping the reset of
                    // IsBusy below.
                    IsBusy = true;
                    try
                    {
                        FilterText = string.Empty;
                        NavigationService.GoToLeadListPage();
                    }
                    catch (Exception ex)
                    {
                        ex.LogException();
                    }

                    IsBusy = false;
                }
                catch (Exception ex)
                {
                    ex.LogException();
                }
            });

            GoToLeadDetailsCommand = new Command(() =>
            {
                try
                {
                    IsBusy = true;
                    try
                    {
                        // The message is hidden first, and FilterText is cleared only after the
                        // lookup, because GoToLeadDetailsPage reads the code from it.
                        ShowCaptureSuccessfulMessage = false;
                        GoToLeadDetailsPage(FilterText);
                        FilterText = string.Empty;
                    }
                    catch (Exception ex)
                    {
                        ex.LogException();
                    }

                    IsBusy = false;
                }
                catch (Exception ex)
                {
                    ex.LogException();
                }
            });

            CloseCaptureSuccessfulMessage = new Command(() =>
            {
                try
                {
                    FilterText = string.Empty;
                    ShowCaptureSuccessfulMessage = false;
                }
                catch (Exception ex)
                {
                    ex.LogException();
                }
            });

            FilterText = string.Empty;
            ShowCaptureSuccessfulMessage = false;
        }

        #endregion

        #region Public properties

        public Command ScanCommand
        {
            get => _scanCommand;
            set => SetProperty(ref _scanCommand, value);
        }

        public Command SearchCommand
        {
            get => _searchCommand;
            set => SetProperty(ref _searchCommand, value);
        }

        public Command GoToLeadListCommand
        {
            get => _goToLeadListCommand;
            set => SetProperty(ref _goToLeadListCommand, value);
        }

        public Command GoToLeadDetailsCommand
        {
            get => _goToLeadDetailsCommand;
            set => SetProperty(ref _goToLeadDetailsCommand, value);
        }

        public Command CloseCaptureSuccessfulMessage
        {
            get => _closeCaptureSuccessfulMessage;
            set => SetProperty(ref _closeCaptureSuccessfulMessage, value);
        }

        /// <summary>
        /// Private, and its setter also raises a change for CapturedLeadName, because that name is
        /// computed from these details rather than stored.
        /// </summary>
        LeadDetailsModel CapturedLeadDetails
        {
            get => _capturedLeadDetails;
            set
            {
                SetProperty(ref _capturedLeadDetails, value);
                RaisePropertyChange(nameof(CapturedLeadName));
            }
        }

        /// <summary>
        /// FirstName "Ana" with an empty LastName gives "Ana " and trims to "Ana". Null details
        /// give null.
        /// </summary>
        public string CapturedLeadName =>
            (CapturedLeadDetails == null ? null : $"{CapturedLeadDetails.FirstName} {CapturedLeadDetails.LastName}")?.Trim();

        public int NumberOfCapturedLeads
        {
            get => _numberOfCapturedLeads;
            set => SetProperty(ref _numberOfCapturedLeads, value);
        }

        public bool ShowCaptureSuccessfulMessage
        {
            get => _showCaptureSuccessfulMessage;
            set => SetProperty(ref _showCaptureSuccessfulMessage, value);
        }

        public string PageTitle
        {
            // Reads the selected event on every get and joins the exhibitor name and event name
            // with " : ".
            get => $"{Helpers.SelectedEvent.Instance.Event.ExhibitorName} : {Helpers.SelectedEvent.Instance.Event.EventName}";
        }

        private string _filterText = "";
        /// <summary>
        /// user input ... in this case it is the registration code
        /// </summary>
        public string FilterText
        {
            get => _filterText;
            set => SetProperty(ref _filterText, value);
        }

        public bool ShowIndicator
        {
            get => _showIndicator;
            set => SetProperty(ref _showIndicator, value);
        }

        /// <summary>
        /// Returns true only when a scan was open and Cancel returned without throwing. It returns
        /// false when no scan is open or when Cancel throws.
        /// </summary>
        public bool CancelScan()
        {
            try
            {
                if (!_isScanning) return false;

                _scanner.Cancel();
                _isScanning = false;
                return true;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return false;
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Because this is async void, callers cannot wait for it to finish; every exception is
        /// caught and logged here. It validates the code, captures the lead, reloads the lead list,
        /// updates the count and shows the success message.
        /// </summary>
        private async void AddLead(string confirmationCode)
        {
            try
            {
                // regcode always 8 characters
                if (string.IsNullOrEmpty(confirmationCode) || confirmationCode.Length != RegistrationCodeLen)
                {
                    ShowErrorMessage(LocalizedResources.strings.InvalidCodeTitle, LocalizedResources.strings.InvalidCodeMessage);
                    return;
                }

                ShowIndicator = true;

                // Clears the previous lead so CapturedLeadName is null while this capture runs and
                // stays null if it fails.
                CapturedLeadDetails = null;
                var exhibitorLeadsAdded = AddLeadToExhibitorLeadsList(confirmationCode);
                // A null result means AddLeadToExhibitorLeadsList has already shown the error, so
                // nothing more is reported here.
                if (exhibitorLeadsAdded == null) return;
                CapturedLeadDetails = exhibitorLeadsAdded;
                // Reloads the list so the count below includes the lead just captured.
                Helpers.SelectedEvent.Instance.LoadLeadList();
                NumberOfCapturedLeads = Helpers.SelectedEvent.Instance.LeadList?.Count ?? 0;
                ShowIndicator = false;
                ShowCaptureSuccessfulMessage = true;
                // After 10000 ms the continuation is posted to the main thread, because the
                // delay's continuation may run on a pool thread while these properties are bound
                // to the UI.
                await System.Threading.Tasks.Task.Delay(10000)
                    .ContinueWith(_ => Device.BeginInvokeOnMainThread(() =>
                    {
                        // If the message was already closed, either by the close command or by
                        // opening the details, FilterText is left as the user now has it.
                        if (!ShowCaptureSuccessfulMessage) return;

                        FilterText = string.Empty;
                        ShowCaptureSuccessfulMessage = false;
                    }));
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            finally
            {
                ShowIndicator = false;
            }
        }

        /// <summary>
        /// Captures the lead for the loaded event and exhibitor. It returns the lead's details, or
        /// null after showing an error message. When no event is loaded it returns null without any
        /// message.
        /// </summary>
        private LeadDetailsModel AddLeadToExhibitorLeadsList(string registrationCode)
        {
            try
            {
                ShowIndicator = true;

                if (!Helpers.SelectedEvent.Instance.IsLoaded()) return null;

                ApiCommandResult<LeadDetailsModel> result = Helpers.ApiClient.CaptureLead(
                    Helpers.SelectedEvent.Instance.Event.EventId,
                    Helpers.SelectedEvent.Instance.Event.ExhibitorId,
                    registrationCode);

                // Covers both a missing result and a failing result code;
                // ShowApiCommandErrorMessage receives the result even when it is null.
                if (result == null || result.ResultCode != ResultCodes.Success)
                {
                    ShowApiCommandErrorMessage(result);
                    return null;
                }

                var leadDetails = result.Data;
                // A successful call can still carry no data, which is reported as a registration
                // not found.
                if (leadDetails == null)
                {
                    ShowErrorMessage(
                        LocalizedResources.strings.RegistrationNotFoundTitle,
                        LocalizedResources.strings.RegistrationNotFoundMessage);
                    return null;
                }

                return leadDetails;
            }
            catch (Exception ex)
            {
                ex.LogException();
                ShowGeneralErrorMessage();
                return null;
            }
            finally
            {
                ShowIndicator = false;
            }
        }

        /// <summary>
        /// Fetches lead details without capturing the lead. Unlike AddLeadToExhibitorLeadsList, it
        /// falls through to the return when the data is null, which still yields null after the
        /// not-found message.
        /// </summary>
        private LeadDetailsModel GetLeadDetailsModel(string registrationCode)
        {
            try
            {
                ShowIndicator = true;

                if (!Helpers.SelectedEvent.Instance.IsLoaded()) return null;

                ApiCommandResult<LeadDetailsModel> result = Helpers.ApiClient.GetLeadDetails(0, registrationCode);
                if (result == null || result.ResultCode != ResultCodes.Success)
                {
                    ShowApiCommandErrorMessage(result);
                    return null;
                }

                var leadDetails = result.Data;
                if (leadDetails == null)
                {
                    ShowErrorMessage(
                        LocalizedResources.strings.RegistrationNotFoundTitle,
                        LocalizedResources.strings.RegistrationNotFoundMessage);
                }

                return leadDetails;
            }
            catch (Exception ex)
            {
                ex.LogException();
                ShowGeneralErrorMessage();
                return null;
            }
            finally
            {
                ShowIndicator = false;
            }
        }

        /// <summary>
        /// Navigates only when the lookup returns details. An invalid length is reported with the
        /// not-found messages, not the invalid-code messages that AddLead uses.
        /// </summary>
        private void GoToLeadDetailsPage(string registrationCode)
        {
            try
            {
                // regcode always 8 characters
                if (string.IsNullOrEmpty(registrationCode) || registrationCode.Length != RegistrationCodeLen)
                {
                    ShowErrorMessage(LocalizedResources.strings.RegistrationNotFoundTitle, LocalizedResources.strings.RegistrationNotFoundMessage);
                    return;
                }

                LeadDetailsModel attendeeInfo = GetLeadDetailsModel(registrationCode);
                if (attendeeInfo != null)
                {
                    NavigationService.GoToLeadDetailsPage(attendeeInfo);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
                ShowGeneralErrorMessage();
            }
        }

        #endregion
    }
}
