/*
 * Sets up the Xamarin.Forms application: the constructor loads the XAML and installs MainPage as
 * the root page, and OnStart starts App Center analytics and crash reporting before handing
 * control to NavigationService.LaunchApp.
 */
using System;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL
{
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();

            MainPage = new MainPage();
        }

        protected override void OnStart()
        {
            try
            {
                AppCenter.Start(
                    "uwp=YOUR_UWP_APP_SECRET;" +
                    "android=YOUR_ANDROID_APP_SECRET;" +
                    "ios=YOUR_IOS_APP_SECRET",
                    typeof(Analytics), typeof(Crashes));
            }
            catch (Exception exception)
            {
                // A failure to start App Center is logged instead of thrown, so the app still
                // launches.
                exception.LogException();
            }

            base.OnStart();
            NavigationService.LaunchApp();
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }
    }
}
