// Stands in for AndroidX.AppCompat (AppCompatActivity and the night-mode setting).
namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : Android.App.Activity { }

    public static class AppCompatDelegate
    {
        public const int ModeNightNo = 1;

        public static int DefaultNightMode { get; set; }
    }
}
