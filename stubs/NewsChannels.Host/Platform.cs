// Stand-in for the phone platform that loads the app: the least of Xamarin.Forms' platform
// services that lets the app run in a console, with no renderer. Dialogs wait in a queue for the
// host (or a test) to answer them, and the HTTP requests in flight are counted so that the host
// knows when the app has settled.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace NewsChannels.Host
{
    public class Platform : IPlatformServices, ISystemResourcesProvider,
        IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
    {
        private static int requestsInFlight;
        private static bool started;

        /// <summary>
        /// AlertArguments, ActionSheetArguments and PromptArguments, each waiting for its SetResult.
        /// </summary>
        public static ConcurrentQueue<object> Dialogs { get; } = new ConcurrentQueue<object>();

        public static bool RequestsInFlight => Volatile.Read(ref requestsInFlight) > 0;

        /// <summary>
        /// Does the platform's part, then creates the app, whose main page is then shown.
        /// </summary>
        public static App Start()
        {
            if (!started)
            {
                started = true;
                var platform = new Platform();
                Device.PlatformServices = platform;
                Device.Info = new PhoneScreen();
                DependencyService.RegisterSingleton<ISystemResourcesProvider>(platform);
                DiagnosticListener.AllListeners.Subscribe(platform);
                MessagingCenter.Subscribe<Page, AlertArguments>(platform, Page.AlertSignalName, (page, args) => Dialogs.Enqueue(args));
                MessagingCenter.Subscribe<Page, ActionSheetArguments>(platform, Page.ActionSheetSignalName, (page, args) => Dialogs.Enqueue(args));
                MessagingCenter.Subscribe<Page, PromptArguments>(platform, Page.PromptSignalName, (page, args) => Dialogs.Enqueue(args));
            }

            var app = new App();
            app.MainPage.IsPlatformEnabled = true;
            return app;
        }

        public bool IsInvokeRequired => false;

        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public string RuntimePlatform => "Console";

        /// <summary>
        /// Runs the action at once on the calling thread here, where the phone platforms post it to
        /// the UI thread.
        /// </summary>
        public void BeginInvokeOnMainThread(Action action) => action();

        /// <summary>
        /// Ticks never come here, so animations do not advance.
        /// </summary>
        public Ticker CreateTicker() => new StoppedTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input)));

        /// <summary>
        /// Every named font size is 14 here, where phone platforms give a size per NamedSize.
        /// </summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => 14;

        public Color GetNamedColor(string name) => Color.Default;

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => new HttpClient().GetStreamAsync(uri, cancellationToken);

        public IIsolatedStorageFile GetUserStoreForApplication() => new CacheFolder();

        /// <summary>
        /// Throws here, unlike phone platforms, which open the URI in the browser.
        /// </summary>
        public void OpenUriAction(Uri uri) => throw new NotSupportedException();

        public void QuitApplication() => throw new NotSupportedException();

        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(Size.Zero);

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            // The callback runs on a thread-pool thread here, where phone platforms run it on the
            // UI thread.
            Task.Run(async () =>
            {
                do
                {
                    await Task.Delay(interval);
                }
                while (callback());
            });
        }

        public IResourceDictionary GetSystemResources() => new ResourceDictionary();

        public void OnNext(DiagnosticListener listener)
        {
            if (listener.Name == "HttpHandlerDiagnosticListener")
            {
                listener.Subscribe(this);
            }
        }

        public void OnNext(KeyValuePair<string, object> value)
        {
            if (value.Key == "System.Net.Http.HttpRequestOut.Start")
            {
                Interlocked.Increment(ref requestsInFlight);
            }
            else if (value.Key == "System.Net.Http.HttpRequestOut.Stop")
            {
                Interlocked.Decrement(ref requestsInFlight);
            }
        }

        public void OnCompleted()
        {
        }

        public void OnError(Exception error)
        {
        }

        /// <summary>
        /// The image cache's folder, under the temporary folder.
        /// </summary>
        private class CacheFolder : IIsolatedStorageFile
        {
            private static string At(string path) => Path.Combine(Path.GetTempPath(), "NewsChannels.Host", path);

            public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(At(path)));

            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(At(path)));

            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(At(path)));

            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(At(path))));

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) =>
                Task.FromResult<Stream>(File.Open(At(path), mode, access, share));
        }

        private class PhoneScreen : DeviceInfo
        {
            public override Size PixelScreenSize => new Size(1080, 1920);

            public override Size ScaledScreenSize => new Size(360, 640);

            public override double ScalingFactor => 3;
        }

        /// <summary>
        /// Nothing is animated without a renderer.
        /// </summary>
        private class StoppedTicker : Ticker
        {
            protected override void EnableTimer()
            {
            }

            protected override void DisableTimer()
            {
            }
        }
    }
}
