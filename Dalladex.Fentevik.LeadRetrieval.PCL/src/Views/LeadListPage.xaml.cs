/*
 * Lists captured leads from a LeadListViewModel and refreshes them through ExecuteRefreshCommand
 * each time the page appears. A tap on a lead with a positive RegistrationId clears the list
 * selection, asks the view model for the full lead details and, when it returns some, navigates to
 * the details page.
 */
using System;
using System.CodeDom.Compiler;
using Dalladex.Fentevik.Api.Models.LeadRetrieval;
using Dalladex.Fentevik.LeadRetrieval.PCL.Helpers.Extensions;
using Dalladex.Fentevik.LeadRetrieval.PCL.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalladex.Fentevik.LeadRetrieval.PCL.Views
{
    public partial class LeadListPage : BaseContentPage
    {
        private readonly LeadListViewModel _viewModel;

        public LeadListPage()
        {
            InitializeComponent();
            try
            {
                _viewModel = new LeadListViewModel();
                _viewModel.ShowErrorMessageEvent += OnShowErrorMessage;
                BindingContext = _viewModel;
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        private void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                var selectedCell = e.Item as LeadDetailsSummaryModel;
                var registrationId = selectedCell?.RegistrationId;
                // A null item, an item that is not a summary, or an id below 1 ends the handler
                // here, before the selection is cleared.
                if (registrationId == null || registrationId < 1)
                {
                    return;
                }

                ((ListView)sender).SelectedItem = null;

                var leadDetailsModel = _viewModel.GetLeadDetailsModel(registrationId.Value);
                if (leadDetailsModel != null)
                {
                    NavigationService.GoToLeadDetailsPage(leadDetailsModel);
                }
            }
            catch (Exception exception)
            {
                exception.LogException();
            }
        }

        protected override void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                _viewModel.ExecuteRefreshCommand();
            }
            catch (Exception exception)
            {
                exception.LogException();
            }
        }

        /// <summary>
        /// Asks the view model to rebind its lead list; this is a separate step from the refresh
        /// that OnAppearing starts.
        /// </summary>
        private void LeadListPage_OnAppearing(object sender, EventArgs e)
        {
            _viewModel.RebindLeadList();
        }
    }
}
