/*
 * Sets up the navigation shell used before sign-in. The constructor first builds the shell's XAML
 * layout, then maps each page's class name to its page type so Shell.GoToAsync can open login,
 * activation, account-recovery, onboarding and common pages by name. Route registration is static,
 * so these routes go into the app-wide routing table rather than belonging only to this instance.
 */
using APP_FENROTIA_SignalR.Views.Pages.AccountRecovery;
using APP_FENROTIA_SignalR.Views.Pages.Authentication.Activation;
using CommunityToolkit.Maui.Core;
using APP_FENROTIA_SignalR.Views.Pages;
namespace APP_FENROTIA_SignalR.Views.Pages;

public partial class UnauthenticatedShell : Shell
{
    public UnauthenticatedShell()
    {        
        // Loads the shell items declared in the paired XAML file.
        InitializeComponent();
        // nameof yields only the simple class name, so each route string is a bare name such as
        // "ActivationPage", however fully its namespace is written. Two pages sharing a class name
        // would therefore map to the same route.
        Routing.RegisterRoute(nameof(ActivationPage), typeof(APP_FENROTIA_SignalR.Views.Pages.Authentication.Activation.ActivationPage)); 
        Routing.RegisterRoute(nameof(Authentication.LoginPage), typeof(APP_FENROTIA_SignalR.Views.Pages.Authentication.LoginPage));
        Routing.RegisterRoute(nameof(APP_FENROTIA_SignalR.Views.Pages.AccountRecovery.OTPVerificationPage), typeof(APP_FENROTIA_SignalR.Views.Pages.AccountRecovery.OTPVerificationPage));
        Routing.RegisterRoute(nameof(APP_FENROTIA_SignalR.Views.Pages.AccountRecovery.ChangePasswordPage), typeof(APP_FENROTIA_SignalR.Views.Pages.AccountRecovery.ChangePasswordPage));
        Routing.RegisterRoute(nameof(OnBoardingPage), typeof(OnBoardingPage));
        Routing.RegisterRoute(nameof(APP_FENROTIA_SignalR.Views.Pages.AccountRecovery.ForgetPasswordPage), typeof(APP_FENROTIA_SignalR.Views.Pages.AccountRecovery.ForgetPasswordPage));
        Routing.RegisterRoute(nameof(BasePage), typeof(BasePage));
        Routing.RegisterRoute(nameof(Common.WebViewBrowser), typeof(APP_FENROTIA_SignalR.Views.Pages.Common.WebViewBrowser));
        Routing.RegisterRoute(nameof(APP_FENROTIA_SignalR.Views.Pages.Authentication.Activation.RequestRejectedPage), typeof(APP_FENROTIA_SignalR.Views.Pages.Authentication.Activation.RequestRejectedPage));
        Routing.RegisterRoute(nameof(APP_FENROTIA_SignalR.Views.Pages.Authentication.Activation.RequestInProgressPage), typeof(APP_FENROTIA_SignalR.Views.Pages.Authentication.Activation.RequestInProgressPage));
        Routing.RegisterRoute(nameof(APP_FENROTIA_SignalR.Views.Pages.Authentication.Activation.SuccessActivationPage), typeof(APP_FENROTIA_SignalR.Views.Pages.Authentication.Activation.SuccessActivationPage));
        Routing.RegisterRoute(nameof(Common.ReclamationPage), typeof(APP_FENROTIA_SignalR.Views.Pages.Common.ReclamationPage));
    }
}
