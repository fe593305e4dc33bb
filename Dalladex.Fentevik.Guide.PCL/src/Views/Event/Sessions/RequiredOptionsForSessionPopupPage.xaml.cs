/*
 * Shows a popup that lists a session's required options through a view model built from the given
 * list, and closes itself when that view model raises NeedToClose. The close handler is attached
 * while the page is visible and detached when it disappears. Each step catches and logs exceptions
 * instead of letting them propagate.
 */
using System;
using System.Collections.Generic;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Sessions;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms.Xaml;

namespace Dalladex.Fentevik.Guide.PCL.Views.Event.Sessions
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RequiredOptionsForSessionPopupPage : PopupPage
    {
        private readonly RequiredOptionsForSessionViewModel _viewModel;
        public RequiredOptionsForSessionPopupPage(List<string> requiredOptions)
        {
            try
            {
                InitializeComponent();
                _viewModel = new RequiredOptionsForSessionViewModel(requiredOptions);
                BindingContext = _viewModel;
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        protected override void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                // Subscribing here and unsubscribing in OnDisappearing pairs each attach with one
                // detach, so a page that reappears does not get a second close handler.
                _viewModel.NeedToClose += ViewModelNeedToClose;
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }
        
        protected override void OnDisappearing()
        {
            try
            {
                base.OnDisappearing();
                _viewModel.NeedToClose -= ViewModelNeedToClose;
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        /// <summary>
        /// Because this is async void, exceptions cannot reach a caller, so they are logged here.
        /// </summary>
        private async void ViewModelNeedToClose()
        {
            try
            {
                await Navigation.PopPopupAsync();
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }
    }
}
