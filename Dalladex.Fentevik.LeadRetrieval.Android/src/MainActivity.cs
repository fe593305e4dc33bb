/*
 * Sole launcher activity: it initializes each platform library, then hosts the shared
 * Xamarin.Forms App and forwards permission results.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Dalladex.Fentevik.LeadRetrieval.Android
{
  /// <summary>
  /// Rotation and resizing are declared as handled here, so Android does not recreate the activity
  /// and the loaded App keeps its state.
  /// </summary>
  [Activity(Label = "Fentevik Leads",
            MainLauncher = true,
            ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation,
            ScreenOrientation = ScreenOrientation.SensorPortrait,
            Theme = "@style/MainTheme")]
  public class MainActivity : FormsAppCompatActivity
  {
    protected override void OnCreate(Bundle savedInstanceState)
    {
      base.OnCreate(savedInstanceState);
      Xamarin.Essentials.Platform.Init(this, savedInstanceState);
      Forms.Init(this, savedInstanceState);
      FormsMaterial.Init(this, savedInstanceState);
      ZXing.Net.Mobile.Forms.Android.Platform.Init();
      // LoadApplication comes last, so the App is built only after Essentials, Forms, Material and
      // the ZXing scanner are initialized.
      LoadApplication(new PCL.App());
    }

    public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
    {
      // Xamarin.Essentials must see the results (the scanner's camera permission among them).
      Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
      base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
    }
  }
}
