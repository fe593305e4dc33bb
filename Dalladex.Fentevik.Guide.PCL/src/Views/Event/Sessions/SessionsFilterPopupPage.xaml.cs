/*
 * Shows a popup for choosing session filters and passes the chosen values from its view model to
 * whoever opened it. The constructor builds the view model from the starting filter values and
 * binds the page to it. The view model's apply, clear and close events are subscribed only while
 * the page is on screen. Apply and clear go to the page's public OnApply and OnClear callbacks,
 * and close pops the popup.
 */
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Sessions;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalladex.Fentevik.Guide.PCL.Views.Event.Sessions
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SessionsFilterPopupPage : PopupPage
    {
        public delegate void OnApplyDelegate(SessionTypes sessionType, FavoriteTypes favoriteType, string selectedTagId);

        /// <summary>
        /// Set by the caller before showing the popup; if left null, an apply is dropped without
        /// error.
        /// </summary>
        public OnApplyDelegate OnApply;
        public Action OnClear;
        private readonly SessionsFilterPopupPageViewModel _viewModel;

        /// <summary>
        /// The defaults mean no filtering: every session type, every favorite state and no tag.
        /// </summary>
        public SessionsFilterPopupPage(SessionTypes sessionType = SessionTypes.All, FavoriteTypes favoriteType = FavoriteTypes.All, string selectedTag = null)
        {
            try
            {
                InitializeComponent();

                _viewModel = new SessionsFilterPopupPageViewModel(sessionType, favoriteType, selectedTag);
                BindingContext = _viewModel;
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

                // Subscribing here and unsubscribing in OnDisappearing keeps each handler attached
                // once per appearance, so a page shown again does not fire callbacks twice.
                _viewModel.OnApply += ViewModelOnApply;
                _viewModel.OnClear += ViewModelOnClear;
                _viewModel.NeedToClose += ViewModelNeedToClose;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        protected override void OnDisappearing()
        {
            try
            {
                base.OnDisappearing();

                // Detaching means the view model no longer calls into this page after it closes.
                _viewModel.OnApply -= ViewModelOnApply;
                _viewModel.OnClear -= ViewModelOnClear;
                _viewModel.NeedToClose -= ViewModelNeedToClose;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// This is an async void event handler, so a failing pop could not be observed by the
        /// caller; it is caught and logged here.
        /// </summary>
        private async void ViewModelNeedToClose()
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

        private void ViewModelOnApply(SessionTypes sessionType, FavoriteTypes favoriteType, string selectedTagId)
        {
            try
            {
                // The null-conditional call makes the callback optional.
                OnApply?.Invoke(sessionType, favoriteType, selectedTagId);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void ViewModelOnClear()
        {
            try
            {
                OnClear?.Invoke();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
