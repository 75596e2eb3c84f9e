using System.Net.Http.Json;
using System.Reflection;
using Android.Runtime;
using Android.StandIn;
using APP_FENROTIA_SignalR.Platforms.Android;
using APP_FENROTIA_SignalR.Views.Pages;
using APP_FENROTIA_SignalR.Views.Pages.Authentication;
using APP_FENROTIA_SignalR.ViewModel.Authentication;
using CommunityToolkit.Maui.Views;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace APP_FENROTIA_SignalR.Tests;

/// <summary>Starts the app on the stand-in device as Android does, against the backend stand-in.</summary>
public static class Device
{
    public static readonly HttpClient Backend = new() { BaseAddress = new Uri(BackendStandIn.Url) };

    static Device() => BackendStandIn.StartAsync().GetAwaiter().GetResult();

    /// <summary>A freshly installed app on a reset device, with an empty backend.</summary>
    public static MainActivity Install()
    {
        BackendStandIn.Reset();
        Phone.Reset();
        return Launch();
    }

    /// <summary>The activity of the last launch.</summary>
    public static MainActivity Activity { get; private set; } = null!;

    /// <summary>Starts the installed app again: a new process, the device keeps its storage.</summary>
    public static MainActivity Launch()
    {
        Phone.Run(() => { foreach (var popup in PopupExtensions.OpenPopups.ToList()) popup.Close(); });
        (App.IdUsuario, App.NomeUsuario, App.LoginEstaLogado) = (null, null, false);
        Phone.Run(() => new MainApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer).OnCreate());
        return Activity = Phone.Launch<MainActivity>();
    }

    public static T Resolve<T>() where T : notnull => MauiApplication.Current!.Services.GetRequiredService<T>();

    public static T WaitForScreen<T>() where T : Page
    {
        Phone.WaitUntil(() => Phone.Screen is T);
        return (T)Phone.Screen!;
    }

    /// <summary>The user taps a view: its tap recognizer raises Tapped as the platform does.</summary>
    public static void Tap(View view) => Phone.Run(() => typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.NonPublic | BindingFlags.Instance)!
        .Invoke(view.GestureRecognizers.OfType<TapGestureRecognizer>().Single(), [view, null]));

    public static void GoTo(string route) => Phone.Run(() => Shell.Current.GoToAsync(route));

    /// <summary>An activation request from a device, approved by the fleet manager.</summary>
    public static Account ApprovedAccount(string deviceToken, string email = "driver@fenrotia.ma", string card = "4000123412341234")
    {
        var response = Backend.PostAsJsonAsync(Model.Token.Register, new { name = "Sara", lastName = "Alami", email, phone = "0600000000", cardNumber = card, deviceToken }).Result;
        response.EnsureSuccessStatusCode();
        var id = response.Content.ReadFromJsonAsync<System.Text.Json.JsonElement>().Result.GetProperty("id").GetInt32();
        return BackendStandIn.State.Approve(id);
    }

    /// <summary>An installed app whose user signed in with an approved account of this device.</summary>
    public static Account SignedIn()
    {
        Install();
        Phone.Run(() => Application.Current!.MainPage = new UnauthenticatedShell());
        var account = ApprovedAccount(Phone.AndroidId!);
        SignIn(account.Email, account.Password);
        WaitForScreen<Views.Pages.Dashboard.DashboardPage>();
        return account;
    }

    /// <summary>From the welcome page, the login page's button and the browser's part of the sign-in.</summary>
    public static void SignIn(string email, string password)
    {
        GoTo(nameof(LoginPage));
        var login = WaitForScreen<LoginPage>();
        Phone.Run(() => ((LoginViewModel)login.BindingContext).LoginCommand.Execute(null));
        Browse(email, password);
    }

    /// <summary>
    /// The browser's part: reads the sign-in popup's WebView address, sends the sign-in form without
    /// following redirects, and raises the WebView's Navigating with the redirect target.
    /// </summary>
    public static void Browse(string email, string password)
    {
        WebView webView = null!;
        Phone.WaitUntil(() => (webView = PopupExtensions.OpenPopups.SelectMany(p => p.GetVisualTreeDescendants()).OfType<WebView>().FirstOrDefault()!) != null);
        var address = Phone.Run(() => ((UrlWebViewSource)webView.Source).Url);
        using var browser = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
        browser.GetAsync(address).Result.EnsureSuccessStatusCode();
        var response = browser.PostAsync(address, new FormUrlEncodedContent(new Dictionary<string, string> { ["email"] = email, ["password"] = password })).Result;
        var target = Uri.UnescapeDataString(response.Headers.Location!.OriginalString);
        Phone.Run(() => ((IWebViewController)webView).SendNavigating(new WebNavigatingEventArgs(WebNavigationEvent.NewPage, null, target)));
    }
}
