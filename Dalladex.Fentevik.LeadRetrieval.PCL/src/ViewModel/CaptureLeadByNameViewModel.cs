/*
 * Backs a page where an exhibitor finds event registrants by typed or scanned text and captures
 * them as leads. The constructor returns early with navigation to login or home when no user is
 * signed in or the event isn't loaded. Otherwise it reads the event's registration list, sets up
 * the barcode scanner and commands, and listens to its own PropertyChanged. Each FilterText change
 * reruns ApplyFilter, which fills FilteredRegistrationList and then RegistrationListGrouped.
 * Capturing goes through AddLead, which calls the capture API, reloads lead and registration data,
 * and shows a success message that dismisses itself after ten seconds.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Dalladex.Fentevik.Api.Models;
using Dalladex.Fentevik.Api.Models.LeadRetrieval;
using Dalladex.Fentevik.LeadRetrieval.PCL.Helpers;
using Dalladex.Fentevik.LeadRetrieval.PCL.Helpers.Extensions;
using Xamarin.Forms;
using ZXing;
using ZXing.Mobile;

namespace Dalladex.Fentevik.LeadRetrieval.PCL.ViewModel
{
    // ReSharper disable once ClassNeverInstantiated.Global
    internal class CaptureLeadByNameViewModel : BaseViewModel
    {
        /// <summary>
        /// Parameterless callback signature for CaptureLeadEvent, which AddLead raises at the start
        /// of each call.
        /// </summary>
        public delegate void CaptureLeadEventHandler();
        
        /// <summary>
        /// Exact length a registration code must have. AddLead and GoToLeadDetailsPage reject any
        /// other length before calling the API, so a 7- or 9-character scan never reaches the
        /// server.
        /// </summary>
        private const int RegistrationCodeLen = 8;

        private readonly MobileBarcodeScanner _scanner;
        /// <summary>
        /// Lead returned by the last capture attempt. AddLead sets it to null before calling the
        /// API, so a failed capture leaves CapturedLeadName null.
        /// </summary>
        private LeadDetailsModel _capturedLeadDetails;
        /// <summary>
        /// Code of the last successful capture, used by GoToLeadDetailsCommand. It stays null until
        /// a capture succeeds, and GoToLeadDetailsPage reports a null code as not found.
        /// </summary>
        private string _capturedRegistrationCode;
        private ObservableCollection<RegistrationListModel> _filteredRegistrationList = new ObservableCollection<RegistrationListModel>();
        /// <summary>
        /// Starts empty rather than null, so before any typing the getter returns an empty string
        /// and ApplyFilter shows no results.
        /// </summary>
        private string _filterText = "";
        private Command _closeCaptureSuccessfulMessage;
        private Command _goToLeadDetailsCommand;
        private Command _goToLeadListCommand;
        /// <summary>
        /// Stops the scanner from opening twice while a Scan is awaited. ScanCommand resets it
        /// after the scan returns or throws, and CancelScan resets it too.
        /// </summary>
        private bool _isScanning;
        private int _numberOfCapturedLeads;
        private ObservableCollection<ListViewGroupingClass<string, RegistrationListModel>> _registrationListGrouped = new ObservableCollection<ListViewGroupingClass<string, RegistrationListModel>>();
        private Command _refreshCommand;
        private Command _scanCommand;
        private Command _searchCommand;
        private bool _showCaptureSuccessfulMessage;
        private bool _showIndicator;
        /// <summary>
        /// Event registration list that ApplyFilter searches, or a new empty collection when none
        /// is available; GetData replaces it on each call.
        /// </summary>
        private ObservableCollection<RegistrationListModel> _unfilteredRegistrationList = new ObservableCollection<RegistrationListModel>();

        public event CaptureLeadEventHandler CaptureLeadEvent;

        public CaptureLeadByNameViewModel()
        {
            // make sure user is signed in
            if (!Settings.Instance.IsUserSignedIn())
            {
                // Returning here leaves _scanner and every command unset, so this instance only
                // performs the navigation it starts.
                NavigationService.GoToLogInEmailPage(null);
                return;
            }
            
            // make sure event data is loaded
            if (!SelectedEvent.Instance.IsLoaded())
            {
                NavigationService.GoToHomePage(true);
                return;
            }

            GetData();
            
            NumberOfCapturedLeads = SelectedEvent.Instance.LeadList == null
                ? 0
                : SelectedEvent.Instance.LeadList.Count;

            _scanner = new MobileBarcodeScanner
            {
                CancelButtonText = LocalizedResources.strings.Back,
                TopText = LocalizedResources.strings.BarcodeScanLineOne,
                BottomText = LocalizedResources.strings.BarcodeScanLineTwo
            };

            // setup commands
            ScanCommand = new Command(async () =>
            {
                try
                {
                    // check if already scanning
                    if (_isScanning) return;
                    // Set before awaiting, so a second tap while the camera view is open returns
                    // at the check above instead of starting another scan.
                    _isScanning = true;
                    var result = await _scanner.Scan();
                    _isScanning = false;

                    // make sure a valid scan
                    if (string.IsNullOrEmpty(result?.Text)) return;

                    // user scanned a barcode, use it as the search text
                    FilterText = result.Text;
                    // The scanned text both filters the list, through the FilterText change
                    // handler, and is tried as a registration code. Text that isn't 8 characters
                    // shows the invalid-code error but leaves the filter applied.
                    AddLead(result.Text);
                }
                catch (Exception ex)
                {
                    ex.LogException();
                    // Reset here as well; otherwise a scan that throws would leave the guard set
                    // and block every later scan until CancelScan runs.
                    _isScanning = false;
                }
            });

            SearchCommand = new Command(() =>
            {
                // Writing the trimmed value back stores the text without surrounding spaces. The
                // change handler then reruns the filter, which already reads the trimmed value
                // through the getter.
                try
                {
                    // filter within search text by trimming whitespace
                    FilterText = FilterText?.Trim();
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
                    IsBusy = true;

                    // The inner try lets IsBusy be reset below even when navigation throws.
                    try
                    {
                        // Clearing the filter first empties both result lists through the change
                        // handler before navigating away.
                        FilterText = string.Empty;
                        // nav to lead list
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

            CloseCaptureSuccessfulMessage = new Command(() =>
            {
                try
                {
                    // Closing the message by hand also clears the search text, matching what the
                    // ten-second timeout in AddLead does.
                    FilterText = string.Empty;
                    // turn off success message
                    ShowCaptureSuccessfulMessage = false;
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
                        // turn off success message
                        ShowCaptureSuccessfulMessage = false;
                        // go to details page
                        GoToLeadDetailsPage(_capturedRegistrationCode);
                        // Cleared only after the details page navigation has been attempted.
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

            RefreshCommand = new Command(ExecuteRefreshCommand);

            // The view model subscribes to its own notifications, so any FilterText assignment
            // reruns ApplyFilter, whether it comes from binding, a scan or a command.
            PropertyChanged += PropertyChangedEvent;
        }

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

        public Command RefreshCommand
        {
            get => _refreshCommand;
            set => SetProperty(ref _refreshCommand, value);
        }

        /// <summary>
        /// The setter also raises CapturedLeadName, because that value is derived from this one and
        /// has no setter of its own.
        /// </summary>
        LeadDetailsModel CapturedLeadDetails
        {
            set {
                SetProperty(ref _capturedLeadDetails, value);
                RaisePropertyChange(nameof(CapturedLeadName));
            }
            get => _capturedLeadDetails;
        }

        /// <summary>
        /// Joins first and last name and trims the result, so FirstName "Ana" with an empty
        /// LastName gives "Ana" rather than "Ana ".
        /// </summary>
        public string CapturedLeadName =>
            CapturedLeadDetails == null
                ? null
                : (CapturedLeadDetails.FirstName + " " + CapturedLeadDetails.LastName).Trim();

        /// <summary>
        /// Builds a new Command on each read. The bound parameter is expected to be a
        /// RegistrationListModel; any other value becomes a null code, which AddLead reports as
        /// invalid.
        /// </summary>
        public ICommand CaptureCommand => new Command(e =>
        {
            var registrant = e as RegistrationListModel;
            AddLead(registrant?.RegistrationCode);
        });

        public int NumberOfCapturedLeads
        {
            get => _numberOfCapturedLeads;
            set => SetProperty(ref _numberOfCapturedLeads, value);
        }

        public ObservableCollection<RegistrationListModel> FilteredRegistrationList
        {
            get => _filteredRegistrationList;
            set => SetProperty(ref _filteredRegistrationList, value);
        }

        public ObservableCollection<RegistrationListModel> UnfilteredRegistrationList
        {
            get => _unfilteredRegistrationList;
            set
            {
                // The filter reruns only when SetProperty returns true, so assigning the same
                // collection again does not rebuild the results.
                if (SetProperty(ref _unfilteredRegistrationList, value))
                {
                    ApplyFilter();
                }
            }
        }

        public ObservableCollection<ListViewGroupingClass<string, RegistrationListModel>> RegistrationListGrouped
        {
            get => _registrationListGrouped;
            set => SetProperty(ref _registrationListGrouped, value);
        }

        public bool ShowCaptureSuccessfulMessage
        {
            get => _showCaptureSuccessfulMessage;
            set => SetProperty(ref _showCaptureSuccessfulMessage, value);
        }

        public string PageTitle
        {
            // Reads SelectedEvent.Instance.Event directly, so it relies on the loaded-event check
            // done in the constructor.
            get => SelectedEvent.Instance.Event.ExhibitorName + " : " + SelectedEvent.Instance.Event.EventName;
        }

        public string FilterText
        {
            // Trims on read, so the filter and its length check use the text without surrounding
            // spaces while the stored value keeps what was typed.
            get => _filterText?.Trim();
            set => SetProperty(ref _filterText, value);
        }

        public bool ShowIndicator
        {
            get => _showIndicator;
            set => SetProperty(ref _showIndicator, value);
        }

        /// <summary>
        /// async void, so callers can't await it. Exceptions are logged in the catch block rather
        /// than passed to the caller, and the finally block hides the indicator on every path.
        /// </summary>
        public async void AddLead(string registrationCode)
        {
            // CaptureLeadEvent is raised before validation, so handlers also run for empty or
            // wrong-length codes.
            try
            {
                // invoke callbacks if any exist
                CaptureLeadEvent?.Invoke();
                // make sure it's valid
                if (string.IsNullOrEmpty(registrationCode) || registrationCode.Length != RegistrationCodeLen)
                {
                    ShowErrorMessage(LocalizedResources.strings.InvalidCodeTitle,
                        LocalizedResources.strings.InvalidCodeMessage);
                    return;
                }

                ShowIndicator = true;
                CapturedLeadDetails = null;
                // Returns null after it has already shown its own error message, so this method
                // just stops.
                var lead = AddLeadToExhibitorLeadsList(registrationCode);
                if (lead == null)
                    return;
                CapturedLeadDetails = lead;
                // The lead list is reloaded before the count below reads LeadList.
                SelectedEvent.Instance.LoadLeadList(); // reload
                // update selected registrant to indicate captured
                var selectedRegistrant =
                    SelectedEvent.Instance.RegistrationList.FirstOrDefault(x => x.RegistrationCode == registrationCode);
                // The captured flag is set on the shared event list, and GetData then rebinds the
                // view from that same collection.
                if (selectedRegistrant != null)
                {
                    selectedRegistrant.IsLeadCaptured = true;
                }
                GetData();
                NumberOfCapturedLeads = SelectedEvent.Instance.LeadList == null
                    ? 0
                    : SelectedEvent.Instance.LeadList.Count;
                // Remembered only after a successful capture, for GoToLeadDetailsCommand.
                _capturedRegistrationCode = registrationCode;
                ShowIndicator = false;
                // Task.Delay(10000) waits ten seconds, and its continuation does not run on the UI
                // thread, so the update goes through BeginInvokeOnMainThread. If the message was
                // already closed by a command, the flag is false and the filter is left alone.
                ShowCaptureSuccessfulMessage = true;
                // countdown to dismiss success message
                await Task.Delay(10000).ContinueWith(_ => Device.BeginInvokeOnMainThread(() =>
                {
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
        /// Returns true only when a scan was running and Cancel didn't throw, so the caller knows
        /// whether the scanner handled the request.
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

        /// <summary>
        /// Checks the code length locally, then fetches the details through GetLeadDetailsModel.
        /// That method shows its own error messages, so a null result needs no handling here.
        /// </summary>
        public void GoToLeadDetailsPage(string registrationCode)
        {
            // make sure data is valid
            if (string.IsNullOrEmpty(registrationCode) || registrationCode.Length != RegistrationCodeLen)
            {
                ShowErrorMessage(LocalizedResources.strings.RegistrationNotFoundTitle,
                    LocalizedResources.strings.RegistrationNotFoundMessage);
                return;
            }

            // get lead details
            var leadModel = GetLeadDetailsModel(registrationCode);

            // if we got info, push lead details page
            if (leadModel != null)
            {
                NavigationService.GoToLeadDetailsPage(leadModel);
            }
        }

        /// <summary>
        /// Re-reads the event's registration list and lead count without first clearing the list,
        /// unlike ExecuteRefreshCommand.
        /// </summary>
        public void RebindData()
        {
            GetData();
        }

        /// <summary>
        /// Returns the captured lead's details or null. Every null path shows a message except the
        /// not-loaded check, which returns silently.
        /// </summary>
        private LeadDetailsModel AddLeadToExhibitorLeadsList(string registrationCode)
        {
            try
            {
                ShowIndicator = true;

                // make sure the event data is loaded
                if (!SelectedEvent.Instance.IsLoaded())
                {
                    return null;
                }

                // perform the capture lead API command
                var response = ApiClient.CaptureLead(SelectedEvent.Instance.Event.EventId,
                    SelectedEvent.Instance.Event.ExhibitorId, registrationCode);

                // make sure everything is kosher
                if (response == null || response.ResultCode != ResultCodes.Success)
                {
                    this.ShowApiCommandErrorMessage(response);

                    return null;
                }

                // capture worked so return it
                var leadDetails = response.Data;

                // ReSharper disable once InvertIf
                // make sure it really worked
                if (leadDetails == null)
                {
                    ShowErrorMessage(LocalizedResources.strings.RegistrationNotFoundTitle,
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
        /// Text shorter than 3 characters after trimming clears both result lists instead of
        /// matching. For example, "Jo" shows nothing, while "Joh" matches as a case-insensitive
        /// substring of first name, last name, email or registration code.
        /// </summary>
        private void ApplyFilter()
        {
            if (_unfilteredRegistrationList == null)
            {
                FilteredRegistrationList = new ObservableCollection<RegistrationListModel>();
                return;
            }

            // filter by text if we have access to search text
            if (string.IsNullOrWhiteSpace(FilterText) || FilterText.Length < 3)
            {
                FilteredRegistrationList = new ObservableCollection<RegistrationListModel>();
                RegistrationListGrouped = new ObservableCollection<ListViewGroupingClass<string, RegistrationListModel>>();
                
            }
            else
            {
                FilteredRegistrationList = string.IsNullOrEmpty(FilterText)
                    ? new ObservableCollection<RegistrationListModel>(_unfilteredRegistrationList)
                    : new ObservableCollection<RegistrationListModel>(_unfilteredRegistrationList.Where(x =>
                         x.FirstName.ToLower().Contains(FilterText.ToLower()) ||
                        x.LastName.ToLower().Contains(FilterText.ToLower()) ||
                        x.Email.ToLower().Contains(FilterText.ToLower()) ||
                        x.RegistrationCode.ToLower().Contains(FilterText.ToLower())));
                RaisePropertyChange(nameof(FilteredRegistrationList));

                // The grouping is rebuilt from the new filtered list each time the filter runs.
                GroupRegistrants();
            }
        }

        /// <summary>
        /// Sets the event's registration list to null, then rebuilds the view from whatever
        /// RegistrationList returns afterward. If it is still null, GetData falls back to an empty
        /// list and reports LastFetchResultCode.
        /// </summary>
        private void ExecuteRefreshCommand()
        {
            IsBusy = true;

            // refresh registration data
            SelectedEvent.Instance.RegistrationList = null;
            GetData();

            IsBusy = false;
        }

        private void GetData()
        {
            try
            {
                ShowIndicator = true;

                // Holds the event's own collection rather than a copy, so changes such as
                // IsLeadCaptured made on SelectedEvent.Instance.RegistrationList show here. The
                // setter also triggers ApplyFilter.
                UnfilteredRegistrationList = SelectedEvent.Instance.RegistrationList;
                if (UnfilteredRegistrationList == null)
                {
                    UnfilteredRegistrationList = new ObservableCollection<RegistrationListModel>();

                    // Reports the result code of the event's last fetch through the shared error
                    // handler.
                    GeneralErrorApiResultHandle(SelectedEvent.Instance.LastFetchResultCode, "");
                }

                NumberOfCapturedLeads = SelectedEvent.Instance.LeadList == null
                    ? 0
                    : SelectedEvent.Instance.LeadList.Count;
            }
            catch (Exception ex)
            {
                ex.LogException();
                UnfilteredRegistrationList = new ObservableCollection<RegistrationListModel>();
                SelectedEvent.Instance.RegistrationList = null;
                ShowGeneralErrorMessage();
            }
            finally
            {
                ShowIndicator = false;
            }
        }

        /// <summary>
        /// Returns the lead details or null. Unlike AddLeadToExhibitorLeadsList, a success response
        /// with no Data shows the not-found message and then returns that null.
        /// </summary>
        private LeadDetailsModel GetLeadDetailsModel(string registrationCode)
        {
            try
            {
                ShowIndicator = true;

                // make sure the event data is loaded
                if (!SelectedEvent.Instance.IsLoaded())
                {
                    return null;
                }

                // perform the get lead details API command
                var response = ApiClient.GetLeadDetails(0, registrationCode);

                // make sure everything is kosher
                if (response == null || response.ResultCode != ResultCodes.Success)
                {
                    this.ShowApiCommandErrorMessage(response);
                    return null;
                }

                var lead = response.Data;

                // ReSharper disable once InvertIf
                if (lead == null)
                {
                    ShowErrorMessage(LocalizedResources.strings.RegistrationNotFoundTitle,
                        LocalizedResources.strings.RegistrationNotFoundMessage);
                }

                return lead;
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

        private void GroupRegistrants()
        {
            if (FilteredRegistrationList == null)
            {
                RegistrationListGrouped = new ObservableCollection<ListViewGroupingClass<string, RegistrationListModel>>();
                return;
            }

            // Sorting by FirstName before grouping keeps each group's members in first-name order.
            // LINQ grouping preserves source order, so groups appear in the order their GroupLabel
            // first occurs in the sorted sequence.
            var sortedRegistrants = from registrant in FilteredRegistrationList
                orderby registrant.FirstName
                group registrant by registrant.GroupLabel
                into registrantGroup
                select new ListViewGroupingClass<string, RegistrationListModel>(registrantGroup.Key, registrantGroup);

            RegistrationListGrouped = new ObservableCollection<ListViewGroupingClass<string, RegistrationListModel>>(sortedRegistrants);
        }

        private void PropertyChangedEvent(object sender, PropertyChangedEventArgs args)
        {
            try
            {
                // Only FilterText changes trigger filtering, and they are skipped while
                // FilteredRegistrationList is null.
                if (FilteredRegistrationList == null || !args.PropertyName.Equals("FilterText")) return;
                ApplyFilter();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
