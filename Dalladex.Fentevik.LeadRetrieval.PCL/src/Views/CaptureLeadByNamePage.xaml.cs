/*
 * Drives a Xamarin.Forms page that lists registrations by name and turns a tap into either opening
 * an already captured lead or capturing a new one. The page creates one view model, connects that
 * view model's error and capture events to page handlers, and makes it the binding context. Each
 * handler logs its exceptions instead of letting them escape.
 */
using System;
using Dalladex.Fentevik.Api.Models.LeadRetrieval;
using Dalladex.Fentevik.LeadRetrieval.PCL.Helpers.Extensions;
using Dalladex.Fentevik.LeadRetrieval.PCL.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Dalladex.Fentevik.LeadRetrieval.PCL.Helpers;

namespace Dalladex.Fentevik.LeadRetrieval.PCL.Views
{
    // Learn more about making custom code visible in the Xamarin.Forms previewer
    // by visiting https://aka.ms/xamarinforms-previewer
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CaptureLeadByNamePage : BaseContentPage
    {
        /// <summary>
        /// Stays null if construction throws inside the try, which is why the appearing handler
        /// checks it first.
        /// </summary>
        private readonly CaptureLeadByNameViewModel _viewModel;
        public CaptureLeadByNamePage()
        {
            InitializeComponent();
            try
            {
                _viewModel = new CaptureLeadByNameViewModel();
                _viewModel.ShowErrorMessageEvent += OnShowErrorMessage;
                _viewModel.CaptureLeadEvent += UnfocusSearchBar;
                BindingContext = _viewModel;
            }
            catch (Exception exception)
            {
                exception.LogException();
            }
        }


        private void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                // Taps on anything other than a registration row are ignored.
                if (!(e.Item is RegistrationListModel data))
                {
                    return;
                }
                // After either branch the list's selection is cleared, so the same row can be
                // tapped again.
                if (data.IsLeadCaptured)
                {
                    _viewModel.GoToLeadDetailsPage(data.RegistrationCode);
                }
                else
                {                    
                    _viewModel.AddLead(data.RegistrationCode);
                }
                (sender as ListView).SelectedItem = null;
            }
            catch (Exception exception)
            {
                exception.LogException();
            }

        }
        private void UnfocusSearchBar()
        {
            try
            {
                SearchBar.Unfocus();
            }
            catch (Exception exception)
            {
                exception.LogException();
            }
        }
        private void CaptureLeadByNamePage_OnAppearing(object sender, EventArgs e)
        {
            try
            {
                if(_viewModel == null)
                {
                    return;
                }
                // Refreshes the view model's data every time the page appears, not only on first
                // load.
                _viewModel.RebindData();
            }
            catch (Exception exception)
            {
                exception.LogException();
            }
        }

        protected override bool OnBackButtonPressed()
        {
            try
            {
                // A true result from CancelScan consumes the back press and keeps the user on this
                // page.
                if (_viewModel.CancelScan())
                {
                    return true;
                }
                // Returning true stops the platform's own back handling, so the exhibitor's event
                // list is always the back target.
                NavigationService.GoToExhibitorEventListPage();
                return true;
            }
            catch (Exception exception)
            {
                exception.LogException();
                // If the view model is null or navigation throws, returning false leaves the back
                // press to the platform's default handling.
                return false;
            }
        }
    }
}
