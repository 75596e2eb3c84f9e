/*
 * Signs in through the account service and replaces the app's main page with the signed-in or
 * signed-out shell, depending on the result.
 */
using APP_FENROTIA_SignalR.Resources.Strings;
using APP_FENROTIA_SignalR.Views.Pages.AccountRecovery;
using CommunityToolkit.Mvvm.Input;

namespace APP_FENROTIA_SignalR.ViewModel.Authentication
{
    public partial class LoginViewModel(IAccountService accountService) : BaseViewModel
    {
        /// <summary>Only an account whose "imei" claim is this device's id opens the signed-in shell.</summary>
        [RelayCommand]
        private async Task LoginAsync()
        {
            IsBusy = true;
            try
            {
                var result = await accountService.LoginAsync();
                // A null result, a missing claim or an id from another device all lead to
                // UnauthenticatedShell.
                if (result is not null && result.User.FindFirst("imei")?.Value == DeviceHelper.GetImei())
                    Application.Current.MainPage = new AppShell();
                else
                    Application.Current.MainPage = new UnauthenticatedShell();
            }
            catch (Exception)
            {
                // Any exception from sign-in or from building the shell shows one generic internal
                // error, and the current page stays.
                ShowErrors(AppResources.InternalError);
            }
            finally
            {
                IsBusy = false;
            }
        }

        [RelayCommand]
        private Task ForgotPasswordAsync() => Shell.Current.GoToAsync(nameof(ForgetPasswordPage));
    }
}
