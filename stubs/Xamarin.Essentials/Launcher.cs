// Stand-in for Xamarin.Essentials' Launcher, Browser, Share and PhoneDialer: each prints one line saying what it would open.
using System;
using System.Drawing;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Launcher
    {
        // The apps this phone has: a browser, mail, phone, maps and a file viewer.
        private static readonly string[] HandledSchemes = { "http", "https", "mailto", "tel", "geo", "file" };

        /// <summary>
        /// Answers from a fixed scheme list instead of asking the system which apps can open the
        /// URI, as Xamarin.Essentials does: "geo:0,0" gives true, "sms:1" false.
        /// </summary>
        public static Task<bool> CanOpenAsync(string uri)
        {
            var colon = uri?.IndexOf(':') ?? -1;
            // An absolute path is a file: URI, as System.Uri reads it on Android.
            var scheme = colon > 0 ? uri.Substring(0, colon) : uri?.StartsWith("/") == true ? "file" : string.Empty;
            return Task.FromResult(Array.IndexOf(HandledSchemes, scheme.ToLowerInvariant()) >= 0);
        }

        /// <summary>
        /// Only prints a line; Xamarin.Essentials asks the system to open the URI.
        /// </summary>
        public static Task OpenAsync(string uri) => Print("launcher", "open " + uri);

        public static Task OpenAsync(Uri uri) => Print("launcher", "open " + uri?.OriginalString);

        public static Task OpenAsync(OpenFileRequest request) => Print("launcher", "open file " + request?.File?.FullPath);

        internal static Task Print(string what, string line)
        {
            Console.Out.WriteLine("[" + what + "] " + line);
            return Task.CompletedTask;
        }
    }

    public enum BrowserLaunchMode
    {
        SystemPreferred
    }

    public static class Browser
    {
        public static Task OpenAsync(Uri uri) => OpenAsync(uri, BrowserLaunchMode.SystemPreferred);

        public static Task OpenAsync(Uri uri, BrowserLaunchMode launchMode) => Launcher.Print("browser", "open " + uri?.OriginalString);
    }

    public static class Share
    {
        public static Task RequestAsync(ShareFileRequest request) => Launcher.Print("share", "file " + request?.File?.FullPath);
    }

    public static class PhoneDialer
    {
        public static void Open(string number) => Launcher.Print("phone", "dial " + number);
    }

    public abstract class FileBase
    {
        protected FileBase(string fullPath) => FullPath = fullPath;

        public string FullPath { get; }
    }

    public class ReadOnlyFile : FileBase
    {
        public ReadOnlyFile(string fullPath) : base(fullPath)
        {
        }
    }

    public class ShareFile : FileBase
    {
        public ShareFile(string fullPath) : base(fullPath)
        {
        }
    }

    public class OpenFileRequest
    {
        public ReadOnlyFile File { get; set; }
    }

    public class ShareFileRequest
    {
        public ShareFile File { get; set; }

        public Rectangle PresentationSourceBounds { get; set; }
    }
}
