/*
 * Welcome page for signed-out users. It navigates to sign-in or activation, changes the app
 * language through a popup, and checks the stored activation request with the API when the page
 * appears. The language popup reports its choice through a callback that sets a local variable,
 * which is read once the popup task completes.
 */
using APP_FENROTIA_SignalR.Data.Client;
using APP_FENROTIA_SignalR.Interfaces.Storage;
using APP_FENROTIA_SignalR.Services.Localization;
using APP_FENROTIA_SignalR.Views.Pages.Authentication;
using APP_FENROTIA_SignalR.Views.Pages.Authentication.Activation;
using CommunityToolkit.Mvvm.Input;

namespace APP_FENROTIA_SignalR.ViewModel
{
    public partial class WelcomeViewModel(ILanguageService languageService, IAPPSNTLAPIClient apiClient, IStorageService storageService) : BaseViewModel
    {
        [RelayCommand]
        private Task NavigateToLoginPageAsync() => Shell.Current.GoToAsync(nameof(LoginPage));

        [RelayCommand]
        private Task NavigateToActivationPageAsync() => Shell.Current.GoToAsync(nameof(ActivationPage));

        [RelayCommand]
        private async Task HandleLanguageChangeAsync(object sender)
        {
            string chosen = null;
            // Closing the popup without a choice leaves chosen null, so the language stays
            // unchanged.
            await PopupManager.ShowAsync(new LanguagePopup(name => chosen = name));
            if (chosen != null)
                await languageService.ChangeLanguageAsync(chosen);
        }

        /// <summary>
        /// Resumes a stored activation request: its current status decides the page. A final
        /// status (approved, rejected, no request) ends the stored request.
        /// </summary>
        [RelayCommand]
        private async Task OnappearingPageAsync()
        {
            IsBusy = true;
            try
            {
                var activation = await apiClient.GetActivationTokenAsync();
                // With no activation data, nothing navigates and the stored flag stays as it is.
                if (activation == null) return;
                if (activation.Status != ActivationStatus.Ongoing)
                    storageService.SavePreference(AppLocalStorage.RequestInProgress, false);
                // Both approved statuses carry the server's message, escaped, to the success page.
                // A status not listed maps to null, and the page stays where it is.
                var route = activation.Status switch
                {
                    ActivationStatus.Approved or ActivationStatus.ApprovedByCCP => $"{nameof(SuccessActivationPage)}?message={Uri.EscapeDataString(activation.Message ?? string.Empty)}",
                    ActivationStatus.Rejected => nameof(RequestRejectedPage),
                    ActivationStatus.Ongoing => nameof(RequestInProgressPage),
                    _ => null,
                };
                if (route != null)
                    await Shell.Current.GoToAsync(route);
            }
            finally
            {
                // Reset in finally, so the busy indicator also stops after the early return and
                // when a call throws.
                IsBusy = false;
            }
        }
    }
}
