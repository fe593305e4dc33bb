/*
 * Shows a popup that checks the user in or out of a session, optionally after typing a code. The
 * constructor builds the view model and binds to it, and the view model then drives the page
 * through events. Errors become alerts, ClosePopup just dismisses the popup, and ReloadSession
 * runs the caller's OnReloadSession callback before dismissing.
 */
using System;
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.LocalizedResources;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Sessions;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalladex.Fentevik.Guide.PCL.Views.Event.Sessions
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CheckInOutCodePopupPage
    {
        /// <summary>
        /// Created once in the constructor. If construction throws, it stays null, and the later
        /// handlers fail inside their try blocks and only log.
        /// </summary>
        private readonly CheckInOutPopupViewModel _checkInOutPopupViewModel;

        /// <summary>
        /// Set by whoever opens the popup. It runs only when the view model raises ReloadSession,
        /// just before the popup closes.
        /// </summary>
        public Action OnReloadSession;

        public CheckInOutCodePopupPage(int sessionId, bool isCheckIn, bool isCodeRequired)
        {
            try
            {
                this.InitializeComponent();
                Title = strings.AskQuestion;
                _checkInOutPopupViewModel = new CheckInOutPopupViewModel(sessionId, isCheckIn, isCodeRequired);
                _checkInOutPopupViewModel.ShowErrorMessageEvent += OnShowErrorMessage;
                BindingContext = _checkInOutPopupViewModel;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private async void ViewModelOnReloadSession()
        {
            try
            {
                OnReloadSession?.Invoke();
                await Navigation.PopPopupAsync();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        protected override void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                // Attached here and detached in OnDisappearing, so close and reload events reach
                // the page only while it is on screen.
                _checkInOutPopupViewModel.ClosePopup += ViewModelOnClosePopup;
                _checkInOutPopupViewModel.ReloadSession += ViewModelOnReloadSession;
                // Puts the cursor in the code entry right away, but only when a code must be
                // typed.
                if (_checkInOutPopupViewModel.IsCodeRequired)
                {
                    Code.Focus();
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        protected override bool OnBackgroundClicked()
        {
            // Returning false keeps the popup open when the area behind it is tapped.
            return false;
        }

        protected override void OnDisappearing()
        {
            try
            {
                base.OnDisappearing();
                _checkInOutPopupViewModel.ClosePopup -= ViewModelOnClosePopup;
                _checkInOutPopupViewModel.ReloadSession -= ViewModelOnReloadSession;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void Code_OnCompleted(object sender, EventArgs e)
        {
            try
            {
                // Finishing the code entry runs the same check-in/out command, with this page as
                // its parameter.
                _checkInOutPopupViewModel.CheckInOutCommand.Execute(this);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private async void ViewModelOnClosePopup()
        {
            try
            {
                await Navigation.PopPopupAsync();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void OnShowErrorMessage(object sender, AlertEventArgs e)
        {
            // Dispatching to the main thread lets the alert show even if the view model raises the
            // event from another thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    DisplayAlert(e.Title, e.Message, strings.Ok);
                }
                catch (Exception ex)
                {
                    ex.LogException();
                }
            });
        }
    }
}
