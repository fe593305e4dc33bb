/*
 * Sets up the Xamarin.Forms app. The constructor installs a plain MainPage. OnStart then starts
 * App Center analytics and crash reporting, restores the last selected event from settings, and
 * asks NavigationService to pick the real root page. Each startup step catches and logs its own
 * exception, so a failure in one does not stop the later steps.
 */
using System;
using Dalladex.Fentevik.LeadRetrieval.PCL.Helpers;
using Dalladex.Fentevik.LeadRetrieval.PCL.Helpers.Extensions;
using Xamarin.Forms;

namespace Dalladex.Fentevik.LeadRetrieval.PCL
{
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();

            // This placeholder is normally replaced in OnStart, when NavigationService sets
            // Application.Current.MainPage to a RootPage.
            MainPage = new MainPage();
        }

        protected override void OnStart()
        {
            try
            {
                Microsoft.AppCenter.AppCenter.Start(
                    "uwp=<uwp-app-secret>;" +
                    "ios=<ios-app-secret>;" +
                    "android=<android-app-secret>",
                    typeof(Microsoft.AppCenter.Analytics.Analytics),
                    typeof(Microsoft.AppCenter.Crashes.Crashes));
            }
            catch (Exception e)
            {
                e.LogException();
            }

            base.OnStart();

            // This must run before GoToHomePage, because GoToHomePage checks
            // SelectedEvent.Instance.IsLoaded() to choose between the capture-lead root and the
            // event-list root.
            LoadLastEvent();

            NavigationService.GoToHomePage();
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }

        private static void LoadLastEvent()
        {
            try
            {
                // The null check guards the int cast below. The IsLoaded check stops an event that
                // is already in memory from being loaded again.
                if (Settings.Instance.LastEventId != null && !SelectedEvent.Instance.IsLoaded())
                {
                    SelectedEvent.Instance.Load((int)Settings.Instance.LastEventId);
                }
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }
    }
}
