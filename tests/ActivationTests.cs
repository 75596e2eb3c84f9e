using Android.StandIn;
using APP_FENROTIA_SignalR.Model;
using APP_FENROTIA_SignalR.Resources.Strings;
using APP_FENROTIA_SignalR.Views.Controls;
using APP_FENROTIA_SignalR.Views.Pages;
using APP_FENROTIA_SignalR.Views.Pages.Authentication.Activation;
using APP_FENROTIA_SignalR.Views.Popups;
using CommunityToolkit.Maui.Views;
using Plugin.FirebasePushNotifications;
using Plugin.FirebasePushNotifications.Model;
using Xunit;
using Prefs = Microsoft.Maui.Storage.Preferences;

namespace APP_FENROTIA_SignalR.Tests;

public class ActivationTests
{
    static T Find<T>(Element root) => Phone.Run(() => root.GetVisualTreeDescendants().OfType<T>().First());

    internal static void Click(Element root, string text) =>
        Phone.Run(() => ((IButtonController)root.GetVisualTreeDescendants().OfType<Button>().First(b => b.Text == text)).SendClicked());

    static void Tap(View v) => Device.Tap(v);

    static WelcomePage Welcome(AuthorizationStatus answer = AuthorizationStatus.Denied)
    {
        (NotificationPermissions.UserAnswer, NotificationPermissions.Status, Token.Value) = (answer, AuthorizationStatus.NotDetermined, "");
        Device.Install();
        Prefs.Set(AppLocalStorage.UsuarioLogadoIsFirstTime, false);
        Device.Launch();
        return Device.WaitForScreen<WelcomePage>();
    }

    internal static ActivationPage Form(params string[] values)
    {
        Click(Welcome(), AppResources.create);
        var page = Device.WaitForScreen<ActivationPage>();
        Phone.Run(() => page.GetVisualTreeDescendants().OfType<EntryControl>().Zip(values).ToList().ForEach(e => e.First.EntryText = e.Second));
        return page;
    }

    internal static readonly string[] Sara = ["sara", "alami", "sara@fenrotia.ma", "0600000000", "4000123412341234", "12345-A-6"];

    static string[] Errors(Page page) => Phone.Run(() =>
        ((IEnumerable<ErrorModel>)Find<CollectionView>(page).ItemsSource!).Select(e => e.ErrorMessage).ToArray());

    [Fact]
    public void WelcomeOpensLogin_LanguageChoiceLeavesTheCultureUnchanged()
    {
        Click(Welcome(), AppResources.log_in);
        Device.WaitForScreen<Views.Pages.Authentication.LoginPage>();
        Phone.Run(() => Shell.Current.Navigation.PopAsync());

        var culture = System.Globalization.CultureInfo.CurrentCulture.Name;
        Tap(Find<Frame>(Device.WaitForScreen<WelcomePage>()));
        var popup = Assert.IsType<LanguagePopup>(Assert.Single(PopupExtensions.OpenPopups));
        Phone.Run(() => popup.FindByName<ListView>("LanguageList").SelectedItem = popup.Languages[0]);
        Assert.Empty(PopupExtensions.OpenPopups);
        Assert.Equal(culture, System.Globalization.CultureInfo.CurrentCulture.Name);
        Assert.False(Prefs.ContainsKey(a.hi.뉱늦()));
    }

    [Fact]
    public void AFilledFormSendsTheRequestAndShowsItInProgress()
    {
        Click(Form(Sara), AppResources.Send);
        Device.WaitForScreen<RequestInProgressPage>();
        Assert.DoesNotContain(Phone.Run(() => Shell.Current.Navigation.NavigationStack), p => p is ActivationPage);
        var request = Assert.Single(BackendStandIn.State.Requests);
        Assert.Equal(("Sara", "Alami", Phone.AndroidId, "12345-A-6"), (request.Name, request.LastName, request.DeviceToken, request.Immatriculation));
        Assert.True(Prefs.Get(AppLocalStorage.RequestInProgress, false));
    }

    [Fact]
    public void TheFormShowsEachRefusal()
    {
        foreach (var (email, card, outage, error) in new[]
        {
            ("", Sara[4], false, AppResources.RequiredFields),
            (Sara[2], "4000 1234", false, AppResources.InvalidCardDataMessage),
            ("USED@fenrotia.ma", Sara[4], false, AppResources.emailAlreadyUsed),
            (Sara[2], "4000999999999999", false, AppResources.deviceAlreadyLinked),
            (Sara[2], Sara[4], true, AppResources.ServerError),
        })
        {
            var page = Form(Sara[0], Sara[1], email, Sara[3], card, Sara[5]);
            Device.ApprovedAccount("other-device", "used@fenrotia.ma", "4000999999999999");
            BackendStandIn.State.Outage = outage;
            Click(page, AppResources.Send);
            Phone.WaitUntil(() => Errors(page).Length > 0);
            BackendStandIn.State.Outage = false;
            Assert.Equal([error], Errors(page));
            Assert.Single(BackendStandIn.State.Requests);
            Assert.False(Prefs.ContainsKey(AppLocalStorage.RequestInProgress));
        }
    }

    [Fact]
    public void AStoredRequestResumesOnThePageOfItsStatus()
    {
        foreach (var (verdict, approved) in new[] { ("reject", false), ("approve", true) })
        {
            Click(Form(Sara), AppResources.Send);
            Device.WaitForScreen<RequestInProgressPage>();
            Device.Launch();
            var page = Device.WaitForScreen<RequestInProgressPage>();
            Device.Backend.PostAsync($"admin/requests/{BackendStandIn.State.Requests[0].Id}/{verdict}", null).Result.EnsureSuccessStatusCode();
            Tap(page.FindByName<Label>("CloseLabel"));
            Page status = approved ? Device.WaitForScreen<SuccessActivationPage>() : Device.WaitForScreen<RequestRejectedPage>();
            if (approved) Assert.Equal("Sara Alami", Phone.Run(() => status.FindByName<Label>("MessageLabel").Text));
            Assert.False(Prefs.Get(AppLocalStorage.RequestInProgress, true));
            Tap(status.FindByName<Label>("CloseLabel"));
            Device.WaitForScreen<WelcomePage>();
        }
    }

    [Fact]
    public void AResumeWithoutAnswerKeepsTheRequest_NoRequestEndsIt()
    {
        Welcome();
        Prefs.Set(AppLocalStorage.RequestInProgress, true);
        BackendStandIn.State.Outage = true;
        Device.Launch();
        Phone.WaitUntil(() => Phone.Screen is WelcomePage { BindingContext: ViewModel.BaseViewModel { IsBusy: false } });
        BackendStandIn.State.Outage = false;
        Assert.True(Prefs.Get(AppLocalStorage.RequestInProgress, false));

        Device.Launch();
        Phone.WaitUntil(() => !Prefs.Get(AppLocalStorage.RequestInProgress, true));
        Assert.IsType<WelcomePage>(Phone.Screen);
    }

    [Fact]
    public void WithPermissionAPushOpensTheRequestsPage_WithoutItNothingRegisters()
    {
        Welcome(AuthorizationStatus.Authorized);
        var push = FirebasePushNotification.Current!;
        Assert.Equal(push.Token, Token.Value);
        foreach (var (status, page) in new[] { ("A", typeof(SuccessActivationPage)), ("R", typeof(RequestRejectedPage)), ("P", typeof(RequestInProgressPage)) })
        {
            Phone.Run(() => push.Receive(new Dictionary<string, object> { ["RequisicaoId"] = "42", ["Status"] = status }));
            Phone.WaitUntil(() => Phone.Screen!.GetType() == page);
        }
        Assert.Equal(string.Format(AppResources.RequestApprovedMessage, "42"), Phone.Run(() => Shell.Current.Navigation.NavigationStack[1].FindByName<Label>("MessageLabel").Text));

        Welcome(AuthorizationStatus.Denied);
        Assert.Equal("", Token.Value);
        Assert.Null(FirebasePushNotification.Current!.Token);
    }

    [Fact]
    public void TheStoredBlockedStateShowsTheBlockedPageAndSkipsPush()
    {
        Welcome(AuthorizationStatus.Authorized);
        (NotificationPermissions.Status, Token.Value) = (AuthorizationStatus.NotDetermined, "");
        Prefs.Set(AppLocalStorage.AppBlocked, true);
        Device.Launch();
        Assert.Equal("Acesso bloqueado", Phone.Run(() => ((Label)((ContentPage)Phone.Screen!).Content).Text));
        Assert.Equal((AuthorizationStatus.NotDetermined, ""), (NotificationPermissions.Status, Token.Value));

        Prefs.Set(AppLocalStorage.AppBlocked, false);
        Device.Launch();
        Device.WaitForScreen<WelcomePage>();
    }

    [Fact]
    public void TheTermsShowTheStoredLanguagesSectionAndLaunchTheContacts()
    {
        foreach (var (language, shown) in new[] { (null, "FrenchSection"), ("ar", "ArabicSection") })
        {
            var form = Form();
            if (language != null) Prefs.Set("language", language);
            Click(form, AppResources.TermsAndConditions);
            var popup = Assert.IsType<TermsConditionsPopup>(Assert.Single(PopupExtensions.OpenPopups));
            Assert.Equal([shown], Phone.Run(() => new[] { "FrenchSection", "EnglishSection", "ArabicSection" }.Where(n => popup.FindByName<Label>(n).IsVisible)));
            Assert.Equal(language == "ar", Phone.Run(() => popup.FindByName<Layout>("body").FlowDirection == FlowDirection.RightToLeft));
            foreach (var label in new[] { "MailLabel", "UrlLabel", "PhoneLabel" }) Tap(popup.FindByName<Label>(label));
            Tap(popup.FindByName<Label>("CloseLabel"));
            Assert.Empty(PopupExtensions.OpenPopups);
        }
        Assert.Equal(["mailto:support@fenrotia.ma", "https://www.fenrotia.ma/", "tel:+212500000000"], Phone.LaunchedUris.Select(u => u.ToString()));
    }
}
