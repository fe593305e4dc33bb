using System;
using System.Collections.ObjectModel;
using System.Linq;
using Dalladex.Fentevik.LeadRetrieval.PCL.Helpers;
using Dalladex.Fentevik.LeadRetrieval.PCL.Helpers.Extensions;
using Dalladex.Fentevik.LeadRetrieval.PCL.LocalizedResources;
using Dalladex.Fentevik.LeadRetrieval.PCL.Views;
using Xamarin.Forms;

namespace Dalladex.Fentevik.LeadRetrieval.PCL.ViewModel
{
    /// <summary>
    /// The settings list (the app language) and the choice of a new language.
    /// </summary>
    public class SettingsViewModel : BaseViewModel
    {
        private ObservableCollection<SettingsListItemViewModel> _settingsList;

        public ObservableCollection<SettingsListItemViewModel> SettingsList
        {
            get => _settingsList;
            set => SetProperty(ref _settingsList, value);
        }

        public string[] LanguageNameList => Settings.LanguageList.Select(x => x.LanguageName).ToArray();

        /// <summary>
        /// Builds the rows; the language row shows the language in use.
        /// </summary>
        public void GetData()
        {
            try
            {
                var currentLanguage = Settings.LanguageList.FirstOrDefault(x => x.LanguageId == Settings.Instance.LanguageId);

                SettingsList = new ObservableCollection<SettingsListItemViewModel>
                {
                    new SettingsListItemViewModel
                    {
                        Type = SettingsListType.Language,
                        Title = strings.Language,
                        Description = currentLanguage?.LanguageName ?? Settings.LanguageList[0].LanguageName
                    }
                };
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Stores the language chosen by its name; a change tells the root page to rebuild its
        /// menu and page in the new language.
        /// </summary>
        public void SaveLanguage(string selectedLanguageName)
        {
            try
            {
                var matchedLanguage = Settings.LanguageList.FirstOrDefault(x => x.LanguageName == selectedLanguageName);
                if (matchedLanguage == null || matchedLanguage.LanguageId == Settings.Instance.LanguageId)
                {
                    return;
                }

                Settings.Instance.LanguageId = matchedLanguage.LanguageId;

                MessagingCenter.Send(this, RootPage.AppLanguageUpdated);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
