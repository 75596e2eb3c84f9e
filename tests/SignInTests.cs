/*
 * Covers signing in, account recovery with an emailed code, and card reactivation, checking that
 * only an account approved for this device's Phone.AndroidId reaches the signed-in shell. Welcome
 * installs the app on the unauthenticated shell; tests then navigate, type into entries and press
 * buttons by text through Phone.Run, and SignedOut checks the welcome page, login flag, missing
 * token and absence of popups together. Codes come from BackendStandIn.State, which holds reset
 * codes, card codes and requests, and whose Outage makes calls fail. Answers replaces the HTTP
 * layer for two repositories, so their handling of bare bodies is tested without the backend.
 */
using Android.StandIn;
using APP_FENROTIA_SignalR.Repositories;
using APP_FENROTIA_SignalR.Resources.Strings;
using APP_FENROTIA_SignalR.ViewModel.AccountRecovery;
using APP_FENROTIA_SignalR.ViewModel.Authentication;
using APP_FENROTIA_SignalR.Views.Pages;
using APP_FENROTIA_SignalR.Views.Pages.AccountRecovery;
using APP_FENROTIA_SignalR.Views.Pages.Authentication;
using APP_FENROTIA_SignalR.Views.Pages.Authentication.Activation;
using APP_FENROTIA_SignalR.Views.Pages.Dashboard;
using CommunityToolkit.Maui.Views;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Maui.Storage;
using Xunit;

namespace APP_FENROTIA_SignalR.Tests;

public class SignInTests
{
    [Fact]
    public void AnApprovedAccountOfThisDeviceSignsInAndOpensTheSignedInShell()
    {
        var account = Device.SignedIn();

        // Signing in sets the login flag, stores the account id as text and an access token, and
        // leaves no popup open.
        Assert.True(App.LoginEstaLogado);
        Assert.Equal(account.Id.ToString(), App.IdUsuario);
        Assert.NotNull(SecureStorage.GetAsync(AppLocalStorage.AccessToken).Result);
        Assert.Empty(PopupExtensions.OpenPopups);
    }

    static Store State => BackendStandIn.State;

    static void Welcome()
    {
        Device.Install();
        Phone.Run(() => Application.Current!.MainPage = new UnauthenticatedShell());
    }

    static void SignedOut()
    {
        Device.WaitForScreen<WelcomePage>();
        Assert.False(App.LoginEstaLogado);
        Assert.Null(SecureStorage.GetAsync(AppLocalStorage.AccessToken).Result);
        Assert.Empty(PopupExtensions.OpenPopups);
    }

    /// <summary>
    /// Single fails unless exactly one button has that text.
    /// </summary>
    static void Press(Page page, string text) =>
        Phone.Run(() => ((IButtonController)page.GetVisualTreeDescendants().OfType<Button>().Single(b => b.Text == text)).SendClicked());

    /// <summary>
    /// Values go to the entries in visual order; Zip stops at the shorter side.
    /// </summary>
    static void Type(Page page, params string[] texts) =>
        Phone.Run(() => { foreach (var (entry, text) in page.GetVisualTreeDescendants().OfType<Entry>().Zip(texts)) entry.Text = text; });

    // The fourth box, typed last, submits the code.
    static void TypeCode(Page page, string code)
    {
        // Clearing the four boxes first means each digit lands in an empty box, so a previous
        // attempt's digits do not remain.
        Type(page, "", "", "", "");
        // Adding "" turns each character into a one-character string.
        Type(page, code.Select(c => c + "").ToArray());
    }

    static void AlertShows(Page page, string text) =>
        Phone.WaitUntil(() => page.FindByName<Views.Controls.Alert>("AlertControl") is { IsVisible: true, Content: Label { Text: var shown } } && shown == text);

    static LoginViewModel LoginModel()
    {
        Device.GoTo(nameof(LoginPage));
        return (LoginViewModel)Device.WaitForScreen<LoginPage>().BindingContext;
    }

    [Fact]
    public void AnErrorAnotherDevicesAccountOrAClosedPopupLeavesTheUserSignedOut()
    {
        Welcome();
        State.Outage = true;
        var login = LoginModel();
        // With the backend failing, login records an InternalError validation error and the user
        // stays signed out.
        Phone.Run(() => login.LoginCommand.Execute(null));
        Phone.WaitUntil(() => login.Errors.Any(e => e.ErrorMessage == AppResources.InternalError));
        Assert.False(App.LoginEstaLogado);
        State.Outage = false;

        // An account approved for another device is signed in with its own credentials but ends on
        // the welcome page, signed out.
        var other = Device.ApprovedAccount("another-device");
        Device.SignIn(other.Email, other.Password);
        SignedOut();

        login = LoginModel();
        Phone.Run(() => login.LoginCommand.Execute(null));
        // The login command opens one popup; running the command of its only tappable label closes
        // it, and the user must end signed out.
        Phone.WaitUntil(() => PopupExtensions.OpenPopups.Count == 1);
        Phone.Run(() => PopupExtensions.OpenPopups[0].GetVisualTreeDescendants().OfType<Label>()
            .Single(l => l.GestureRecognizers.Count > 0).GestureRecognizers.OfType<TapGestureRecognizer>().Single().Command.Execute(null));
        SignedOut();
    }

    [Fact]
    public void TheActivationSuccessPagesButtonSignsInOnlyTheAccountOfThisDevice()
    {
        Welcome();
        var other = Device.ApprovedAccount("another-device");
        // Approved for this device through Phone.AndroidId, with its own email and card number.
        var mine = Device.ApprovedAccount(Phone.AndroidId!, "me@fenrotia.ma", "4000123412345678");
        foreach (var account in new[] { other, mine })
        {
            Device.GoTo($"{nameof(SuccessActivationPage)}?message=Sara");
            Press(Device.WaitForScreen<SuccessActivationPage>(), AppResources.LoginHereText);
            Device.Browse(account.Email, account.Password);
            // The other device's account ends signed out; this device's account ends on the
            // dashboard with its own id.
            if (account == other) SignedOut();
        }
        Device.WaitForScreen<DashboardPage>();
        Assert.Equal(mine.Id.ToString(), App.IdUsuario);
    }

    [Fact]
    public void AForgottenPasswordIsChangedWithTheCodeSentByEmail()
    {
        Welcome();
        var account = Device.ApprovedAccount(Phone.AndroidId!);
        var login = LoginModel();
        Phone.Run(() => login.ForgotPasswordCommand.Execute(null));
        var forget = Device.WaitForScreen<ForgetPasswordPage>();
        Type(forget, account.Email);
        Press(forget, "Send");
        // The code is the one the backend recorded for this email.
        TypeCode(Device.WaitForScreen<OTPVerificationPage>(), State.ResetCodes[account.Email]);
        var change = Device.WaitForScreen<ChangePasswordPage>();
        Type(change, "New-pass-1", "New-pass-1");
        Press(change, "Changer");
        Device.WaitForScreen<WelcomePage>();
        // Back on the welcome page, the server holds the new password and a PasswordChanged alert
        // was shown.
        Assert.Equal("New-pass-1", account.Password);
        Assert.Contains(Phone.Alerts, a => a.Title == AppResources.PasswordChanged);
    }

    [Fact]
    public void RecoveryRefusesBadEmailsMissingOrWrongDigitsAndDifferentPasswords()
    {
        Welcome();
        var account = Device.ApprovedAccount(Phone.AndroidId!);
        Device.GoTo(nameof(ForgetPasswordPage));
        var forget = Device.WaitForScreen<ForgetPasswordPage>();
        var model = ((ForgetPasswordViewModel)forget.BindingContext).Model;
        // An empty email gives EmailRequired, and an address with no dot after the @ gives
        // InvalidEmail.
        foreach (var (email, error) in new[] { ("", AppResources.EmailRequired), ("driver@fenrotia", AppResources.InvalidEmail) })
        {
            Type(forget, email);
            Press(forget, "Send");
            Assert.Equal(error, model.ErrorMessages["Email"]);
        }
        // Refused emails issue no reset code.
        Assert.Empty(State.ResetCodes);

        Type(forget, account.Email);
        Press(forget, "Send");
        var otp = Device.WaitForScreen<OTPVerificationPage>();
        // The last button is resend; it starts disabled with a 30 second countdown.
        var resend = Phone.Run(() => otp.GetVisualTreeDescendants().OfType<Button>().Last());
        Assert.False(resend.IsEnabled);
        Assert.Equal(string.Format(AppResources.ResendCodeIn, 30), resend.Text);
        // Only two digits are typed, so Verify reports fillAllFields.
        Type(otp, "1", "2");
        Press(otp, AppResources.Verify);
        AlertShows(otp, AppResources.fillAllFields);
        var code = State.ResetCodes[account.Email];
        // A code sure to be wrong: 1001 when the real code is 1000, otherwise 1000.
        TypeCode(otp, code == "1000" ? "1001" : "1000");
        AlertShows(otp, AppResources.CodeInvalid);

        TypeCode(otp, code);
        var change = Device.WaitForScreen<ChangePasswordPage>();
        Type(change, "New-pass-1", "New-pass-2");
        Press(change, "Changer");
        // Mismatched passwords set the ConfirmPassword error, and the server keeps the old
        // password.
        Assert.Equal(AppResources.PasswordsDoNotMatch, ((ChangePasswordViewModel)change.BindingContext).PasswordDataModel.ErrorMessages["ConfirmPassword"]);
        Assert.NotEqual("New-pass-1", account.Password);
    }

    [Fact]
    public void ACardOfAnotherDeviceIsReactivatedWithItsCode_TheApprovedDeviceSignsIn()
    {
        var form = ActivationTests.Form(ActivationTests.Sara);
        // Sara's card number, her fifth field, already belongs to an account approved on another
        // phone, so sending her form leads to code verification.
        var account = Device.ApprovedAccount("old-phone", "first@fenrotia.ma", ActivationTests.Sara[4]);
        ActivationTests.Click(form, AppResources.Send);
        var otp = Device.WaitForScreen<OTPVerificationPage>();
        var first = account.CardOtp;
        TypeCode(otp, first == "1000" ? "1001" : "1000");
        AlertShows(otp, AppResources.CodeInvalid);
        // Resending replaces the card code without adding a request, so the count stays at one.
        Phone.Run(() => ((OTPVerificationViewModel)otp.BindingContext).ResendCodeCommand.ExecuteAsync(null));
        AlertShows(otp, AppResources.OtpResent);
        Assert.NotEqual(first, account.CardOtp);
        Assert.Single(State.Requests);

        // The right code files a reactivation request carrying this device's id and the account's
        // card number.
        TypeCode(otp, account.CardOtp);
        Device.WaitForScreen<RequestInProgressPage>();
        var request = State.Requests.Last();
        Assert.True(request.Reactivation && request.DeviceToken == Phone.AndroidId && request.CardNumber == account.CardNumber);
        // After approval, relaunching opens the success page, and signing in from there reaches
        // the dashboard as that account.
        State.Approve(request.Id);
        Device.Launch();
        Press(Device.WaitForScreen<SuccessActivationPage>(), AppResources.LoginHereText);
        Device.Browse(account.Email, account.Password);
        Device.WaitForScreen<DashboardPage>();
        Assert.Equal(account.Id.ToString(), App.IdUsuario);
    }

    /// <summary>A server that answers every request with the same 2xx body.</summary>
    sealed class Answers(string body) : HttpMessageHandler, IHttpClientFactory
    {
        /// <summary>
        /// Every request gets 200 with the fixed body, whatever its route or method.
        /// </summary>
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken token) =>
            Task.FromResult(new HttpResponseMessage(System.Net.HttpStatusCode.OK) { Content = new StringContent(body) });
        /// <summary>
        /// The client does not dispose the handler, so each client made from it can reuse it; the
        /// base address lets relative routes resolve.
        /// </summary>
        public HttpClient CreateClient(string name) => new(this, false) { BaseAddress = new Uri("http://localhost/") };
    }

    [Fact]
    public async Task ACodeOrReactivationAnsweredWithoutAMessageKeyOrBodyGivesAResponse()
    {
        // First a success flag with no message key, then an empty body.
        foreach (var body in new[] { "{\"success\":true}", "" })
        {
            var answers = new Answers(body);
            var validation = await new FENROTIAVehicleRepository(answers, NullLogger<FENROTIAVehicleRepository>.Instance).MyVehicleOTPValidationAsync("4000123412341234", 1234);
            var reactivation = await new ReactivationRepository(answers, NullLogger<ReactivationRepository>.Instance).SubmitReactivationRequestAsync(new() { CardNumber = "4000123412341234" });
            // Success follows the body: true for the flag, false for the empty body, and neither
            // call throws.
            Assert.Equal(body != "", validation.Success);
            Assert.Equal(body != "", reactivation.Success);
        }
    }

    [Fact]
    public void ReactivationRefusesShortCodesBeforeAnyRequest()
    {
        Welcome();
        var account = Device.ApprovedAccount(Phone.AndroidId!);
        // Opens the code page in reactivation mode for the account's card number.
        Device.GoTo($"{nameof(OTPVerificationPage)}?status=Reactivation&cardNumber={account.CardNumber}");
        var otp = Device.WaitForScreen<OTPVerificationPage>();
        // 0123 is below 1000, so it is refused with InvalidRequest and the request count stays at
        // one.
        TypeCode(otp, "0123");
        AlertShows(otp, AppResources.InvalidRequest);
        Assert.Single(State.Requests);
    }

    [Fact]
    public async Task AnAccessCodeGivesItsMessage_CodesOutside1000To9999AreRefusedBeforeAnyRequest()
    {
        Device.Install();
        var vehicles = Device.Resolve<ISNTLVehicleRepository>();
        // Code 4321 maps to a message on the backend; the unknown code 4322 gives CodeInvalid.
        State.AccessCodes[4321] = "Pump 3";
        Assert.Equal("Pump 3", (await vehicles.GetNotificationMessage(4321)).Message);
        Assert.Equal(AppResources.CodeInvalid, (await vehicles.GetNotificationMessage(4322)).Message);

        // With the outage on, 999 and 10000 still give AccessCodeValidNumber, showing they are
        // refused before any request.
        State.Outage = true;
        foreach (var code in new[] { 999, 10000 })
            Assert.Equal(AppResources.AccessCodeValidNumber, (await vehicles.GetNotificationMessage(code)).Message);
    }
}
