// Stand-in for the Android types that the app's Platforms/Android code names. They hold no Java
// objects: each reads or records the state of the stand-in device (Phone).
using Android.StandIn;

namespace Android.Runtime
{
    public enum JniHandleOwnership { DoNotTransfer = 0 }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80, ScreenLayout = 0x100, UiMode = 0x200, ScreenSize = 0x400,
        SmallestScreenSize = 0x800, Density = 0x1000,
    }

    public enum LaunchMode { SingleTop = 1 }
}

namespace Android.OS
{
    public class Bundle { }

    public enum BuildVersionCodes { M = 23 }

    public static class Build
    {
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => (BuildVersionCodes)Phone.SdkInt;
        }
    }

    public class PowerManager
    {
        /// <summary>
        /// Here any package other than Phone.PackageName gives false, whereas Android answers for
        /// whichever package is named.
        /// </summary>
        public bool IsIgnoringBatteryOptimizations(string? packageName) =>
            packageName == Phone.PackageName && Phone.IgnoringBatteryOptimizations;
    }
}

namespace Android.Net
{
    public class Uri
    {
        readonly string _text;
        Uri(string text) => _text = text;
        public static Uri Parse(string uriString) => new(uriString);
        public override string ToString() => _text;
    }
}

namespace Android.Content
{
    public class ContentResolver { }

    public class Context
    {
        public const string PowerService = "power";
        public ContentResolver ContentResolver { get; } = new();
        public string? PackageName => Phone.PackageName;
        /// <summary>
        /// Only the power service exists here, and any other name gives null, where Android returns
        /// that system service.
        /// </summary>
        public object? GetSystemService(string name) => name == PowerService ? new Android.OS.PowerManager() : null;
    }

    public class Intent
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string CategoryBrowsable = "android.intent.category.BROWSABLE";
        public string? Action { get; private set; }
        public Android.Net.Uri? Data { get; private set; }
        public Intent SetAction(string? action) { Action = action; return this; }
        public Intent SetData(Android.Net.Uri? data) { Data = data; return this; }
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public const string ActionRequestIgnoreBatteryOptimizations = "android.settings.REQUEST_IGNORE_BATTERY_OPTIMIZATIONS";

        public static class Secure
        {
            public const string AndroidId = "android_id";
            /// <summary>
            /// Any setting name other than android_id gives null in this stub, where Android looks
            /// the setting up.
            /// </summary>
            public static string? GetString(Android.Content.ContentResolver? resolver, string? name) =>
                name == AndroidId ? Phone.AndroidId : null;
        }
    }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string? Theme { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public bool Exported { get; set; }
        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
        public Android.Content.PM.LaunchMode LaunchMode { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) { }
        public string[]? Categories { get; set; }
        public string? DataScheme { get; set; }
    }

    /// <summary>The device calls the lifecycle methods in Android's order (see Phone).</summary>
    public class Activity : Android.Content.Context
    {
        protected virtual void OnCreate(Android.OS.Bundle? savedInstanceState) { }
        protected virtual void OnNewIntent(Android.Content.Intent? intent) { }
        protected virtual void OnStart() { }
        protected virtual void OnRestart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }

        /// <summary>
        /// In this stub the intent is only recorded in Phone.StartedActivities, and requestCode is
        /// ignored. No activity starts and no result comes back, unlike Android.
        /// </summary>
        public void StartActivityForResult(Android.Content.Intent intent, int requestCode) => Phone.StartedActivities.Add(intent);

        internal void PerformCreate() => OnCreate(null);
        internal void PerformStart() => OnStart();
        internal void PerformRestart() => OnRestart();
        internal void PerformResume() => OnResume();
        internal void PerformPause() => OnPause();
        internal void PerformStop() => OnStop();
        internal void PerformDestroy() => OnDestroy();
    }
}
