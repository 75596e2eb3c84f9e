// Stand-in for the Android device: its main (UI) thread, MAUI's dispatcher on it, and the device's
// side of MAUI Essentials (preferences, secure storage, device info, connectivity, location, file
// picker, launcher, app info, file system), all in memory. The host example and the tests boot it,
// set its state (Android id, battery exemption, network, location, the next picked file) and read
// what the app did with it (started intents, launched URIs, alerts shown).
using System.Collections.Concurrent;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;

namespace Android.StandIn;

public record Alert(string Title, string Message, string Accept, string Cancel);

public static class Phone
{
    const string DeviceAndroidId = "a1b2c3d4e5f60718";
    static UiLoop? _loop;
    static NetworkAccess _networkAccess = NetworkAccess.Internet;

    public static string? AndroidId { get; set; }
    public static int SdkInt { get; set; } = 34;
    public static string PackageName { get; set; } = "com.fenrotia.signalr";
    public static bool IgnoringBatteryOptimizations { get; set; }
    public static Version AppVersion { get; set; } = new(1, 0);
    public static Location? Location { get; set; }
    /// <summary>Path of the file the user picks next; null means the user cancels the picker.</summary>
    public static string? NextPickedFile { get; set; }
    public static bool CanLaunch { get; set; } = true;
    /// <summary>The button the user taps on the next alerts: true for accept.</summary>
    public static bool AlertAnswer { get; set; } = true;
    public static List<Android.Content.Intent> StartedActivities { get; } = new();
    public static List<Uri> LaunchedUris { get; } = new();
    public static List<Alert> Alerts { get; } = new();
    public static List<Exception> Crashes { get; } = new();
    public static string DataDirectory { get; } = Path.Combine(Path.GetTempPath(), $"standin-phone-{Environment.ProcessId}");

    internal static readonly ConcurrentDictionary<string, object?> PreferenceStore = new();
    internal static readonly ConcurrentDictionary<string, string> SecureStore = new();

    public static NetworkAccess NetworkAccess
    {
        get => _networkAccess;
        set
        {
            _networkAccess = value;
            var args = new ConnectivityChangedEventArgs(value, [ConnectionProfile.WiFi]);
            Run(() => ConnectivityStandIn.Instance.Raise(args));
        }
    }

    public static bool OnMainThread => _loop?.Thread == Thread.CurrentThread;

    /// <summary>Starts the main thread and installs the device's Essentials; later calls do nothing.</summary>
    public static void Boot()
    {
        lock (PreferenceStore)
        {
            if (_loop != null) return;
            _loop = new UiLoop();
        }
        AndroidId = DeviceAndroidId;
        Directory.CreateDirectory(DataDirectory);
        DispatcherProvider.SetCurrent(new UiDispatcherProvider());
        Install(typeof(MainThread), "SetCustomImplementation", (Func<bool>)(() => OnMainThread), (Action<Action>)(a => _loop.Post(_ => a(), null)));
        Install(typeof(Preferences), "SetDefault", new PreferencesStandIn());
        Install(typeof(SecureStorage), "SetDefault", new SecureStorageStandIn());
        Install(typeof(DeviceInfo), "SetCurrent", new DeviceInfoStandIn());
        Install(typeof(Connectivity), "SetCurrent", ConnectivityStandIn.Instance);
        Install(typeof(Geolocation), "SetDefault", new GeolocationStandIn());
        Install(typeof(FilePicker), "SetDefault", new FilePickerStandIn());
        Install(typeof(Launcher), "SetDefault", new LauncherStandIn());
        Install(typeof(AppInfo), "SetCurrent", new AppInfoStandIn());
        Install(typeof(FileSystem), "SetCurrent", new FileSystemStandIn());
    }

    static void Install(Type type, string method, params object[] args) =>
        type.GetMethod(method, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)!.Invoke(null, args);

    /// <summary>A freshly installed device: empty storage, default state, nothing recorded.</summary>
    public static void Reset()
    {
        Boot();
        PreferenceStore.Clear();
        SecureStore.Clear();
        StartedActivities.Clear();
        LaunchedUris.Clear();
        Alerts.Clear();
        Crashes.Clear();
        AndroidId = DeviceAndroidId;
        IgnoringBatteryOptimizations = false;
        Location = null;
        NextPickedFile = null;
        CanLaunch = true;
        AlertAnswer = true;
        _networkAccess = NetworkAccess.Internet;
    }

    public static void Run(Action action) => Run<object?>(() => { action(); return null; });

    public static T Run<T>(Func<T> func)
    {
        Boot();
        T result = default!;
        _loop!.Send(_ => result = func(), null);
        return result;
    }

    /// <summary>Runs an async step on the main thread and waits up to timeoutMs for it to end.</summary>
    public static void Run(Func<Task> func, int timeoutMs)
    {
        var task = Run(func);
        if (!task.Wait(timeoutMs)) throw new TimeoutException("The step did not end in time.");
        if (task.Exception != null) ExceptionDispatchInfo.Throw(task.Exception.InnerException!);
    }

    public static void WaitUntil(Func<bool> condition, int timeoutMs = 15000)
    {
        var end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
        while (!Run(condition))
        {
            if (DateTime.UtcNow > end) throw new TimeoutException("The device never reached the expected state.");
            Thread.Sleep(20);
        }
    }

    /// <summary>The page on the screen: the top modal page, else the shell's or navigation page's current page.</summary>
    public static Page? Screen => Run(() =>
    {
        var root = Application.Current?.Windows.FirstOrDefault()?.Page;
        var page = root?.Navigation.ModalStack.LastOrDefault() ?? root;
        return page switch
        {
            Shell shell => shell.CurrentPage,
            NavigationPage navigation => navigation.CurrentPage,
            _ => page,
        };
    });

    public static TActivity Launch<TActivity>() where TActivity : Android.App.Activity, new() => Run(() =>
    {
        var activity = new TActivity();
        activity.PerformCreate();
        activity.PerformStart();
        activity.PerformResume();
        return activity;
    });

    /// <summary>The user leaves the app: the activity pauses and stops.</summary>
    public static void Stop(Android.App.Activity activity) => Run(() => { activity.PerformPause(); activity.PerformStop(); });

    /// <summary>The user comes back to the app.</summary>
    public static void Restart(Android.App.Activity activity) => Run(() => { activity.PerformRestart(); activity.PerformStart(); activity.PerformResume(); });

    public static void Destroy(Android.App.Activity activity) => Run(() => { activity.PerformPause(); activity.PerformStop(); activity.PerformDestroy(); });

    /// <summary>
    /// Gives the application, its window and each page that appears a platform handler whose
    /// context holds the app's services, as the Android layer does; alerts land in Alerts.
    /// </summary>
    internal static void Attach(IElement element, IServiceProvider appServices)
    {
        var context = new MauiContext(new DeviceServices(appServices));
        element.Handler = new HandlerStandIn(context);
        if (element is Application app)
            app.PageAppearing += (_, page) => Show(page, context);
        if (element is Window { Page: { } root }) Show(root, context);
    }

    /// <summary>A shell's platform view creates the page of its current content, after each navigation too.</summary>
    static void Show(Page page, IMauiContext context)
    {
        if (page.Handler != null) return;
        page.Handler = new HandlerStandIn(context);
        if (page is not Shell shell) return;
        shell.Navigated += (_, _) => CreateContent(shell);
        // A tab switch: the shell raises Navigated only once the new tab's page exists.
        shell.PropertyChanged += (_, e) => { if (e.PropertyName == nameof(Shell.CurrentState)) CreateContent(shell); };
        CreateContent(shell);
    }

    static void CreateContent(Shell shell) =>
        (shell.CurrentItem?.CurrentItem?.CurrentItem as IShellContentController)?.GetOrCreateContent();

    /// <summary>The app's services, plus the device's answer to alerts.</summary>
    sealed class DeviceServices(IServiceProvider app) : IKeyedServiceProvider
    {
        const string DisplayAlertKey = "Microsoft.Maui.Controls.DisplayAlert";

        readonly Func<Page, AlertArguments, Task<bool>> _showAlert = (page, args) =>
        {
            Alerts.Add(new Alert(args.Title, args.Message, args.Accept, args.Cancel));
            return Task.FromResult(AlertAnswer);
        };

        public object? GetService(Type serviceType) => app.GetService(serviceType);

        public object? GetKeyedService(Type serviceType, object? serviceKey) =>
            Equals(serviceKey, DisplayAlertKey) && serviceType == typeof(Func<Page, AlertArguments, Task<bool>>)
                ? _showAlert
                : (app as IKeyedServiceProvider)?.GetKeyedService(serviceType, serviceKey);

        public object GetRequiredKeyedService(Type serviceType, object? serviceKey) =>
            GetKeyedService(serviceType, serviceKey) ?? throw new InvalidOperationException($"No service for {serviceType}.");
    }

    internal static void Crash(Exception e)
    {
        Crashes.Add(e);
        Console.Error.WriteLine($"[stand-in device] unhandled: {e}");
    }

    sealed class UiLoop : SynchronizationContext
    {
        readonly BlockingCollection<Action> _queue = new();
        public readonly Thread Thread;

        public UiLoop()
        {
            Thread = new Thread(Loop) { IsBackground = true, Name = "main" };
            Thread.Start();
        }

        void Loop()
        {
            SetSynchronizationContext(this);
            foreach (var action in _queue.GetConsumingEnumerable())
            {
                try { action(); }
                catch (Exception e) { Crash(e); }
            }
        }

        public override void Post(SendOrPostCallback d, object? state) => _queue.Add(() => d(state));

        public override void Send(SendOrPostCallback d, object? state)
        {
            if (Thread.CurrentThread == Thread) { d(state); return; }
            Exception? error = null;
            using var done = new ManualResetEventSlim();
            _queue.Add(() =>
            {
                try { d(state); }
                catch (Exception e) { error = e; }
                finally { done.Set(); }
            });
            done.Wait();
            if (error != null) ExceptionDispatchInfo.Throw(error);
        }

        public override SynchronizationContext CreateCopy() => this;
    }

    sealed class UiDispatcherProvider : IDispatcherProvider
    {
        readonly UiDispatcher _dispatcher = new();
        public IDispatcher GetForCurrentThread() => _dispatcher;
    }

    sealed class UiDispatcher : IDispatcher
    {
        public bool IsDispatchRequired => !OnMainThread;
        public bool Dispatch(Action action) { _loop!.Post(_ => action(), null); return true; }
        public bool DispatchDelayed(TimeSpan delay, Action action)
        {
            Task.Delay(delay).ContinueWith(_ => Dispatch(action));
            return true;
        }
        public IDispatcherTimer CreateTimer() => new UiTimer();
    }

    sealed class UiTimer : IDispatcherTimer
    {
        Timer? _timer;
        public TimeSpan Interval { get; set; }
        public bool IsRepeating { get; set; } = true;
        public bool IsRunning { get; private set; }
        public event EventHandler? Tick;

        public void Start()
        {
            Stop();
            IsRunning = true;
            _timer = new Timer(_ => _loop!.Post(_ => Fire(), null), null, Interval, IsRepeating ? Interval : Timeout.InfiniteTimeSpan);
        }

        void Fire()
        {
            if (!IsRunning) return;
            if (!IsRepeating) Stop();
            Tick?.Invoke(this, EventArgs.Empty);
        }

        public void Stop()
        {
            IsRunning = false;
            _timer?.Dispose();
            _timer = null;
        }
    }

    /// <summary>A platform handler with no native view: it marks its element as shown on the device.</summary>
    sealed class HandlerStandIn(IMauiContext context) : IViewHandler
    {
        public IMauiContext? MauiContext { get; private set; } = context;
        public IElement? VirtualView { get; private set; }
        IView? IViewHandler.VirtualView => VirtualView as IView;
        public object? PlatformView => null;
        public bool HasContainer { get; set; }
        public object? ContainerView => null;
        public void SetMauiContext(IMauiContext mauiContext) => MauiContext = mauiContext;
        public void SetVirtualView(IElement view) => VirtualView = view;
        public void UpdateValue(string property) { }
        public void Invoke(string command, object? args = null) { }
        public void DisconnectHandler() { }
        public Size GetDesiredSize(double widthConstraint, double heightConstraint) => Size.Zero;
        public void PlatformArrange(Rect frame) { }
    }
}
