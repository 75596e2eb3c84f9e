/*
 * Validates the profile request and sends it through the API client, reporting every outcome in
 * the page's alert.
 */
using APP_FENROTIA_SignalR.Data.Client;
using APP_FENROTIA_SignalR.Resources.Strings;
using CommunityToolkit.Mvvm.Input;

namespace APP_FENROTIA_SignalR.ViewModel.Profile
{
    public partial class EditProfileViewModel(IAPPSNTLAPIClient apiClient) : BaseViewModel
    {
        public UpdateUserProfileRequest Request { get; } = new();

        /// <summary>Every field is required; the outcome is shown in the page's alert.</summary>
        [RelayCommand]
        private async Task SaveProfileAsync()
        {
            if (new[] { Request.FirstName, Request.LastName, Request.Email, Request.Phone }.Any(string.IsNullOrWhiteSpace))
            {
                // Awaited, so the command stays running until the alert hides 4 seconds later.
                await ShowAlertMessage(Alert, AppResources.RequiredFields, "error", 4000);
                return;
            }
            IsBusy = true;
            try
            {
                var result = await apiClient.UpdateUserProfileAsync(Request);
                // The alert style follows IsSuccessful, and the text is the server's message.
                await ShowAlertMessage(Alert, result.Message, result.IsSuccessful ? "success" : "error", 4000);
            }
            catch (Exception)
            {
                // Any exception from the call shows a generic server error instead of a message
                // from the server.
                await ShowAlertMessage(Alert, AppResources.ServerError, "error", 4000);
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
