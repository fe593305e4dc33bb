/*
 * Settings screen bound to a SettingsViewModel; its error event is subscribed before GetData runs,
 * so load errors reach OnShowErrorMessage. Tapping a language row opens an action sheet of
 * language names, saves the chosen one and reloads the data.
 */
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.LocalizedResources;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Settings;
using Dalladex.Fentevik.Guide.PCL.Views.Shared;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalladex.Fentevik.Guide.PCL.Views.Settings
{
    public partial class SettingsPage : BaseContentPage
    {
        private readonly SettingsViewModel _viewModel;
        public SettingsPage()
        {
            InitializeComponent();
            _viewModel = new SettingsViewModel();
            _viewModel.ShowErrorMessageEvent += OnShowErrorMessage;
            _viewModel.GetData();
            BindingContext = _viewModel;
        }

        private void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                // The body is queued to the main thread, so it runs after this method returns and
                // after the finally block has cleared the selection.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    if (!(e.Item is SettingsListItemViewModel item)) return;
                    if (item.Type == SettingsListItemViewModel.SettingsListItemType.Language)
                    {
                        var selectedName = await DisplayActionSheet(strings.SelectLanguage, strings.Cancel, null, _viewModel.LanguageNameList);
                        // The sheet returns the Cancel text itself when cancel is pressed, so
                        // comparing against it detects cancellation.
                        if (selectedName == strings.Cancel) return;
                        _viewModel.SaveLanguage(selectedName);
                        _viewModel.GetData();
                    }
                });
            }
            catch (Exception ex) { ex.LogException(); }
            finally { ((ListView)sender).SelectedItem = null; }
        }
    }
}
