/*
 * Checks the request locally in a fixed order and shows only the first failing rule before any
 * call: a missing current password, then a new password under 8 characters, then a confirmation
 * that differs. A request that passes goes to the API client, and its message is shown as a
 * success or an error.
 */
using APP_FENROTIA_SignalR.Data.Client;
using APP_FENROTIA_SignalR.Resources.Strings;
using CommunityToolkit.Mvvm.Input;

namespace APP_FENROTIA_SignalR.ViewModel.Profile
{
    /// <summary>Changes the signed-in user's password; the new one needs 8 characters and its confirmation.</summary>
    public partial class ChangePasswordViewModel(IAPPSNTLAPIClient apiClient) : BaseViewModel
    {
        public UpdatePasswordRequest Request { get; } = new();

        [RelayCommand]
        private async Task ChangePasswordAsync()
        {
            // A null new password counts as length 0 and fails as too short instead of throwing;
            // "abc12345" passes the length rule, while "abc1234" does not.
            var error = string.IsNullOrEmpty(Request.CurrentPassword) ? AppResources.RequiredFields
                : (Request.NewPassword ?? string.Empty).Length < 8 ? AppResources.PasswordTooShort
                : Request.NewPassword != Request.ConfirmPassword ? AppResources.PasswordsDoNotMatch : null;
            if (error != null)
            {
                await ShowAlertMessage(Alert, error, "error", 4000);
                return;
            }
            IsBusy = true;
            try
            {
                var response = await apiClient.UpdatePasswordAsync(Request);
                await ShowAlertMessage(Alert, response.Message, response.Success ? "success" : "error", 4000);
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
