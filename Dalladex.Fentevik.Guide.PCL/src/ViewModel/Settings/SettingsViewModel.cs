namespace Dalladex.Fentevik.Guide.PCL.ViewModel.Settings
{
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Reflection;
    using Helpers;
    using Helpers.Extensions;
    using PCL.Interfaces;
    using LocalizedResources;
    using Shared;
    using Xamarin.Forms;

    public class SettingsViewModel : BaseViewModel
    {
        private ObservableCollection<SettingsListItemViewModel> _settingsList;

        public SettingsViewModel() { }

        public string Version
        {
            get
            {
                try
                {
                    var appInfo = typeof(App).GetTypeInfo().Assembly.FullName;
                    var appName = new AssemblyName(appInfo);
                    return "v." + appName.Version.Major  +
                           "." + appName.Version.Minor +
                           "."  + appName.Version.Build;
                }
                catch (Exception ex)
                {
                    ex.LogException();
                    return null;
                }
            }
        }

        /// <summary>
        /// The year comes from the device clock on each read.
        /// </summary>
        public string Copyright => $"© {DateTime.Now.Year} Dalladex Technologies Inc.";

        public ObservableCollection<SettingsListItemViewModel> SettingsList
        {
            get
            {
                return _settingsList;
            }
            set
            {
                _settingsList = value;
                RaisePropertyChange(nameof(SettingsList));
            }
        }

        public string[] LanguageNameList
        {
            get
            {
                try
                {
                    // Null when no language list is loaded. Otherwise these are the display names
                    // in list order, which SaveLanguage later matches by name.
                    var langList = SettingsHelper.LanguageList?.Select(x => x.LanguageName).ToArray();

                    return langList;
                }
                catch (Exception ex)
                {
                    ex.LogException();
                    return null;
                }
            }
        }

        public void GetData()
        {
            try
            {
                var currentLanguageName = string.Empty;

                // With no languages loaded, the stored setting is left untouched and the row falls
                // back to the localized English label.
                if (SettingsHelper.LanguageList?.Count > 0)
                {
                    var matchedLanguage = SettingsHelper.LanguageList.FirstOrDefault(l => l.LanguageId == SettingsHelper.Instance.LanguageId);

                    if (matchedLanguage == null)
                    {
                        // When the stored id matches nothing, the device culture name such as
                        // fr-FR is tried, then en-US. The result, which is null if neither exists,
                        // replaces the stored id.
                        var deviceLanguage = DependencyService.Get<ILocalize>().GetCurrentCultureInfo()?.Name;
                        matchedLanguage = SettingsHelper.LanguageList.FirstOrDefault(x => x.LanguageId == deviceLanguage) ?? SettingsHelper.LanguageList.FirstOrDefault(x => x.LanguageId == "en-US");
                        SettingsHelper.Instance.LanguageId = matchedLanguage?.LanguageId;
                    }

                    currentLanguageName = matchedLanguage?.LanguageName;
                }

                // Rebuilt as a new collection on each call, so the setter raises a single change
                // notification.
                SettingsList = new ObservableCollection<SettingsListItemViewModel>
                {
                    new SettingsListItemViewModel
                    {
                        Type = SettingsListItemViewModel.SettingsListItemType.Language,
                        Title = strings.Language,
                        Description = string.IsNullOrEmpty(currentLanguageName) ? strings.English : currentLanguageName
                    }
                };
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public void SaveLanguage(string selectedLanguageName)
        {
            try
            {
                // A missing list or an empty name is a no-op.
                if (SettingsHelper.LanguageList == null || string.IsNullOrEmpty(selectedLanguageName))
                {
                    return;
                }

                var matchedLanguage = SettingsHelper.LanguageList.FirstOrDefault(l => l.LanguageName == selectedLanguageName);

                // An unknown name resets the stored id to the first language in the list, without
                // broadcasting an update.
                if (matchedLanguage == null)
                {
                    SettingsHelper.Instance.LanguageId = SettingsHelper.LanguageList.FirstOrDefault()?.LanguageId;
                    return;
                }

                // Re-selecting the current language returns early, so no message is sent and no
                // text is rebuilt.
                if (matchedLanguage.LanguageId == SettingsHelper.Instance.LanguageId)
                {
                    return;
                }

                SettingsHelper.Instance.LanguageId = matchedLanguage.LanguageId;

                this.UpdateAllStringsToUseNewLanguage();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void UpdateAllStringsToUseNewLanguage()
        {
            // Subscribers receive this view model as sender and no payload.
            MessagingCenter.Send(this, "AppLanguageUpdated");

            var eventList = EventListHelper.Instance.MyEventList;
            if (eventList != null)
            {
                // Cached rows hold pre-formatted text, so their group label and date string are
                // recomputed here to pick up the new culture.
                foreach (var y in eventList)
                {
                    y.UpdateGroupingLabel();
                    y.UpdateFormattedEventDate();
                }
            }
        }
    }
}
