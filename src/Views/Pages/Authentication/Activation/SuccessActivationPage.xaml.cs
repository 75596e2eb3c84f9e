/*
 * Confirms a finished activation: shows a message passed in through Shell navigation, then logs in
 * on a button tap and replaces the app's root page according to the login result.
 */
using APP_FENROTIA_SignalR.ViewModel;

namespace APP_FENROTIA_SignalR.Views.Pages.Authentication.Activation;

[QueryProperty(nameof(Message), "message")]
public partial class SuccessActivationPage : ContentPage
{
    private readonly Services.IAccountService _accountService;

    private readonly BaseViewModel _viewModel;

    /// <summary>
    /// Write-only target for the "message" query parameter, forwarded to the view model so the
    /// bound page can display it.
    /// </summary>
    public string Message
    {
        set
        {
            if (_viewModel is not null)
            {
                _viewModel.Message = value;
            }
        }
    }

    public SuccessActivationPage(BaseViewModel baseViewModel, Services.IAccountService accountService)
    {
        InitializeComponent();

        // Hides the bar whether the page is hosted by Shell or by a NavigationPage.
        Shell.SetNavBarIsVisible(this, false);
        NavigationPage.SetHasNavigationBar(this, false);

        _viewModel = baseViewModel;
        BindingContext = _viewModel;

        _accountService = accountService;
    }

    private async void Button_Clicked(object sender, EventArgs e)
    {
        try
        {
            var result = await _accountService.LoginAsync();
            // Only a non-null result whose "imei" claim equals the device value opens AppShell;
            // otherwise UnauthenticatedShell replaces the root.
            if (result is not null && (result.User.Claims?.FirstOrDefault(c => c.Type == "imei")?.Value == Helpers.DeviceHelper.GetImei()))
                Application.Current.MainPage = new AppShell();
            else
                Application.Current.MainPage = new UnauthenticatedShell();

        }
        catch (Exception)
        {
            // Any exception from login or the claim check ends here.
            await DisplayAlert(APP_FENROTIA_SignalR.Resources.Strings.AppResources.Error, APP_FENROTIA_SignalR.Resources.Strings.AppResources.InternalError, APP_FENROTIA_SignalR.Resources.Strings.AppResources.ok);
        }

    }
}
