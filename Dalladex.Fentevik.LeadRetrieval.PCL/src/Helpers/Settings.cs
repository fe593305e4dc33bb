/*
 * Process-wide singleton that restores the saved credentials, last event and language from
 * Xamarin.Essentials Preferences on first use. EventList reloads its events only while
 * IsUserSignedIn holds, and SignOut empties both EventList and SelectedEvent. Setting LanguageId
 * also retargets the generated strings resources and, through the ILocalize service, the platform
 * thread culture.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Dalladex.Fentevik.LeadRetrieval.PCL.Helpers.Extensions;
using Dalladex.Fentevik.LeadRetrieval.PCL.Interfaces;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Dalladex.Fentevik.LeadRetrieval.PCL.Helpers
{
    /// <summary>
    /// The signed-in user and the app's choices. Each value is kept in a field and written through
    /// to Preferences on every set, so a saved log-in and the last event survive a restart.
    /// </summary>
    public class Settings
    {
        /// <summary>
        /// These keys name the stored entries; renaming one makes an updated app read defaults
        /// instead of the saved values.
        /// </summary>
        private const string EmailKey = "EmailKey";
        private const string PasswordKey = "PasswordKey";
        private const string LastEventIdKey = "LastEventIdKey";
        private const string LanguageIdKey = "LanguageIdKey";

        public const string DefaultLanguageId = "en-US";

        private static readonly Lazy<Settings> _instance = new Lazy<Settings>(() => new Settings());

        public static Settings Instance => _instance.Value;

        private Settings()
        {
            try
            {
                _email = Preferences.Get(EmailKey, string.Empty);
                _password = Preferences.Get(PasswordKey, string.Empty);
                var lastEventId = Preferences.Get(LastEventIdKey, 0);
                // Any stored value of zero or below reads back as no event, so a negative id is
                // also treated as none.
                _lastEventId = lastEventId > 0 ? lastEventId : (int?)null;
                // This goes through the property rather than the field, so on first start an empty
                // stored value picks the device culture, and the normalized result is written
                // back.
                LanguageId = Preferences.Get(LanguageIdKey, string.Empty);
            }
            catch (Exception ex)
            {
                // A failure here leaves the later fields at their defaults; a null Email or
                // Password then makes IsUserSignedIn false.
                ex.LogException();
            }
        }

        private string _email;

        public string Email
        {
            get => _email;
            set
            {
                _email = value;
                // Null is stored as empty, so after a restart the value reads back as an empty
                // string, which IsUserSignedIn treats like null.
                Preferences.Set(EmailKey, _email ?? string.Empty);
            }
        }

        private string _password;

        public string Password
        {
            get => _password;
            set
            {
                _password = value;
                Preferences.Set(PasswordKey, _password ?? string.Empty);
            }
        }

        private int? _lastEventId;

        /// <summary>
        /// The event picked last; null when none is stored (kept as 0).
        /// </summary>
        public int? LastEventId
        {
            get => _lastEventId;
            set
            {
                _lastEventId = value;
                Preferences.Set(LastEventIdKey, _lastEventId ?? 0);
            }
        }

        public class LanguageModel
        {
            public string LanguageId { get; set; }
            public string LanguageName { get; set; }
        }

        /// <summary>
        /// Entries double as the allow-list for LanguageId, and each id is passed to new
        /// CultureInfo, so an added entry must be a culture name .NET knows; otherwise setting it
        /// ends in the catch with nothing stored.
        /// </summary>
        public static readonly List<LanguageModel> LanguageList = new List<LanguageModel>
        {
            new LanguageModel { LanguageId = DefaultLanguageId, LanguageName = "English" },
            new LanguageModel { LanguageId = "ar-EG", LanguageName = "العربية" },
            new LanguageModel { LanguageId = "cs-CZ", LanguageName = "Čeština - Česká republika" },
            new LanguageModel { LanguageId = "zh-Hans", LanguageName = "中文 (简体)" },
            new LanguageModel { LanguageId = "zh-Hant", LanguageName = "中文 (繁體)" },
            new LanguageModel { LanguageId = "da-DK", LanguageName = "Dansk - Danmark" },
            new LanguageModel { LanguageId = "nl-NL", LanguageName = "Nederlands - Nederland" },
            new LanguageModel { LanguageId = "fr-FR", LanguageName = "Français" },
            new LanguageModel { LanguageId = "de-DE", LanguageName = "Deutsch" },
            new LanguageModel { LanguageId = "el-GR", LanguageName = "ελληνικά - Ελλάδα" },
            new LanguageModel { LanguageId = "hi-IN", LanguageName = "हिन्दी" },
            new LanguageModel { LanguageId = "he-IL", LanguageName = "עברית - ישראל" },
            new LanguageModel { LanguageId = "it-IT", LanguageName = "Italiano - Italia" },
            new LanguageModel { LanguageId = "ja-JP", LanguageName = "日本語" },
            new LanguageModel { LanguageId = "ko-KR", LanguageName = "한국어 - 대한민국" },
            new LanguageModel { LanguageId = "pt-PT", LanguageName = "Português" },
            new LanguageModel { LanguageId = "ru-RU", LanguageName = "Русский" },
            new LanguageModel { LanguageId = "sr-Latn", LanguageName = "Srpski (Latinica) - Srbija" },
            new LanguageModel { LanguageId = "es-ES", LanguageName = "Español" },
            new LanguageModel { LanguageId = "th-TH", LanguageName = "ไทย - ไทย" },
            new LanguageModel { LanguageId = "tr-TR", LanguageName = "Türkçe - Türkiye" }
        };

        private string _languageId;

        /// <summary>
        /// Setting any value ends with a listed culture stored: empty takes the device's culture
        /// when it is listed, anything unlisted takes the default. The strings and the platform
        /// locale follow it.
        /// </summary>
        public string LanguageId
        {
            get => _languageId;
            set
            {
                try
                {
                    var localize = DependencyService.Get<ILocalize>();
                    // The match is by exact name: a device culture of "de-DE" is kept, while
                    // "de-AT" and "zh-CN" are not listed and become "en-US". With no ILocalize
                    // registered the id is null, which is unlisted, so it also becomes the
                    // default.
                    var languageId = string.IsNullOrEmpty(value) ? localize?.GetCurrentCultureInfo()?.Name : value;
                    if (LanguageList.All(x => x.LanguageId != languageId))
                    {
                        languageId = DefaultLanguageId;
                    }

                    // Resources and locale are switched before the id is stored, so a throw keeps
                    // the previous _languageId and stored value.
                    var cultureInfo = new CultureInfo(languageId);
                    LocalizedResources.strings.Culture = cultureInfo;
                    localize?.SetLocale(cultureInfo);

                    _languageId = languageId;
                    Preferences.Set(LanguageIdKey, _languageId);
                }
                catch (Exception ex)
                {
                    ex.LogException();
                }
            }
        }

        public bool IsUserSignedIn()
        {
            // Both must be non-empty; SignOut's empty strings and the constructor's empty defaults
            // both read as signed out.
            return !string.IsNullOrEmpty(Email) && !string.IsNullOrEmpty(Password);
        }

        /// <summary>
        /// Forgets the user and everything fetched for them: the event lists and the selected
        /// event.
        /// </summary>
        public void SignOut()
        {
            try
            {
                // Credentials are cleared first, so EventList.Events, set to null below, stays
                // null on its next read instead of fetching for the old user.
                Email = string.Empty;
                Password = string.Empty;
                LastEventId = null;

                EventList.Instance.Events = null;
                // The Event setter also drops the lead and registrant lists and writes a null
                // LastEventId through to Preferences.
                SelectedEvent.Instance.Event = null;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// When the last activation email was sent, so a resend within two minutes is not asked
        /// again.
        /// </summary>
        public DateTime? LastAccountActivationEmailSendDateTime { get; set; }
    }
}
