/*
 * Drives the profile area of a signed-in app: showing the user's data and the app version, opening
 * the edit and password pages from rows, logging out, deleting the account and signing out after a
 * long stay in the background. Helpers navigate with Device.GoTo, tap rows through their gesture
 * recognizers, and fill forms by pairing the page's entries with the given values before reading
 * the page's alert. Assertions compare the UI with BackendStandIn.State, whose account objects the
 * tests also change under its Lock to act as server-side edits. SignedOut checks the login flag,
 * user id and stored access token together.
 */
using Android.StandIn;
using APP_FENROTIA_SignalR.Resources.Strings;
using APP_FENROTIA_SignalR.Services;
using APP_FENROTIA_SignalR.ViewModel.Profile;
using APP_FENROTIA_SignalR.Views.Pages;
using APP_FENROTIA_SignalR.Views.Pages.Profile;
using APP_FENROTIA_SignalR.Views.Popups;
using CommunityToolkit.Maui.Views;
using Microsoft.Extensions.Options;
using Xunit;
using AlertView = APP_FENROTIA_SignalR.Views.Controls.Alert;

namespace APP_FENROTIA_SignalR.Tests;

public class ProfileTests
{
    /// <summary>
    /// Waits until the view model's profile carries this account's email, so callers get freshly
    /// loaded data; Profile may still be null while loading, hence the null-conditional access.
    /// </summary>
    static ProfilePage OpenProfile(Account account)
    {
        Device.GoTo("//profile");
        var page = Device.WaitForScreen<ProfilePage>();
        Phone.WaitUntil(() => ((ProfileViewModel)page.BindingContext).Profile?.Email == account.Email);
        return page;
    }

    /// <summary>The user taps a row: its recognizer raises Tapped as the platform does.</summary>
    static void Tap(Page page, string row) => Device.Tap(page.FindByName<View>(row));

    /// <summary>Fills the form's entries in order, presses its button and waits for the alert it shows.</summary>
    static string Submit(Page page, params string[] values)
    {
        var alert = page.FindByName<AlertView>("alert");
        // Waiting for the alert to be hidden first keeps an earlier submission's alert from being
        // read as this one's answer.
        Phone.WaitUntil(() => !alert.IsVisible);
        Phone.Run(() =>
        {
            // Zip stops at the shorter side, so extra entries keep their text and extra values are
            // ignored; Single requires the form to have exactly one button.
            foreach (var (entry, value) in page.GetVisualTreeDescendants().OfType<Entry>().Zip(values)) entry.Text = value;
            ((IButtonController)page.GetVisualTreeDescendants().OfType<Button>().Single()).SendClicked();
        });
        Phone.WaitUntil(() => alert.IsVisible);
        // The alert's content is a Label holding the message text.
        return Phone.Run(() => ((Label)alert.Content).Text);
    }

    /// <summary>
    /// All three must hold: login flag false, no user id, and no access token in secure storage.
    /// </summary>
    static bool SignedOut() => !App.LoginEstaLogado && App.IdUsuario == null &&
        Microsoft.Maui.Storage.SecureStorage.GetAsync(AppLocalStorage.AccessToken).Result == null;

    [Fact]
    public void TheProfileShowsTheUsersDataOnEveryAppearanceAndTheVersion()
    {
        var account = Device.SignedIn();
        var page = OpenProfile(account);
        // The version label joins the localized Version word and the app version with one space.
        Phone.WaitUntil(() => page.FindByName<Label>("VersionLabel").Text == $"{AppResources.Version} {Phone.AppVersion}");

        // Changing the account under the state lock acts as a server-side edit; reopening the
        // profile must show Nadia, so the data is fetched on every appearance.
        lock (BackendStandIn.State.Lock) account.FirstName = "Nadia";
        Device.GoTo("//home");
        page = OpenProfile(account);
        Phone.WaitUntil(() => ((ProfileViewModel)page.BindingContext).Profile.FirstName == "Nadia");
    }

    [Fact]
    public void TheRowsOpenTheirPagesOnce_TheFormsValidateAndTheBlockedRequestShowsAServerError()
    {
        var account = Device.SignedIn();
        var page = OpenProfile(account);
        // Two taps in one main-thread step must push only one edit page, checked against the
        // navigation stack below.
        Phone.Run(() => { Tap(page, "EditProfileRow"); Tap(page, "EditProfileRow"); });
        var edit = Device.WaitForScreen<EditProfilePage>();
        // An empty email, the third value, is refused locally with RequiredFields.
        Assert.Equal(AppResources.RequiredFields, Submit(edit, "Nadia", "Alami", "", "0611111111"));
        // The request's media type is a hidden string: the request is never sent.
        Assert.Equal(AppResources.ServerError, Submit(edit, "Nadia", "Alami", account.Email, "0611111111"));
        // The server's first name stays Sara.
        Assert.Equal("Sara", account.FirstName);
        Assert.Single(Phone.Run(() => Shell.Current.Navigation.NavigationStack.OfType<EditProfilePage>()));

        // Navigating to ".." pops back to the profile page.
        Device.GoTo("..");
        Device.WaitForScreen<ProfilePage>();
        Phone.Run(() => Tap(page, "ChangePasswordRow"));
        var change = Device.WaitForScreen<ChangePassPage>();
        // The new password and its confirmation differ, so the form refuses locally.
        Assert.Equal(AppResources.PasswordsDoNotMatch, Submit(change, account.Password, "NewPass-2024", "NewPass-2025"));
        var password = account.Password;
        // Matching passwords still get ServerError, and the server keeps the old password.
        Assert.Equal(AppResources.ServerError, Submit(change, password, "NewPass-2024", "NewPass-2024"));
        Assert.Equal(password, account.Password);
    }

    [Fact]
    public void LogoutSignsOutToTheWelcomePage()
    {
        var account = Device.SignedIn();
        var page = OpenProfile(account);
        Phone.Run(() => Tap(page, "LogoutRow"));
        Device.WaitForScreen<WelcomePage>();
        Assert.True(SignedOut());
        // Logging out keeps the account on the server, unlike deleting it.
        Assert.Contains(account, BackendStandIn.State.Accounts);
    }

    [Fact]
    public void DeletingTheAccountRemovesItAndSignsOut()
    {
        var account = Device.SignedIn();
        var page = OpenProfile(account);
        Phone.Run(() => Tap(page, "DeleteAccountRow"));
        Device.WaitForScreen<WelcomePage>();
        Assert.True(SignedOut());
        Assert.DoesNotContain(account, BackendStandIn.State.Accounts);
    }

    [Fact]
    public void ADeletionTheServerRefusesShowsItsMessageAndKeepsTheSession()
    {
        var account = Device.SignedIn();
        var page = OpenProfile(account);
        // Clearing the server's access tokens makes it refuse the deletion, and the app shows an
        // alert ending with the server's message.
        lock (BackendStandIn.State.Lock) BackendStandIn.State.AccessTokens.Clear();
        Phone.Run(() => Tap(page, "DeleteAccountRow"));
        Phone.WaitUntil(() => Phone.Alerts.Count == 1);
        Assert.EndsWith("Only the signed-in user's own account can be deleted.", Phone.Alerts[0].Message);
        // The user stays on the same profile page and signed in.
        Assert.Same(page, Phone.Screen);
        Assert.True(App.LoginEstaLogado);
        Assert.Contains(account, BackendStandIn.State.Accounts);
    }

    [Fact]
    public void ALongSleepSignsOutAndClosesThePopups_AShortOneKeepsTheSession()
    {
        var account = Device.SignedIn();
        // A popup is open across a short stop and restart; with the configured timeout the session
        // and the popup survive.
        Phone.Run(() => { _ = PopupManager.ShowAsync(new NotificationPopup(new Dictionary<string, object> { ["title"] = "Solde" })); });
        Phone.Stop(Device.Activity);
        Phone.Restart(Device.Activity);
        Assert.IsType<Views.Pages.Dashboard.DashboardPage>(Phone.Screen);
        Assert.True(App.LoginEstaLogado);
        Assert.Single(PopupExtensions.OpenPopups);

        // Zero minutes makes any time in the background exceed the limit; the 50 ms sleep makes
        // sure some time passes.
        Device.Resolve<IOptions<Configurations.Settings>>().Value.LogoutAfterMinutes = 0;
        Phone.Stop(Device.Activity);
        Thread.Sleep(50);
        Phone.Restart(Device.Activity);
        Device.WaitForScreen<WelcomePage>();
        Assert.Empty(PopupExtensions.OpenPopups);
        Assert.True(SignedOut());

        // The app goes on after the logout: its logs still reach the server.
        for (int i = 0; i < 10; i++) Serilog.Log.Information("after logout {N}", i);
        // The first event's batch reaching the server shows logging still runs after the logout.
        Phone.WaitUntil(() => BackendStandIn.State.LogBatches.Any(b => b.Contains("after logout 0")));

        // Left while signed out, the sign-in finishing in the background: nothing to compare, no logout.
        Device.SignIn(account.Email, account.Password);
        // The stop comes before the dashboard appears; the restart must keep the dashboard and the
        // session and record no crash.
        Phone.Stop(Device.Activity);
        Device.WaitForScreen<Views.Pages.Dashboard.DashboardPage>();
        Phone.Restart(Device.Activity);
        Assert.IsType<Views.Pages.Dashboard.DashboardPage>(Phone.Screen);
        Assert.True(App.LoginEstaLogado);
        Assert.Empty(Phone.Crashes);
    }
}
