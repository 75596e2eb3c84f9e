/*
 * Checks that the six activation fields are filled, sends the form to the activation service and
 * routes on the answer. A refusal lists the server message in the error view, and a card already
 * linked to another device goes on to code verification with the Reactivation status. A success
 * clears the errors, stores a pending request and replaces the form with the status page. The busy
 * flag covers the whole server call and is reset in finally, even if a call throws.
 */
using APP_FENROTIA_SignalR.Interfaces.Storage;
using APP_FENROTIA_SignalR.Resources.Strings;
using APP_FENROTIA_SignalR.Views.Pages.AccountRecovery;
using APP_FENROTIA_SignalR.Views.Pages.Authentication.Activation;
using CommunityToolkit.Mvvm.Input;

namespace APP_FENROTIA_SignalR.ViewModel.Authentication
{
    /// <summary>The activation request form; every field is required.</summary>
    public partial class ActivationViewModel(ICalraraServices calraraServices, IStorageService storageService) : BaseViewModel
    {
        public ActivationModel Model { get; } = new();

        [RelayCommand]
        private async Task SendActivationRequestAsync()
        {
            // Whitespace counts as empty, so "  " in any field stops the request before any call.
            if (new[] { Model.Prenom, Model.Nom, Model.Email, Model.Phone, Model.CardNumber, Model.Immatriculation }.Any(string.IsNullOrWhiteSpace))
            {
                ShowErrors(AppResources.RequiredFields);
                return;
            }
            IsBusy = true;
            try
            {
                var response = await calraraServices.ActivateDeviceAsync(Model);
                if (!response.Success)
                {
                    ShowErrors(response.Message);
                    // A card linked to another device: its holder reactivates this one with the card's code.
                    if (response.Message == AppResources.deviceAlreadyLinked)
                        await Shell.Current.GoToAsync($"{nameof(OTPVerificationPage)}?status={ReactivationStatus.Reactivation}&cardNumber={Model.CardNumber}");
                    return;
                }
                ShowErrors();
                // Written before navigating, under the key the welcome page resets once the
                // request reaches a final status.
                storageService.SavePreference(AppLocalStorage.RequestInProgress, true);
                // The status page takes the sent form's place.
                await Shell.Current.GoToAsync($"../{nameof(RequestInProgressPage)}");
            }
            finally
            {
                IsBusy = false;
            }
        }

        [RelayCommand]
        private Task ShowTermsAsync() => PopupManager.ShowAsync(new TermsConditionsPopup(storageService));
    }
}
