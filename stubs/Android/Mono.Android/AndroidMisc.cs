// Stands in for the smaller parts of Mono.Android: Android.Manifest, Android.Runtime, Android.Util,
// Android.Provider, Android.Media, Android.Net, Android.Text(.Style).
using System;

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string PostNotifications = "android.permission.POST_NOTIFICATIONS";
        }
    }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute { }

    public static class ResourceIdManager
    {
        /// <summary>Resource ids are the designer files' constants here; there is nothing to update.</summary>
        public static void UpdateIdValues() { }
    }
}

namespace Android.Util
{
    public enum ComplexUnitType
    {
        Dip = 1,
    }

    public class DisplayMetrics : Java.Lang.Object
    {
        /// <summary>A 420 dpi phone screen.</summary>
        public float Density { get; } = 2.625f;
    }

    public static class TypedValue
    {
        /// <summary>
        /// The unit is not looked at here: every value is multiplied by Density, whereas Android
        /// converts by unit, leaving pixels unchanged and using the font scale for sp.
        /// </summary>
        public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics) => value * metrics.Density;
    }
}

namespace Android.Provider
{
    public static class MediaStore
    {
        public const string ActionImageCapture = "android.media.action.IMAGE_CAPTURE";
    }
}

namespace Android.Net
{
    public sealed class Uri : Java.Lang.Object
    {
        private readonly string _uri;

        private Uri(string uri) => _uri = uri;

        public static Uri Parse(string uri) => new Uri(uri);

        public static Uri FromFile(Java.IO.File file) => new Uri(new System.Uri(file.AbsolutePath).AbsoluteUri);

        public override string ToString() => _uri;
    }
}

namespace Android.Media
{
    public enum RingtoneType
    {
        Notification = 2,
    }

    public enum AudioUsageKind
    {
        Notification = 5,
    }

    public static class RingtoneManager
    {
        /// <summary>
        /// The type is not looked at here, so every type gives this address; Android gives a
        /// different default for ringtones and alarms.
        /// </summary>
        public static Android.Net.Uri GetDefaultUri(RingtoneType type) => Android.Net.Uri.Parse("content://settings/system/notification_sound");
    }

    public class AudioAttributes : Java.Lang.Object
    {
        private AudioAttributes(AudioUsageKind usage) => Usage = usage;

        public AudioUsageKind Usage { get; }

        public class Builder : Java.Lang.Object
        {
            private AudioUsageKind _usage;

            public Builder SetUsage(AudioUsageKind usage) { _usage = usage; return this; }

            public AudioAttributes Build() => new AudioAttributes(_usage);
        }
    }
}

namespace Android.Text
{
    /// <summary>Placeholder: the heads only import this namespace.</summary>
    public static class TextUtils
    {
        public static bool IsEmpty(string text) => string.IsNullOrEmpty(text);
    }
}

namespace Android.Text.Style
{
    /// <summary>Placeholder: the heads only import this namespace.</summary>
    public class URLSpan : Java.Lang.Object
    {
        public URLSpan(string url) => URL = url;

        public string URL { get; }
    }
}
