/*
 * Starts the Android app: sets up the cross-platform UI and image libraries, loads the shared
 * application, and asks for notification permission on newer Android versions. OnCreate runs every
 * Init call before LoadApplication, and permission results go to Xamarin.Essentials so its pending
 * requests can finish.
 */
using System;
using Android;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using AndroidX.AppCompat.App;
using FFImageLoading.Forms.Platform;
using Firebase.Messaging;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.Interfaces;
using Rg.Plugins.Popup;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Dalladex.Fentevik.Guide.Android
{
  /// <summary>
  /// Handling screen size and orientation changes here means rotation does not recreate the
  /// activity.
  /// </summary>
  [Activity(Label = "Fentevik Guide",
            Icon = "@mipmap/ic_launcher",
            RoundIcon = "@mipmap/ic_launcher_round",
            MainLauncher = true,
            ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation,
            ScreenOrientation = ScreenOrientation.SensorPortrait,
            Theme = "@style/StartUpAppTheme")]
  public class MainActivity : FormsAppCompatActivity
  {
    protected override void OnCreate(Bundle savedInstanceState)
    {
      base.OnCreate(savedInstanceState);
      // The app stays in light mode whatever the system setting is.
      AppCompatDelegate.DefaultNightMode = AppCompatDelegate.ModeNightNo;
      Xamarin.Essentials.Platform.Init(this, savedInstanceState);
      Popup.Init(this);
      Forms.Init(this, savedInstanceState);
      FormsMaterial.Init(this, savedInstanceState);
      CachedImageRenderer.Init(true);
      LoadApplication(new PCL.App());
    }

    protected override void OnApplyThemeResource(Resources.Theme theme, int resid, bool first)
    {
      // The requested resid is ignored, so the theme switches from the startup theme to MainTheme.
      base.OnApplyThemeResource(theme, Resource.Style.MainTheme, first);
    }

    public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
    {
      // Without this forwarding, awaited Xamarin.Essentials permission requests would never
      // complete.
      Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
      base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
    }

    protected override void OnStart()
    {
      try
      {
        base.OnStart();
        var permissions = new[] { Manifest.Permission.PostNotifications };
        // PostNotifications needs a runtime request only from API 33, so on API 31, for example,
        // the method returns here.
        if ((int)Build.VERSION.SdkInt < 33) return;
        if (CheckSelfPermission(Manifest.Permission.PostNotifications) is not Permission.Granted)
        {
          RequestPermissions(permissions, 0);
        }
      }
      catch (Exception exception)
      {
        // A failure is logged and does not stop startup.
        exception.LogException();
      }
    }
  }
}
