/*
 * Lets the user compose and send a notification, using a popup to pick registration options as a
 * filter. The view model asks for the popup by raising its ShowFilterPopup event. The page
 * subscribes to that event when it appears and unsubscribes when it disappears. The popup's apply
 * callback passes the chosen options back into the view model. Sending awaits validation first,
 * then asks the user to confirm, and only after that calls the view model's send.
 */
using System;
using System.Collections.Generic;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Notifications;
using Dalladex.Fentevik.Guide.PCL.Views.Shared;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using strings = Dalladex.Fentevik.Guide.PCL.LocalizedResources.strings;

namespace Dalladex.Fentevik.Guide.PCL.Views.Event.Notifications
{
    public partial class SendNotificationPage : BaseContentPage
    {
        readonly SendNotificationViewModel _viewModel;

        public SendNotificationPage()
        {
            InitializeComponent();
            _viewModel = new SendNotificationViewModel();
            _viewModel.ShowErrorMessageEvent += OnShowErrorMessage;
            BindingContext = _viewModel;
        }

        protected override void OnAppearing()
        {
            // This subscription is paired with the removal in OnDisappearing, so repeated
            // appearances do not add duplicate handlers.
            _viewModel.ShowFilterPopup += ShowRegistrationOptionPopUp;

            try
            {
                base.OnAppearing();
            }
            catch (Exception exception)
            {
                exception.LogException();
            }
        }

        protected override void OnDisappearing()
        {
            try
            {
                base.OnDisappearing();
                _viewModel.ShowFilterPopup -= ShowRegistrationOptionPopUp;
            }
            catch (Exception exception)
            {
                exception.LogException();
            }
        }

        private async void ShowRegistrationOptionPopUp(List<RegistrationOptionViewModel> selectedRegistrationOptions)
        {
            try
            {
                // A null selection is replaced with an empty list, so the popup always receives a
                // list.
                if (selectedRegistrationOptions == null)
                {
                    selectedRegistrationOptions = new List<RegistrationOptionViewModel>();
                }

                // The OnApply callback passes whatever options the popup gives it straight to
                // ApplyPopupFilter.
                RegistrationOptionPopupPage registrationOptionPopupPage = new RegistrationOptionPopupPage(selectedRegistrationOptions)
                {
                    OnApply = selectedRegOptions =>
                    {
                        _viewModel.ApplyPopupFilter(selectedRegOptions);
                    }
                };

                // Rg.Plugins.Popup shows the page as a popup over the current page.
                await Navigation.PushPopupAsync(registrationOptionPopupPage);
            }
            catch (Exception exception)
            {
                exception.LogException();
            }
        }

        private async void SendNotification_Clicked(object sender, EventArgs e)
        {
            try
            {
                // An invalid notification returns here before the confirmation prompt.
                // SendNotification is called only after validation passes and the user picks Send.
                bool isValid = await _viewModel.IsNotificationValid();
                if (!isValid)
                {
                    return;
                }

                bool result = await DisplayAlert(strings.Notification,strings.SendNotificationConfirmationMessage,strings.Send,strings.Cancel);
                if (result)
                {
                    _viewModel.SendNotification();
                }
            }
            catch (Exception exception)
            {
                exception.LogException();
            }
        }
    }
}
