/*
 * Keeps the signed-in user's settings in a lazily created singleton. Each property holds a backing
 * field and writes it through to Xamarin.Essentials Preferences on every set. The private
 * constructor reloads every value from Preferences by assigning through those same setters, so
 * loading also rewrites each entry. The password is stored as Crypto.EncryptString output and read
 * back through Crypto.DecryptString, while the field holds the plain value. Setting LanguageId
 * resolves the request against LanguageList, applies the culture to the resource strings and the
 * ILocalize service, then saves it. SignOut empties the credentials that IsUserSignedIn checks,
 * starts push unregistration in the background and clears event state held by two other helpers.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.Interfaces;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.Helpers
{
    public class SettingsHelper
    {
        #region Constants

        /// <summary>
        /// Preference keys for the persisted values; renaming one leaves values saved under the old
        /// key unread by ReadFromDatabase.
        /// </summary>
        private const string EmailKey = "EmailKey";
        private const string PasswordKey = "PasswordKey";
        private const string UserIdKey = "UserIdKey";
        private const string PlatformNativePushNotificationTokenKey = "PlatformNativePushNotificationTokenKey";
        private const string LastEventIdKey = "LastEventIdKey";
        private const string LanguageIdKey = "LanguageIdKey";

        public const string UserIdTagPrefix = "u-";
        /// <summary>
        /// Fallback culture name for the LanguageId setter when a requested or device culture is
        /// not in LanguageList; it is also the list's first entry, and StringHelper uses it when
        /// LanguageId is null.
        /// </summary>
        public const string DefaultLanguageId = "en-US";

        #endregion


        #region Singleton

        /// <summary>
        /// Lazy runs the constructor, and with it ReadFromDatabase, only on the first Instance
        /// access; its default mode lets only one thread create the instance.
        /// </summary>
        private static readonly Lazy<SettingsHelper> _instance = new Lazy<SettingsHelper>(() => new SettingsHelper());

        public static SettingsHelper Instance => _instance.Value;

        private SettingsHelper()
        {
            // Each value loads through its public setter, so the fields are filled before Instance
            // is first returned.
            ReadFromDatabase();
        }

        #endregion


        #region Settings

        private string _email;

        public string Email
        {
            get => _email;
            // Like the other setters below, this saves to Preferences at once; there is no
            // separate save step.
            set
            {
                _email = value;
                Preferences.Set(EmailKey, _email);
            }
        }

        private int _userId;

        public int UserId
        {
            get => _userId;
            set
            {
                _userId = value;
                Preferences.Set(UserIdKey, _userId);
            }
        }

        private string _platformNativePushNotificationToken;

        public string PlatformNativePushNotificationToken
        {
            get => _platformNativePushNotificationToken;
            set
            {
                _platformNativePushNotificationToken = value;
                Preferences.Set(PlatformNativePushNotificationTokenKey, _platformNativePushNotificationToken);
            }
        }

        private string _password;

        public string Password
        {
            get => _password;
            set
            {
                _password = value;
                // The field keeps the plain value for IsUserSignedIn and callers, and only the
                // Crypto.EncryptString result goes to Preferences; ReadFromDatabase reverses it
                // with Crypto.DecryptString.
                Preferences.Set(PasswordKey, Crypto.EncryptString(_password));
            }
        }

        private int _lastEventId;

        public int LastEventId
        {
            get => _lastEventId;
            set
            {
                _lastEventId = value;
                Preferences.Set(LastEventIdKey, _lastEventId);
            }
        }

        private string _languageId;

        /// <summary>
        /// Pairs a culture name with the label shown for it, written in that language.
        /// </summary>
        public class LanguageModel
        {
            public string LanguageId { get; set; }
            public string LanguageName { get; set; }
        }

        public static readonly List<LanguageModel> LanguageList = new List<LanguageModel>
        {
            new LanguageModel { LanguageId = DefaultLanguageId,     LanguageName = "English" },
            new LanguageModel { LanguageId = "ar-EG",               LanguageName = "العربية" },
            new LanguageModel { LanguageId = "cs-CZ",               LanguageName = "Čeština - Česká republika" },
            new LanguageModel { LanguageId = "zh-Hans",             LanguageName = "中文 (简体)" },
            new LanguageModel { LanguageId = "zh-Hant",             LanguageName = "中文 (繁體)" },
            new LanguageModel { LanguageId = "da-DK",               LanguageName = "Dansk - Danmark" },
            new LanguageModel { LanguageId = "nl-NL",               LanguageName = "Nederlands - Nederland" },
            new LanguageModel { LanguageId = "fr-FR",               LanguageName = "Français" },
            new LanguageModel { LanguageId = "de-DE",               LanguageName = "Deutsch" },
            new LanguageModel { LanguageId = "el-GR",               LanguageName = "ελληνικά - Ελλάδα" },
            new LanguageModel { LanguageId = "hi-IN",               LanguageName = "हिन्दी" },
            new LanguageModel { LanguageId = "he-IL",               LanguageName = "עברית - ישראל" },
            new LanguageModel { LanguageId = "it-IT",               LanguageName = "Italiano - Italia" },
            new LanguageModel { LanguageId = "ja-JP",               LanguageName = "日本語" },
            new LanguageModel { LanguageId = "ko-KR",               LanguageName = "한국어 - 대한민국" },
            new LanguageModel { LanguageId = "pt-PT",               LanguageName = "Português" },
            new LanguageModel { LanguageId = "ru-RU",               LanguageName = "Русский" },
            new LanguageModel { LanguageId = "sr-Latn",             LanguageName = "Srpski (Latinica) - Srbija" },
            new LanguageModel { LanguageId = "es-ES",               LanguageName = "Español" },
            new LanguageModel { LanguageId = "th-TH",               LanguageName = "ไทย - ไทย" },
            new LanguageModel { LanguageId = "tr-TR",               LanguageName = "Türkçe - Türkiye" }
        };

        /// <summary>
        /// Static initializers run in textual order, so LanguageList is already filled when this
        /// runs; placing this field above it would make the Select run on null.
        /// </summary>
        private static readonly List<string> LanguageIdList = LanguageList.Select(x => x.LanguageId).ToList();

        public string LanguageId
        {
            get => _languageId;
            // Resolves the request to a culture in LanguageList by exact, case-sensitive match.
            // For example "fr-FR" is kept, "fr-CA" falls back to "en-US", and null or empty takes
            // the device culture from ILocalize, keeping "de-DE" but turning "de-AT" into "en-US".
            set
            {
                try
                {
                    CultureInfo newCultureInfo;

                    if (string.IsNullOrEmpty(value))
                    {
                        // if none is set, use the system default

                        newCultureInfo = DependencyService.Get<ILocalize>().GetCurrentCultureInfo();

                        // If ILocalize returns null, the ?. yields null, no entry matches, and the
                        // default culture is used.
                        newCultureInfo = LanguageIdList.Any(x => x == newCultureInfo?.Name) ? newCultureInfo : new CultureInfo(DefaultLanguageId);
                    }
                    else if (LanguageIdList.All(x => x != value))
                    {
                        newCultureInfo = new CultureInfo(DefaultLanguageId);
                    }
                    else
                    {
                        newCultureInfo = new CultureInfo(value);
                    }

                    // The culture is applied before anything is stored, so if either call throws,
                    // the catch logs it and _languageId and the saved preference keep their old
                    // values.
                    LocalizedResources.strings.Culture = newCultureInfo;
                    DependencyService.Get<ILocalize>().SetLocale(newCultureInfo);

                    // The getter returns the resolved culture's Name, not the raw value passed in.
                    _languageId = newCultureInfo.Name;

                    Preferences.Set(LanguageIdKey, _languageId);
                }
                catch (Exception ex)
                {
                    ex.LogException();
                }
            }
        }

        #endregion


        #region Account Methods

        /// <summary>
        /// Only Email and Password are cleared, which is what makes IsUserSignedIn false; UserId,
        /// LastEventId and LanguageId stay saved. Returns true once these steps run, without
        /// waiting for push unregistration.
        /// </summary>
        public bool SignOut()
        {
            try
            {
                Email = string.Empty;
                Password = string.Empty;

                // The task is not awaited, so SignOut returns before unregistration finishes and
                // its bool result is discarded.
                Task.Run(async () => await UnregisterFromPushNotifications());

                // Drops the cached event list and the loaded event held by the other helpers.
                EventListHelper.Instance.MyEventList = null;
                SelectedEventHelper.Instance.UnloadEvent();

                return true;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return false;
            }
        }

        /// <summary>
        /// The token is cleared only when the platform service reports success; a false result or
        /// an exception leaves it stored.
        /// </summary>
        private async Task<bool> UnregisterFromPushNotifications()
        {
            try
            {
                // Instance is this same object, since the constructor is private and only the Lazy
                // creates one.
                var success = await DependencyService.Get<IPushNotifications>().UnregisterFromPushNotificationsAsync(Instance.PlatformNativePushNotificationToken);
                if (success)
                {
                    PlatformNativePushNotificationToken = null;
                }
                return success;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return false;
            }
        }

        public bool IsUserSignedIn()
        {
            try
            {
                // Both saved credentials must be non-empty; SignOut sets them to empty strings to
                // end the session.
                return !string.IsNullOrEmpty(Email) && !string.IsNullOrEmpty(Password);
            }
            catch (Exception ex)
            {
                ex.LogException();
                return false;
            }
        }

        /// <summary>
        /// These two timestamps live only in memory: they are not written to Preferences and are
        /// null after each start.
        /// </summary>
        public DateTime? LastAccountActivationEmailSendDateTime { get; set; }

        public DateTime? LastPasswordResetEmailSendDateTime { get; set; }

        #endregion


        #region Database Methods

        /// <summary>
        /// Every assignment passes through its setter, so each value is written back to
        /// Preferences. An exception stops the sequence, leaving later properties at their
        /// defaults. On a first run LanguageId gets an empty string and so resolves to the device
        /// culture.
        /// </summary>
        private void ReadFromDatabase()
        {
            try
            {
                Email = Preferences.Get(EmailKey, string.Empty);
                UserId = Preferences.Get(UserIdKey, 0);
                Password = Crypto.DecryptString(Preferences.Get(PasswordKey, string.Empty));
                LastEventId = Preferences.Get(LastEventIdKey, 0);
                LanguageId = Preferences.Get(LanguageIdKey, string.Empty);
                // A missing token loads as an empty string, not null.
                PlatformNativePushNotificationToken = Preferences.Get(PlatformNativePushNotificationTokenKey, string.Empty);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        #endregion
    }
}
