/*
 * Lets a user ask a question about one session in a popup. The page binds a view model created for
 * the given session id, shows that view model's error events as alerts, and pops itself when the
 * view model raises its close event. The close handler is attached on appearing and removed on
 * disappearing, so it is active only while the page is shown.
 */
using System;

using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Sessions;

using Rg.Plugins.Popup.Extensions;

using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.Views.Event.Sessions
{
    public partial class AskQuestionPopupPage
    {
        readonly AskQuestionPopupViewModel _popupViewModel;

        public AskQuestionPopupPage(int sessionId)
        {
            try
            {
                InitializeComponent();
                Title = LocalizedResources.strings.AskQuestion;

                _popupViewModel = new AskQuestionPopupViewModel(sessionId);
                // The error handler stays attached for the page's whole lifetime, unlike the close
                // handler.
                _popupViewModel.ShowErrorMessageEvent += OnShowErrorMessage;
                BindingContext = _popupViewModel;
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
                // If the constructor failed before the view model was created, this throws, and
                // the exception is caught and logged below.
                _popupViewModel.ClosePopup += ViewModelClosePopup;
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
                _popupViewModel.ClosePopup -= ViewModelClosePopup;
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        async void ViewModelClosePopup()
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

        void OnShowErrorMessage(object sender, AlertEventArgs e)
        {
            // DisplayAlert is UI work, so it runs on the main thread whichever thread raised the
            // event.
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    DisplayAlert(e.Title, e.Message, LocalizedResources.strings.Ok);
                }
                catch (Exception ex)
                {
                    ex.LogException();
                }
            });
        }

        protected override bool OnBackgroundClicked()
        {
            // Returning false keeps the popup open when its background is tapped.
            return false;
        }
    }
}
