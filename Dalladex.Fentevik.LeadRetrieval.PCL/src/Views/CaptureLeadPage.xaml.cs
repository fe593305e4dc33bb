/*
 * Shows the lead-capture screen and binds it to a view model built in the constructor, whose error
 * event goes to the page's error display. Each time the page appears, it copies the selected
 * event's lead count into the view model. The back button first tries to cancel an open scan, and
 * otherwise goes to the exhibitor event list.
 */
using Dalladex.Fentevik.LeadRetrieval.PCL.Helpers;
using Dalladex.Fentevik.LeadRetrieval.PCL.Helpers.Extensions;
using Dalladex.Fentevik.LeadRetrieval.PCL.ViewModel;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalladex.Fentevik.LeadRetrieval.PCL.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CaptureLeadPage : BaseContentPage
    {
        private readonly CaptureLeadViewModel _viewModel;

        public CaptureLeadPage()
            : base()
        {
            InitializeComponent();

            try
            {
                _viewModel = new CaptureLeadViewModel();
                _viewModel.ShowErrorMessageEvent += OnShowErrorMessage;
                BindingContext = _viewModel;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void CaptureLeadPage_OnAppearing(object sender, EventArgs e)
        {
            try
            {
                // The constructor logs and swallows failures, so the view model can still be null
                // here.
                if (_viewModel == null)
                    return;

                // A missing lead list counts as zero leads.
                _viewModel.NumberOfCapturedLeads = SelectedEvent.Instance.LeadList == null ? 0 : SelectedEvent.Instance.LeadList.Count;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        protected override bool OnBackButtonPressed()
        {
            // Go back one page if scan screen is currently open.
            try
            {
                if (_viewModel.CancelScan())
                {
                    return true;
                }

                NavigationService.GoToExhibitorEventListPage();
                // Returning true suppresses the default back navigation, because the page has
                // already navigated itself.
                return true;
            }
            catch (Exception ex)
            {
                ex.LogException();
                // Returning false lets the platform's default back handling run.
                return false;
            }
        }
    }
}
