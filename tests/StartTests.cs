/*
 * Checks what the app shows on start and what the main activity does on launch, driving the app
 * through Device and reading recorded effects from Phone. The first test needs a fresh install,
 * where onboarding comes first. The second test reuses the intent list kept across launches.
 */
using Android.StandIn;
using APP_FENROTIA_SignalR.Platforms.Android;
using APP_FENROTIA_SignalR.Views.Pages;
using Xunit;

namespace APP_FENROTIA_SignalR.Tests;

public class StartTests
{
    [Fact]
    public void FirstLaunchShowsOnboardingThenWelcome_LaterLaunchesShowWelcome()
    {
        Device.Install();
        var onboarding = Device.WaitForScreen<OnBoardingPage>();
        // Phone.Run performs the click on the UI thread, so the button's handlers fire as they
        // would for a tap.
        Phone.Run(() => ((IButtonController)onboarding!.FindByName<Button>("ContinueButton")).SendClicked());
        Device.WaitForScreen<WelcomePage>();

        Device.Launch();
        Device.WaitForScreen<WelcomePage>();
    }

    [Fact]
    public void MainActivityRecordsTheAndroidIdAndAsksForTheBatteryExemptionOnlyWhenNotExempt()
    {
        Device.Install();
        Assert.Equal(Phone.AndroidId, AndroidIdProvider.Id);
        Assert.Equal(Phone.AndroidId, Microsoft.Maui.Storage.Preferences.Get("android_device_id", null));
        var intent = Assert.Single(Phone.StartedActivities);
        Assert.Equal(Android.Provider.Settings.ActionRequestIgnoreBatteryOptimizations, intent.Action);
        Assert.Equal("package:" + Phone.PackageName, intent.Data!.ToString());

        // Clearing the recorded intents first makes the empty check depend only on the second
        // launch, after the exemption is reported as granted.
        Phone.StartedActivities.Clear();
        Phone.IgnoringBatteryOptimizations = true;
        Device.Launch();
        Assert.Empty(Phone.StartedActivities);
    }
}
