using Android.Runtime;
using Android.StandIn;
using APP_FENROTIA_SignalR.Platforms.Android;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace APP_FENROTIA_SignalR.Tests;

/// <summary>Starts the app on the stand-in device as Android does.</summary>
public static class Device
{
    /// <summary>A freshly installed app on a reset device.</summary>
    public static MainActivity Install()
    {
        Phone.Reset();
        return Launch();
    }

    /// <summary>Starts the installed app again: a new process, the device keeps its storage.</summary>
    public static MainActivity Launch()
    {
        Phone.Run(() => new MainApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer).OnCreate());
        return Phone.Launch<MainActivity>();
    }

    public static T WaitForScreen<T>() where T : Page
    {
        Phone.WaitUntil(() => Phone.Screen is T);
        return (T)Phone.Screen!;
    }
}
