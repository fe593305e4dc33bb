// Stands in for the Android-only parts of packages whose netstandard parts stand in stubs/ of their
// own: Xamarin.Essentials' Platform, Rg.Plugins.Popup's Popup.Init and ZXing.Net.Mobile.Forms'
// Android Platform.Init.
using Android.App;
using Android.Content.PM;
using Android.OS;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        /// <summary>The activity on screen (the one that called Init).</summary>
        public static Activity CurrentActivity { get; private set; }

        public static Android.Content.Context AppContext => Application.Context;

        public static void Init(Activity activity, Bundle bundle) => CurrentActivity = activity;

        /// <summary>Essentials' permission requests are answered at once by its stand-in, so no result waits here.</summary>
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }
    }
}

namespace Rg.Plugins.Popup
{
    public static class Popup
    {
        /// <summary>Popups are shown by the screen from the popup stack; there is no native layer to set up.</summary>
        public static void Init(Android.Content.Context context) { }
    }
}

namespace ZXing.Net.Mobile.Forms.Android
{
    public static class Platform
    {
        /// <summary>The scanner's camera view is the screen's "scan" command here; there is no renderer to register.</summary>
        public static void Init() { }
    }
}
