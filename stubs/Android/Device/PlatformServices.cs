// Stands in for Xamarin.Forms.Platform.Android's platform services, device info, ticker and system
// styles: what Forms.Init installs so that Device.*, DependencyService and timers work.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace AndroidStandIn
{
    internal sealed class AndroidPlatformServices : IPlatformServices
    {
        private static readonly HttpClient Http = new HttpClient();
        private readonly UiLoop _loop = UiLoop.Current ?? throw new InvalidOperationException("Start the app through AndroidStandIn.Launcher.");
        private readonly HashSet<Timer> _timers = new HashSet<Timer>();

        public bool IsInvokeRequired => !_loop.IsUiThread;

        public string RuntimePlatform => Device.Android;

        /// <summary>
        /// This is always Light here, whereas on Android the theme follows the device's night-mode
        /// setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => _loop.Post(action);

        public Ticker CreateTicker() => new LoopTicker(_loop);

        /// <summary>The app's own assemblies: the head and what it references.</summary>
        public Assembly[] GetAssemblies() => Launcher.AppAssemblies.ToArray();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input) =>
            string.Concat(MD5.HashData(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));

        /// <summary>Android's text sizes in scaled pixels.</summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Caption: return 12;
                case NamedSize.Header: return 96;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                default: return 14;
            }
        }

        /// <summary>
        /// Every name gives Color.Default here, whereas Xamarin.Forms on Android maps its named
        /// platform colours to Android colour resources.
        /// </summary>
        public Color GetNamedColor(string name) => Color.Default;

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => Http.GetStreamAsync(uri, cancellationToken);

        /// <summary>
        /// Isolated storage is one fixed folder under the machine's temp path, so it outlasts each
        /// start and is shared by every app run here. On Android it lies in the app's own storage.
        /// </summary>
        public IIsolatedStorageFile GetUserStoreForApplication() => new FolderStorage(Path.Combine(Path.GetTempPath(), "android-isolated-storage"));

        /// <summary>No other app runs here: the link is printed.</summary>
        public void OpenUriAction(Uri uri) => Console.WriteLine($"[open] {uri}");

        /// <summary>Calls back on the UI loop after each interval while the callback returns true.</summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ =>
            {
                lock (_timers) _timers.Remove(timer);
                timer.Dispose();
                _loop.Post(() =>
                {
                    if (callback()) StartTimer(interval, callback);
                });
            });
            lock (_timers) _timers.Add(timer);
            timer.Change(interval, Timeout.InfiniteTimeSpan);
        }

        public void QuitApplication() => _loop.Stop();

        /// <summary>Nothing is measured natively here.</summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(Size.Zero);

        /// <summary>Animation frames come from a 60 Hz timer on the UI loop.</summary>
        private sealed class LoopTicker : Ticker
        {
            private readonly UiLoop _loop;
            private Timer _timer;

            public LoopTicker(UiLoop loop) => _loop = loop;

            protected override void EnableTimer() =>
                _timer = new Timer(_ => _loop.Post(() => SendSignals()), null, 16, 16);

            protected override void DisableTimer()
            {
                _timer?.Dispose();
                _timer = null;
            }
        }

        private sealed class FolderStorage : IIsolatedStorageFile
        {
            private readonly string _root;

            public FolderStorage(string root)
            {
                _root = root;
                Directory.CreateDirectory(root);
            }

            private string Full(string path) => Path.Combine(_root, path);

            public Task CreateDirectoryAsync(string path)
            {
                Directory.CreateDirectory(Full(path));
                return Task.CompletedTask;
            }

            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) =>
                Task.FromResult<Stream>(new FileStream(Full(path), mode, access));

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) =>
                Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
        }
    }

    internal sealed class AndroidDeviceInfo : DeviceInfo
    {
        public AndroidDeviceInfo() => CurrentOrientation = DeviceOrientation.Portrait;

        /// <summary>
        /// The screen is a fixed 1080×2340 portrait display at scale 2.625, which is about 411×891
        /// units. On a device these values come from its display.
        /// </summary>
        public override Size PixelScreenSize => new Size(1080, 2340);

        public override Size ScaledScreenSize => new Size(PixelScreenSize.Width / ScalingFactor, PixelScreenSize.Height / ScalingFactor);

        public override double ScalingFactor => 2.625;
    }

    /// <summary>The styles that Device.Styles names, with Android's text sizes.</summary>
    internal sealed class SystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary
        {
            [Device.Styles.TitleStyleKey] = TextStyle(24),
            [Device.Styles.SubtitleStyleKey] = TextStyle(16),
            [Device.Styles.BodyStyleKey] = TextStyle(14),
            [Device.Styles.ListItemTextStyleKey] = TextStyle(16),
            [Device.Styles.ListItemDetailTextStyleKey] = TextStyle(14),
            [Device.Styles.CaptionStyleKey] = TextStyle(12),
        };

        private static Style TextStyle(double fontSize) =>
            new Style(typeof(Label)) { Setters = { new Setter { Property = Label.FontSizeProperty, Value = fontSize } } };
    }
}
