/*
 * Defines the Android entry points: the launcher activity records the device's Android ID and asks
 * for exemption from battery optimization, the application class builds the MAUI app through
 * AppBuilderHelper, and a callback activity receives browser redirects for WebAuthenticator.
 */
using Android.App;
using Android.Content.PM;
using Android.Content;
using Android.OS;
using Microsoft.Maui;
using Microsoft.Maui.Authentication;
using Android.Provider;

namespace APP_FENROTIA_SignalR.Platforms.Android;

/// <summary>
/// Listed configuration changes such as rotation do not recreate the activity, so OnCreate and its
/// battery prompt do not run again for them.
/// </summary>
[Activity(Theme = "@style/Maui.SplashTheme", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize | ConfigChanges.Density)]
public class MainActivity : MauiAppCompatActivity
{
    /// <summary>
    /// Request code passed with the battery-optimization prompt.
    /// </summary>
    const int REQUEST_PERMISSION = 1;

    protected override void OnCreate(Bundle? savedInstanceState)
    {
        base.OnCreate(savedInstanceState);

        string? androidId = Settings.Secure.GetString(ContentResolver, Settings.Secure.AndroidId);
        // A null Android ID is stored in the provider as an empty string.
        AndroidIdProvider.Set(androidId ?? string.Empty);

        // 또는 Preferences 써도 됨
        Microsoft.Maui.Storage.Preferences.Set("android_device_id", androidId);

        // 배터리 최적화 권한 요청 >> 동의 없을 시 푸시알림 전대로 전달 받지 못할 사태 방지
        RequestBatteryPermission();
    }

    protected override void OnNewIntent(Intent? intent)
    {
        base.OnNewIntent(intent);
    }

    private void RequestBatteryPermission()
    {
        // The battery-optimization check exists only from API 23 (M), so older devices get no
        // prompt.
        if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
        {
            Intent permissionIntent = new Intent();
            string? packageName = PackageName;
            PowerManager pm = (PowerManager)GetSystemService(Context.PowerService);

            // Prompts only while the app is not yet exempt, so once the user allows it, later
            // launches skip the dialog.
            if (!pm.IsIgnoringBatteryOptimizations(packageName))
            {
                permissionIntent.SetAction(global::Android.Provider.Settings.ActionRequestIgnoreBatteryOptimizations);
                // The "package:" URI points the system dialog at this app's own package.
                permissionIntent.SetData(global::Android.Net.Uri.Parse("package:" + packageName));
                StartActivityForResult(permissionIntent, REQUEST_PERMISSION);
            }
        }
    }
}

[global::Android.App.Application]
public class MainApplication : MauiApplication
{
    public MainApplication(IntPtr handle, global::Android.Runtime.JniHandleOwnership ownership)
        : base(handle, ownership)
    {
    }

    /// <summary>
    /// App construction is delegated to the shared builder helper.
    /// </summary>
    protected override MauiApp CreateMauiApp() => AppBuilderHelper.CreateMauiApp();
}

/// <summary>
/// NoHistory keeps this activity out of the back stack and Exported lets the browser launch it; the
/// filter matches VIEW intents from browsable links whose scheme is CallbackScheme.
/// </summary>
[global::Android.App.Activity(
    NoHistory = true,
    LaunchMode = LaunchMode.SingleTop,
    Exported = true)]

[IntentFilter(new[] { global::Android.Content.Intent.ActionView },
    Categories = new[] {
        global::Android.Content.Intent.CategoryDefault,
        global::Android.Content.Intent.CategoryBrowsable
    },
    DataScheme = CallbackScheme)]

public class WebAuthenticationCallbackActivity : Microsoft.Maui.Authentication.WebAuthenticatorCallbackActivity
{

    // ⭐ 핵심: IdentityServer의 return_url 에 들어가는 값
    const string CallbackScheme = "myapp";
}
