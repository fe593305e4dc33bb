using System;
using System.Reflection;
using Dalladex.Fentevik.LeadRetrieval.Android;
using Dalladex.Fentevik.LeadRetrieval.PCL.Helpers;
using Dalladex.Fentevik.LeadRetrieval.PCL.LocalizedResources;

namespace Fentevik.Tests.LeadRetrieval
{
    /// <summary>
    /// A Lead Retrieval job run as a user runs it: the API replacement started in-process with a fresh
    /// store, a fresh install, and the app started through its MainActivity.
    /// </summary>
    public abstract class LeadAppTest : AppTest
    {
        protected const string HarbourExpo = "Harbour Tech Expo 2035";
        protected const string RetailSummit = "Nordic Retail Summit 2035";

        protected LeadAppTest() : base(typeof(MainActivity).Assembly, "FENTEVIK_LEAD_API_URL", server => server.LeadApiUrl)
        {
        }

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

        /// <summary>
        /// The app's singletons are emptied as a new process finds them, then (starting) built again
        /// from the preferences file.
        /// </summary>
        protected override void ForgetAppState(bool starting)
        {
            const BindingFlags fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            foreach (var type in new[] { typeof(Settings), typeof(EventList), typeof(SelectedEvent) })
            {
                var instance = type.GetProperty("Instance").GetValue(null);
                foreach (var field in type.GetFields(fields))
                    field.SetValue(instance, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
                if (starting) type.GetConstructor(fields, null, Type.EmptyTypes, null).Invoke(instance, null);
            }
            // The language setting sets the cultures of the thread that reads it.
            if (!starting) strings.Culture = null;
        }
    }
}
