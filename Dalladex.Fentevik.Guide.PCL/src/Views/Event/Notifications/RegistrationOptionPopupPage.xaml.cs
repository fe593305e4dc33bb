/*
 * Shows a popup for choosing registration options and passes the choice back to whoever opened it.
 * The constructor gives the caller's current selection to a view model, which becomes the binding
 * context. While the page is visible, it handles the view model's apply, clear and close events
 * and loads the data; it stops handling them when hidden. Each handler logs exceptions rather than
 * letting them escape.
 */
using System;
using System.Linq;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Notifications;
using System.Collections.Generic;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalladex.Fentevik.Guide.PCL.Views.Event.Notifications
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegistrationOptionPopupPage : PopupPage
    {
        public delegate void OnApplyDelegate(List<RegistrationOptionViewModel> selectedRegistrationOptions);
        /// <summary>
        /// Set by the opener; when unset, apply does nothing beyond the view model's own work.
        /// </summary>
        public OnApplyDelegate OnApply;
        public Action OnClear;

        private readonly RegistrationOptionsPopupViewModel _viewModel;

        public RegistrationOptionPopupPage(List<RegistrationOptionViewModel> selectedRegistrationOptions)
        {
            InitializeComponent();

            _viewModel = new RegistrationOptionsPopupViewModel(selectedRegistrationOptions);
            BindingContext = _viewModel;
        }

        protected override async void OnAppearing()
        {
            try
            {
                base.OnAppearing();

                // Subscribing here, paired with the removal in OnDisappearing, keeps repeated show
                // and hide from stacking duplicate handlers.
                _viewModel.OnApply += ViewModelOnApply;
                _viewModel.OnClear += ViewModelOnClear;
                _viewModel.NeedToClose += ViewModelNeedToClose;

                // Awaited inside the try so a failed load in this async void override is logged
                // instead of crashing the app.
                await _viewModel.GetData();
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

                _viewModel.OnApply -= ViewModelOnApply;
                _viewModel.OnClear -= ViewModelOnClear;
                _viewModel.NeedToClose -= ViewModelNeedToClose;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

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

        private void ViewModelOnApply()
        {
            try
            {
                // Filters when apply fires: with three options and two selected, the callback gets
                // a list of two; with none selected, an empty list.
                OnApply?.Invoke(_viewModel.RegistrationOptionList.Where(r => r.IsSelected).ToList());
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

        private void OnIncludeButtonTapped(object sender, EventArgs e)
        {
            try
            {
                // Taps from anything other than a Button whose CommandParameter is an option view
                // model are ignored.
                if (!(sender is Button button) || !(button.CommandParameter is RegistrationOptionViewModel viewModel))
                {
                    return;
                }

                // Toggling the flag is what decides which options the apply filter passes on.
                viewModel.IsSelected = !viewModel.IsSelected;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
