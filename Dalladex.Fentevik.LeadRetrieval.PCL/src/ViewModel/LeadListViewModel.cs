/*
 * Shows the selected event's leads as a searchable, grouped list. GetData copies SelectedEvent's
 * cached list into UnfilteredLeadsList. Its setter runs ApplyFilter, which builds
 * FilteredLeadsList from FilterText, and GroupLeads then turns that into LeadsGrouped for display.
 * Changes to FilterText reach ApplyFilter through the view model's own PropertyChanged
 * subscription. Export opens the export page only when leads exist, and GetLeadDetailsModel
 * fetches one lead's full record for the details page.
 */
using Dalladex.Fentevik.Api.Models;
using Dalladex.Fentevik.Api.Models.LeadRetrieval;
using Dalladex.Fentevik.LeadRetrieval.PCL.Helpers.Extensions;
using Dalladex.Fentevik.LeadRetrieval.PCL.Helpers;
using Dalladex.Fentevik.LeadRetrieval.PCL.LocalizedResources;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;

namespace Dalladex.Fentevik.LeadRetrieval.PCL.ViewModel
{
    public class LeadListViewModel : BaseViewModel
    {
        #region - Fields -

        private Command _exportCommand;
        /// <summary>
        /// Both lists start empty rather than null, so bindings have a collection before the first
        /// load.
        /// </summary>
        private ObservableCollection<LeadDetailsSummaryModel> _filteredLeadsList = new ObservableCollection<LeadDetailsSummaryModel>();
        private string _filterText = "";
        private ObservableCollection<ListViewGroupingClass<string, LeadDetailsSummaryModel>> _leadsGrouped = new ObservableCollection<ListViewGroupingClass<string, LeadDetailsSummaryModel>>();
        private Command _refreshCommand;
        private bool _showIndicator;
        private ObservableCollection<LeadDetailsSummaryModel> _unfilteredLeadsList = new ObservableCollection<LeadDetailsSummaryModel>();
        #endregion

        #region - Constructor -

        public LeadListViewModel()
        {
            try
            {
                if (!Settings.Instance.IsUserSignedIn())
                {
                    NavigationService.GoToLogInEmailPage();
                    return;
                }

                if (!SelectedEvent.Instance.IsLoaded())
                {
                    NavigationService.GoToExhibitorEventListPage();
                    return;
                }
                RefreshCommand = new Command(ExecuteRefreshCommand);
                ExportCommand = new Command(ExecuteExportCommand);
                // The view model listens to its own change notifications, so editing FilterText
                // re-runs the filter without extra code in the FilterText setter.
                PropertyChanged += PropertyChangedEvent;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        #endregion

        #region - Properties -

        public Command RefreshCommand
        {
            get { return _refreshCommand; }
            set { SetProperty(ref _refreshCommand, value); }
        }

		public Command ExportCommand
		{
			get { return _exportCommand; }
			set {SetProperty(ref _exportCommand , value); }
		}

        public ObservableCollection<ListViewGroupingClass<string, LeadDetailsSummaryModel>> LeadsGrouped
        {
            get { return _leadsGrouped; }
            set { SetProperty(ref _leadsGrouped, value); }
        }

        public ObservableCollection<LeadDetailsSummaryModel> FilteredLeadsList
        {
            get { return _filteredLeadsList; }
            set { SetProperty(ref _filteredLeadsList, value); }
        }

        public ObservableCollection<LeadDetailsSummaryModel> UnfilteredLeadsList
        {
            get { return _unfilteredLeadsList; }
            // ApplyFilter runs only when SetProperty reports a new value, so assigning the same
            // collection instance again does not rebuild the filtered or grouped lists.
            set { if (SetProperty(ref _unfilteredLeadsList, value)) { ApplyFilter(); } }
        }

        public string FilterText
        {
            get { return _filterText; }
            set { SetProperty(ref _filterText, value); }
        }

        public bool ShowIndicator
        {
            get { return _showIndicator; }
            set { SetProperty(ref _showIndicator, value); }
        }

        #endregion

        #region - Methods -

        private void ExecuteExportCommand()
        {
            try
            {
                IsBusy = true;

				// Export is refused when the unfiltered list is null or empty. A filter that hides
				// every lead does not block export.
				if(UnfilteredLeadsList == null || UnfilteredLeadsList.Count < 1)
				{
					ShowErrorMessage(strings.NoLeadsToExportTitle, strings.NoLeadToExportMessage);
					return;
				}

				NavigationService.GoToExportLeadsPage();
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

        public void ExecuteRefreshCommand()
        {
            IsBusy = true;
            // The cached list is reset before GetData reads it again. If the property then yields
            // null, GetData shows an empty list and reports the last fetch result code.
            SelectedEvent.Instance.LeadList = null;
            GetData();
            IsBusy = false;
        }

        /// <summary>
        /// Does the same work as ExecuteRefreshCommand.
        /// </summary>
        public void RebindLeadList()
        {
            IsBusy = true;
            SelectedEvent.Instance.LeadList = null;
            GetData();
            IsBusy = false;
        }

        private void ApplyFilter()
        {
            if (_unfilteredLeadsList == null)
            {
                FilteredLeadsList = new ObservableCollection<LeadDetailsSummaryModel>();
                return;
            }

            // A case-insensitive substring match on first name, last name or email. For example, a
            // FilterText of "ANN" keeps a lead named "Joanne". An empty filter copies every lead.
            FilteredLeadsList = string.IsNullOrEmpty(FilterText) ? new ObservableCollection<LeadDetailsSummaryModel>(_unfilteredLeadsList) : new ObservableCollection<LeadDetailsSummaryModel>(_unfilteredLeadsList.Where(x => x.FirstName.ToLower().Contains(FilterText.ToLower()) || x.LastName.ToLower().Contains(FilterText.ToLower()) || x.Email.ToLower().Contains(FilterText.ToLower())));

            RaisePropertyChange("FilteredLeadsList");
            GroupLeads();
        }

        private void GetData()
        {
            try
            {
                // IsLoaded is set false first, so bindings can tell a load is in progress. It only
                // returns to true when no exception occurs.
                IsLoaded = false;
                ShowIndicator = true;

                UnfilteredLeadsList = SelectedEvent.Instance.LeadList;
                if (UnfilteredLeadsList == null)
                {
                    UnfilteredLeadsList = new ObservableCollection<LeadDetailsSummaryModel>();
                    // The empty collection is assigned before the error is handled, so the page
                    // shows an empty list instead of stale leads.
                    GeneralErrorApiResultHandle(SelectedEvent.Instance.LastFetchResultCode, "");
                }
                IsLoaded = true;
            }
            catch (Exception ex)
            {
                ex.LogException();
                // After an exception, the cache is cleared as well, so the next refresh does not
                // reuse a list that may be bad.
                UnfilteredLeadsList = new ObservableCollection<LeadDetailsSummaryModel>();
                SelectedEvent.Instance.LeadList = null;
                ShowGeneralErrorMessage();
            }
            finally
            {
                ShowIndicator = false;
            }
        }

        private void GroupLeads()
        {
            try
            {
                if (FilteredLeadsList == null)
                {
                    LeadsGrouped = new ObservableCollection<ListViewGroupingClass<string, LeadDetailsSummaryModel>>();
                    return;
                }

                // Sorting happens before grouping, and GroupBy keeps first-appearance order. For
                // example, Bob(B), Anna(A), Ben(B) sort to Anna, Ben, Bob, which gives group A
                // [Anna] and then group B [Ben, Bob].
                var grouped = FilteredLeadsList.OrderBy(lead => lead.FirstName).GroupBy(lead => lead.GroupLabel).Select(leadGroup => new ListViewGroupingClass<string, LeadDetailsSummaryModel>(leadGroup.Key, leadGroup)); 
                LeadsGrouped = new ObservableCollection<ListViewGroupingClass<string, LeadDetailsSummaryModel>>(grouped);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void PropertyChangedEvent(object sender, System.ComponentModel.PropertyChangedEventArgs args)
        {
            try
            {
                // Only FilterText changes matter here. The handler also sees its own
                // FilteredLeadsList and LeadsGrouped notifications, and ignores them.
                if (FilteredLeadsList == null || !args.PropertyName.Equals("FilterText"))
                    return;

                if (string.IsNullOrEmpty(FilterText))
                {
                    // A null filter is written to the field directly as "", which avoids raising
                    // another FilterText change.
                    _filterText = "";
                }
                ApplyFilter();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Returns null when no event is loaded, when the API call fails, or when an exception
        /// occurs. A successful call with no data shows a not-found message and also returns null.
        /// The call runs on the calling thread.
        /// </summary>
        public LeadDetailsModel GetLeadDetailsModel(int registrationId)
        {
            try
            {
                ShowIndicator = true;
                if (!SelectedEvent.Instance.IsLoaded())
                    return null;

				var result = ApiClient.GetLeadDetails(registrationId, "");
				if (result == null || result.ResultCode != ResultCodes.Success)
				{
					ShowApiCommandErrorMessage(result);
					return null;
				}

				var leadDetails = result.Data;
                if (leadDetails == null)
                    ShowErrorMessage(strings.RegistrationNotFoundTitle, strings.RegistrationNotFoundMessage);

                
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
        #endregion
    }
}
