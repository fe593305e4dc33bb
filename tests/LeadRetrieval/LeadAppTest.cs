using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using AndroidStandIn;
using Dalladex.Fentevik.LeadRetrieval.Android;
using Dalladex.Fentevik.LeadRetrieval.PCL.Helpers;
using Dalladex.Fentevik.LeadRetrieval.PCL.LocalizedResources;
using FentevikApi;

namespace Fentevik.Tests.LeadRetrieval
{
    /// <summary>
    /// A Lead Retrieval job run as a user runs it: the API replacement started in-process with a fresh
    /// store, a fresh preferences folder (a new install), and the app started through its MainActivity.
    /// </summary>
    public abstract class LeadAppTest : IDisposable
    {
        protected const string Lena = "lena@northwind.example";
        protected const string LenaPassword = "Booth-2035";
        protected const string HarbourExpo = "Harbour Tech Expo 2035";
        protected const string RetailSummit = "Nordic Retail Summit 2035";

        protected readonly ApiServer Server = ApiServer.Start();
        private readonly string _preferences = Path.Combine(Path.GetTempPath(), "fentevik-tests", Guid.NewGuid().ToString("N"));
        private readonly CultureInfo _culture = CultureInfo.CurrentCulture;
        private readonly CultureInfo _uiCulture = CultureInfo.CurrentUICulture;

        protected LeadAppTest()
        {
            Environment.SetEnvironmentVariable("FENTEVIK_LEAD_API_URL", Server.LeadApiUrl);
            Environment.SetEnvironmentVariable("FENTEVIK_PREFERENCES_DIR", _preferences);
        }

        protected Screen Screen { get; private set; }

        /// <summary>Starts the app, or starts it again as after a restart of its process.</summary>
        protected void StartApp()
        {
            Screen?.Dispose();
            ResetSingletons(reload: true);
            Screen = Launcher.Start(typeof(MainActivity).Assembly);
        }

        /// <summary>Sends the command and waits until the screen shows the text.</summary>
        protected void Do(string command, string thenShows)
        {
            Screen.Send(command);
            Screen.WaitFor(thenShows);
        }

        protected static string Page(string title) => $"=== {title} ===";

        /// <summary>Starts the app and goes through the log-in page's email step.</summary>
        protected void EnterEmail(string email)
        {
            StartApp();
            Screen.WaitFor(strings.EnterYourEmail);
            Screen.Send($"type {strings.Email} {email}");
            Screen.Send($"tap {strings.Next}");
        }

        /// <summary>Logs in as Lena (exhibitor staff at events 101 to 104); the event list shows.</summary>
        protected void LogIn()
        {
            EnterEmail(Lena);
            Screen.WaitFor(strings.EnterYourPassword);
            Screen.Send($"type {strings.Password} {LenaPassword}");
            Do($"tap {strings.LogIn}", Page(strings.EventList));
        }

        /// <summary>Logs in and picks the event; its capture page shows.</summary>
        protected void OpenEvent(string eventName)
        {
            LogIn();
            Do($"tap {eventName}", Page($"Northwind Tools : {eventName}"));
        }

        protected string[] Outbox(string pattern) => Directory.GetFiles(Server.OutboxDir, pattern).OrderBy(f => f).ToArray();

        public void Dispose()
        {
            Screen?.Dispose();
            Server.Dispose();
            Environment.SetEnvironmentVariable("FENTEVIK_LEAD_API_URL", null);
            Environment.SetEnvironmentVariable("FENTEVIK_PREFERENCES_DIR", null);
            ResetSingletons(reload: false);
            // The language setting sets the cultures of the thread that reads it.
            strings.Culture = null;
            CultureInfo.CurrentCulture = _culture;
            CultureInfo.CurrentUICulture = _uiCulture;
            if (Directory.Exists(_preferences)) Directory.Delete(_preferences, true);
        }

        /// <summary>
        /// The app's singletons live as long as the test process, where a real restart would make them
        /// anew: empty them as a new process finds them, then (reload) build them again from the
        /// preferences file.
        /// </summary>
        private static void ResetSingletons(bool reload)
        {
            const BindingFlags fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            foreach (var type in new[] { typeof(Settings), typeof(EventList), typeof(SelectedEvent) })
            {
                var instance = type.GetProperty("Instance").GetValue(null);
                foreach (var field in type.GetFields(fields))
                    field.SetValue(instance, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
                if (reload) type.GetConstructor(fields, null, Type.EmptyTypes, null).Invoke(instance, null);
            }
        }
    }
}
