// Stands in for Mono.Android's Android.Content (contexts, intents), .PM and .Res, and Android.OS
// (bundle, build version, external storage folders).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Content.PM;
using Android.Content.Res;

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        /// <summary>Permissions the user granted on this device (the launcher clears them for a fresh start).</summary>
        internal static readonly HashSet<string> GrantedPermissions = new HashSet<string>();

        public Resources Resources => Resources.Device;

        public PackageManager PackageManager => PackageManager.Device;

        public Permission CheckSelfPermission(string permission) =>
            GrantedPermissions.Contains(permission) ? Permission.Granted : Permission.Denied;
    }

    public class ContextWrapper : Context { }

    [Flags]
    public enum ActivityFlags
    {
        ClearTop = 67108864,
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionGetContent = "android.intent.action.GET_CONTENT";
        public const string ActionView = "android.intent.action.VIEW";
        private const string ActionChooser = "android.intent.action.CHOOSER";

        private readonly Dictionary<string, string> _extras = new Dictionary<string, string>();
        private string _action;
        private string _type;
        private string _component;
        private Android.Net.Uri _data;
        private ActivityFlags _flags;

        public Intent() { }

        public Intent(string action) => _action = action;

        public Intent(Context packageContext, Type type) => _component = type.FullName;

        public Intent SetType(string type) { _type = type; return this; }

        public Intent SetAction(string action) { _action = action; return this; }

        public Intent SetDataAndType(Android.Net.Uri data, string type) { _data = data; _type = type; return this; }

        internal string Action => _action;
        internal string Type => _type;
        internal Android.Net.Uri Data => _data;

        public Intent AddFlags(ActivityFlags flags) { _flags |= flags; return this; }

        public Intent PutExtra(string name, string value) { _extras[name] = value; return this; }

        /// <summary>
        /// The target goes in as its printed text under a "target" extra, and the title under
        /// "title", where Android puts the target intent and title under EXTRA_INTENT and
        /// EXTRA_TITLE.
        /// </summary>
        public static Intent CreateChooser(Intent target, string title) =>
            new Intent(ActionChooser).PutExtra("title", title).PutExtra("target", target.ToString());

        /// <summary>
        /// The text is the parts that are set, followed by the extras, all joined by spaces, unlike
        /// Android's Intent.toString, which gives the form "Intent { act=... }".
        /// </summary>
        public override string ToString() =>
            string.Join(" ", new[] { _action, _type, _component, _flags == 0 ? null : _flags.ToString() }.Where(s => s != null)
                .Concat(_extras.Select(e => $"{e.Key}={e.Value}")));
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 128,
        ScreenSize = 1024,
    }

    public enum ScreenOrientation
    {
        SensorPortrait = 7,
    }

    public enum Permission
    {
        Denied = -1,
        Granted = 0,
    }

    [Flags]
    public enum PackageInfoFlags
    {
        MatchDefaultOnly = 65536,
    }

    public class ResolveInfo : Java.Lang.Object { }

    public class PackageManager : Java.Lang.Object
    {
        internal static readonly PackageManager Device = new PackageManager();

        /// <summary>The phone's file viewer is the one activity here that views files: it takes a file: URI of any type MimeTypeMap knows.</summary>
        public IList<ResolveInfo> QueryIntentActivities(Intent intent, PackageInfoFlags flags) =>
            intent.Action == Intent.ActionView && intent.Data?.ToString().StartsWith("file:") == true
                && Android.Webkit.MimeTypeMap.Singleton.HasMimeType(intent.Type)
                ? new List<ResolveInfo> { new ResolveInfo() }
                : new List<ResolveInfo>();
    }
}

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        internal static readonly Resources Device = new Resources();

        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();

        public class Theme : Java.Lang.Object { }
    }

    public class ColorStateList : Java.Lang.Object
    {
        internal ColorStateList(Android.Graphics.Color color) => DefaultColor = color;

        internal Android.Graphics.Color DefaultColor { get; }
    }
}

namespace Android.OS
{
    public sealed class Bundle : Java.Lang.Object { }

    public enum BuildVersionCodes
    {
        O = 26,
        Tiramisu = 33,
    }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>The stand-in device runs Android 13.</summary>
            public static BuildVersionCodes SdkInt { get; internal set; } = BuildVersionCodes.Tiramisu;
        }
    }

    public static class Environment
    {
        public static string DirectoryDownloads => "Download";

        /// <summary>The device's shared storage is a folder in the temporary folder; its public folders exist.</summary>
        public static Java.IO.File GetExternalStoragePublicDirectory(string type)
        {
            var path = Path.Combine(Path.GetTempPath(), "android-storage", type);
            // This stub creates the folder, unlike Android, where the public folder may not exist
            // yet and the caller has to create it.
            Directory.CreateDirectory(path);
            return new Java.IO.File(path);
        }
    }
}
