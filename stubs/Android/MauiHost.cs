// Stand-in for MAUI's Android host classes: the application creates the MauiApp, the activity
// creates the app's Window and drives its lifecycle as Android would.
using Android.StandIn;
using Microsoft.Extensions.DependencyInjection;

namespace Microsoft.Maui
{
    public abstract class MauiApplication : Android.Content.Context, IPlatformApplication
    {
        protected MauiApplication(IntPtr handle, Android.Runtime.JniHandleOwnership ownership) { }

        protected abstract MauiApp CreateMauiApp();

        public static MauiApplication? Current { get; private set; }
        public IServiceProvider Services { get; private set; } = null!;
        public IApplication Application { get; private set; } = null!;

        public virtual void OnCreate()
        {
            Phone.AppVersion = GetType().Assembly.GetName().Version ?? new Version(1, 0);
            ConnectivityStandIn.Instance.NewProcess();
            Current = this;
            IPlatformApplication.Current = this;
            Services = CreateMauiApp().Services;
            Application = Services.GetRequiredService<IApplication>();
            Phone.Attach(Application, Services);
        }
    }

    public class MauiAppCompatActivity : Android.App.Activity
    {
        public IWindow? Window { get; private set; }

        protected override void OnCreate(Android.OS.Bundle? savedInstanceState)
        {
            var platform = IPlatformApplication.Current!;
            // This stub ignores savedInstanceState, unlike MAUI, which passes it into the
            // activation state.
            Window = platform.Application.CreateWindow(new ActivationState(new MauiContext(platform.Services)));
            Phone.Attach(Window, platform.Services);
            Window.Created();
        }

        protected override void OnRestart() => Window?.Resumed();
        protected override void OnResume() => Window?.Activated();
        protected override void OnPause() => Window?.Deactivated();
        protected override void OnStop() => Window?.Stopped();
        protected override void OnDestroy() => Window?.Destroying();
    }
}

namespace Microsoft.Maui.Authentication
{
    /// <summary>
    /// This class is empty here, whereas MAUI's version passes the callback intent on to
    /// WebAuthenticator.
    /// </summary>
    public class WebAuthenticatorCallbackActivity : Android.App.Activity { }
}
