/*
 * Shows the settings list from a SettingsViewModel, which is loaded before it is bound. Tapping
 * the language item opens an action sheet listing the view model's language names; any choice
 * other than Cancel is saved through SaveLanguage, and the list is loaded again with GetData.
 * Items of any other type do nothing.
 */
using System;
using System.CodeDom.Compiler;
using Dalladex.Fentevik.LeadRetrieval.PCL.Helpers.Extensions;
using Dalladex.Fentevik.LeadRetrieval.PCL.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using strings = Dalladex.Fentevik.LeadRetrieval.PCL.LocalizedResources.strings;

namespace Dalladex.Fentevik.LeadRetrieval.PCL.Views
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
                // The async lambda is queued on the main thread, and the finally block below runs
                // once it is queued; the lambda still reads the tapped item from e.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    if (!(e.Item is SettingsListItemViewModel settings))
                    {
                        return;
                    }

                    if (settings.Type == SettingsListType.Language)
                    {
                        // No destructive button is passed, so the returned string is either a
                        // chosen language name or the Cancel text.
                        var selectedLanguage = await DisplayActionSheet(strings.SelectLanguage, strings.Cancel, null, _viewModel.LanguageNameList);
                        if (selectedLanguage == strings.Cancel)
                        {
                            return;
                        }
                        _viewModel.SaveLanguage(selectedLanguage);

                        _viewModel.GetData();
                    }
                });
            }
            catch (Exception exception)
            {
                exception.LogException();
            }
            finally
            {
                // very important to prevent repeat tap
                ((ListView)sender).SelectedItem = null;
            }
        }
    }
}
