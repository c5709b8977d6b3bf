// The host's stand-in for Xamarin.Forms' platform (Forms.Init on the phone): a main thread that runs posted
// work in order, the platform services Forms asks for, and the page shown on top, for a run with no screen.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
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

namespace obbeRa.Host
{
    /// <summary>
    /// A SynchronizationContext backed by a single FIFO queue. Post, Send and Invoke add closures,
    /// and whichever thread calls Run drains them one at a time, so queued work never overlaps.
    /// </summary>
    public class MainThread : SynchronizationContext
    {
        private readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();

        /// <summary>
        /// Stays null until Start or Run sets it; IsInvokeRequired and Send both compare against
        /// it.
        /// </summary>
        public Thread Thread { get; private set; }

        public override void Post(SendOrPostCallback d, object state) => queue.Add(() => d(state));

        /// <summary>
        /// Runs inline when already on the main thread, because queueing and waiting there would
        /// block the only thread that drains the queue.
        /// </summary>
        public override void Send(SendOrPostCallback d, object state)
        {
            if (Thread.CurrentThread == Thread)
            {
                d(state);
                return;
            }
            using (var done = new ManualResetEventSlim())
            {
                // The finally block releases the waiting caller even when the callback throws; the
                // exception itself is raised on the main thread and is not returned here.
                queue.Add(() => { try { d(state); } finally { done.Set(); } });
                done.Wait();
            }
        }

        public void Invoke(Action action) => queue.Add(action);

        /// <summary>
        /// Runs posted work on the calling thread until the token is cancelled.
        /// </summary>
        public void Run(CancellationToken token)
        {
            // Recorded before the loop starts, so work queued from inside an action finds itself
            // on the main thread.
            Thread = Thread.CurrentThread;
            // Installing this context makes awaits inside queued work resume through Post, back on
            // this thread.
            SetSynchronizationContext(this);
            try
            {
                // Blocks while the queue is empty; cancelling the token ends the wait with an
                // OperationCanceledException, which the catch turns into a normal return.
                foreach (var action in queue.GetConsumingEnumerable(token))
                {
                    action();
                }
            }
            catch (OperationCanceledException)
            {
            }
        }

        /// <summary>
        /// Starts a thread that runs posted work, for a caller that is not itself the main thread.
        /// </summary>
        public static MainThread Start()
        {
            var mainThread = new MainThread();
            var started = new ManualResetEventSlim();
            // A background thread, so it never keeps the process alive; CancellationToken.None
            // means it drains the queue for the life of the process.
            var thread = new Thread(() =>
            {
                // Set here as well as in Run, and before started is signalled, so Thread is valid
                // as soon as Start returns.
                mainThread.Thread = Thread.CurrentThread;
                started.Set();
                mainThread.Run(CancellationToken.None);
            }) { IsBackground = true, Name = "main" };
            thread.Start();
            started.Wait();
            return mainThread;
        }

        /// <summary>
        /// Runs the function on the main thread and waits for the task it returns.
        /// </summary>
        public T Run<T>(Func<Task<T>> function, int timeoutMilliseconds = 60000)
        {
            var result = new TaskCompletionSource<T>();
            // The async lambda becomes an Action. It runs on the main thread until its first
            // await, and each continuation is posted back through this context.
            Invoke(async () =>
            {
                try
                {
                    result.SetResult(await function());
                }
                catch (Exception ex)
                {
                    result.SetException(ex);
                }
            });
            // Blocks the caller, so it must run on a thread other than the main one, whose queue
            // the continuations need. On timeout the work keeps running and a TimeoutException is
            // thrown.
            if (!result.Task.Wait(timeoutMilliseconds))
            {
                throw new TimeoutException("The main thread did not finish in time.");
            }
            // Task.Result rethrows a failure from the function wrapped in an AggregateException.
            return result.Task.Result;
        }
    }

    /// <summary>
    /// Answers Xamarin.Forms' platform questions for the host. Invokes go to the MainThread queue,
    /// while sizes, theme and colours are fixed values.
    /// </summary>
    public class HostPlatformServices : IPlatformServices
    {
        private readonly MainThread mainThread;

        public HostPlatformServices(MainThread mainThread)
        {
            this.mainThread = mainThread;
        }

        public bool IsInvokeRequired => Thread.CurrentThread != mainThread.Thread;

        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        /// <summary>
        /// Reporting Android makes Device.RuntimePlatform checks and OnPlatform values take their
        /// Android branch.
        /// </summary>
        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action) => mainThread.Invoke(action);

        public Ticker CreateTicker() => new HostTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
            {
                // Produces the lowercase hex of the MD5 of the input's UTF-8 bytes, so 16 hash
                // bytes become a 32-character string.
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
            }
        }

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            // Fixed sizes stand in for the platform's; Medium and Default both fall through to 14.
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 12;
                case NamedSize.Large: return 22;
                case NamedSize.Title: return 24;
                case NamedSize.Header: return 96;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            using (var client = new HttpClient())
            {
                var response = await client.GetAsync(uri, cancellationToken);
                return await response.Content.ReadAsStreamAsync();
            }
        }

        public IIsolatedStorageFile GetUserStoreForApplication() => new HostStorage(Xamarin.Essentials.FileSystem.CacheDirectory);

        public void OpenUriAction(Uri uri) => Xamarin.Essentials.Launcher.Requested?.Invoke(uri.ToString());

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            // Declared before assignment so that the callback can dispose of the timer it belongs
            // to.
            Timer timer = null;
            // Ticks arrive on thread-pool threads and are marshalled to the main thread, so the
            // callback runs there. Returning false disposes the timer and stops later ticks;
            // returning true keeps it repeating every interval.
            timer = new Timer(_ => mainThread.Invoke(() =>
            {
                if (!callback())
                {
                    timer.Dispose();
                }
            }), null, interval, interval);
        }

        public void QuitApplication() => Environment.Exit(0);

        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(100, 40));

        private class HostTicker : Ticker
        {
            private Timer timer;

            /// <summary>
            /// A 16 ms period gives about 62 ticks a second. SendSignals runs on the main thread
            /// through Device.BeginInvokeOnMainThread, which these services route to the queue.
            /// </summary>
            protected override void EnableTimer() => timer = new Timer(_ => Device.BeginInvokeOnMainThread(() => SendSignals()), null, 16, 16);

            protected override void DisableTimer() => timer?.Dispose();
        }
    }

    /// <summary>
    /// The app's isolated storage (the image cache of UriImageSource) in a folder of this machine.
    /// </summary>
    public class HostStorage : IIsolatedStorageFile
    {
        private readonly string root;

        public HostStorage(string root)
        {
            this.root = root;
        }

        /// <summary>
        /// Relative paths resolve under root; Path.Combine returns an already rooted path
        /// unchanged.
        /// </summary>
        private string Full(string path) => Path.Combine(root, path);

        public Task CreateDirectoryAsync(string path)
        {
            Directory.CreateDirectory(Full(path));
            return Task.CompletedTask;
        }

        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => Task.FromResult<Stream>(File.Open(Full(path), mode, access));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(File.Open(Full(path), mode, access, share));
    }

    public class HostDeviceInfo : DeviceInfo
    {
        /// <summary>
        /// 1080 by 1920 pixels divided by the scaling factor of 3 gives the 360 by 640 scaled size
        /// below.
        /// </summary>
        public override Size PixelScreenSize => new Size(1080, 1920);

        public override Size ScaledScreenSize => new Size(360, 640);

        public override double ScalingFactor => 3;
    }

    public class HostSystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>
    /// Follows the page on top (the main page, its navigation stack and the modal stack), enables it and
    /// sends it Appearing as the phone's renderers do, loads its web views, and tells who listens which page is shown.
    /// </summary>
    public class PageWatcher
    {
        /// <summary>
        /// The page last reported as shown; the new top is compared against it to skip repeated
        /// updates.
        /// </summary>
        private Page shown;
        /// <summary>
        /// Kept in a field so the same delegate can be removed and re-added, leaving one
        /// subscription per navigation page however often Update runs.
        /// </summary>
        private EventHandler<NavigationEventArgs> onStackChanged;

        public event Action<Page> Shown;

        public Page Current => shown;

        /// <summary>
        /// Update runs when MainPage changes, on a modal push or pop, on a navigation push or pop,
        /// and once right away for the current page.
        /// </summary>
        public void Watch(Application application)
        {
            onStackChanged = (sender, e) => Update(application);
            application.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage))
                {
                    Update(application);
                }
            };
            application.ModalPushed += (sender, e) => Update(application);
            application.ModalPopped += (sender, e) => Update(application);
            Update(application);
        }

        private void Update(Application application)
        {
            // A modal page covers the main page, so the last modal page wins; when there is none,
            // MainPage itself is used.
            var top = application.MainPage?.Navigation.ModalStack.LastOrDefault() ?? application.MainPage;
            if (top is NavigationPage navigationPage)
            {
                navigationPage.Pushed -= onStackChanged;
                navigationPage.Popped -= onStackChanged;
                navigationPage.Pushed += onStackChanged;
                navigationPage.Popped += onStackChanged;
                top = navigationPage.CurrentPage;
            }
            // Returns early when there is no page or the top page has not changed, so Appearing is
            // never sent twice in a row.
            if (top == null || top == shown)
            {
                return;
            }
            shown?.SendDisappearing();
            shown = top;
            // Enables the page and each of its visual ancestors; the loop stops at the first
            // parent that is not a VisualElement, such as the Application.
            for (Element element = top; element is VisualElement visualElement; element = element.Parent)
            {
                ((IVisualElementController)visualElement).IsPlatformEnabled = true;
            }
            // A tabbed page shows its tabs too, and dialogs open on the current tab.
            foreach (var tab in (top as MultiPage<Page>)?.Children ?? Enumerable.Empty<Page>())
            {
                ((IVisualElementController)tab).IsPlatformEnabled = true;
            }
            // Listeners learn of the page before its Appearing handlers run.
            Shown?.Invoke(top);
            top.SendAppearing();
            foreach (var webView in WebViews(top))
            {
                // Removed first so that a page shown again does not get the handler twice.
                webView.PropertyChanged -= OnWebViewPropertyChanged;
                webView.PropertyChanged += OnWebViewPropertyChanged;
                Load(webView);
            }
        }

        /// <summary>
        /// Walks LogicalChildren depth-first; the children of a web view are not searched.
        /// </summary>
        private static IEnumerable<WebView> WebViews(Element element) =>
            element.LogicalChildren.SelectMany(child => child is WebView webView ? new[] { webView } : WebViews(child));

        private static void OnWebViewPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == WebView.SourceProperty.PropertyName)
            {
                Load((WebView)sender);
            }
        }

        /// <summary>
        /// Does what the phone's web view renderer does: loads the view's URL and sends Navigated with the outcome.
        /// </summary>
        private static async void Load(WebView webView)
        {
            // Only URL sources are fetched; HTML sources and empty URLs get no request and no
            // Navigated event.
            if (!(webView.Source is UrlWebViewSource source) || string.IsNullOrEmpty(source.Url))
            {
                return;
            }
            // Stays Failure when the request throws or returns a non-success status: a 404 gives
            // Failure, and a 200 gives Success.
            var result = WebNavigationResult.Failure;
            try
            {
                using (var client = new HttpClient())
                using (var response = await client.GetAsync(source.Url))
                {
                    result = response.IsSuccessStatusCode ? WebNavigationResult.Success : WebNavigationResult.Failure;
                }
            }
            catch (Exception)
            {
            }
            webView.SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, source, source.Url, result));
        }
    }

    public static class HostForms
    {
        public static MainThread MainThread { get; private set; }

        /// <summary>
        /// Does for this machine what Forms.Init does on the phone.
        /// </summary>
        public static void Init(MainThread mainThread)
        {
            MainThread = mainThread;
            // The phone runs in its user's culture; where this machine's user has none, in en-US.
            if (CultureInfo.CurrentCulture.Equals(CultureInfo.InvariantCulture))
            {
                CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.GetCultureInfo("en-US");
            }
            // The device's GPS fix: "latitude,longitude" in OBBERA_POSITION, or else the default.
            var position = (Environment.GetEnvironmentVariable("OBBERA_POSITION") ?? "44.9778,-93.2650").Split(',').Select(part => double.Parse(part, CultureInfo.InvariantCulture)).ToArray();
            // The value is split on the comma and each part is parsed with the invariant culture,
            // so "44.9778,-93.2650" gives latitude 44.9778 and longitude -93.2650; fewer than two
            // parts makes position[1] throw.
            Xamarin.Essentials.Geolocation.Current = new Xamarin.Essentials.Location(position[0], position[1]);
            // From here on, Device.BeginInvokeOnMainThread and Device.StartTimer go through the
            // MainThread queue, so Init must run before any Forms code uses them.
            Device.PlatformServices = new HostPlatformServices(mainThread);
            Xamarin.Essentials.DeviceInfo.Platform = Xamarin.Essentials.DevicePlatform.Android;
            Device.Info = new HostDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            // Registered so that a DependencyService lookup for ISystemResourcesProvider yields an
            // empty resource dictionary.
            DependencyService.Register<ISystemResourcesProvider, HostSystemResources>();
        }
    }
}
