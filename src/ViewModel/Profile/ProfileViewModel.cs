/*
 * Loads the signed-in user's profile, opens the edit and password pages, and ends the session.
 * Deleting the account reuses the sign-out path, which clears the session and puts the signed-out
 * shell in place.
 */
using APP_FENROTIA_SignalR.Data.Client;
using APP_FENROTIA_SignalR.Resources.Strings;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace APP_FENROTIA_SignalR.ViewModel.Profile
{
    public partial class ProfileViewModel(IAccountService accountService, IAPPSNTLAPIClient apiClient, ISessionManager sessionManager) : BaseViewModel
    {
        [ObservableProperty]
        private UserProfile profile;

        /// <summary>
        /// A null profile from the service keeps the one already shown.
        /// </summary>
        public async Task LoadUserDataAsync() => Profile = await accountService.GetProfileAsync() ?? Profile;

        [RelayCommand]
        private Task EditProfileAsync() => Shell.Current.GoToAsync(nameof(EditProfilePage));

        [RelayCommand]
        private Task ChangePasswordAsync() => Shell.Current.GoToAsync(nameof(ChangePassPage));

        /// <summary>Deletes the signed-in user's account, then signs out; a refusal shows the server's message.</summary>
        [RelayCommand]
        private async Task DeleteAccountAsync()
        {
            // int.Parse throws on a missing or non-numeric user id before any request is sent.
            var result = await apiClient.DeleteUserAsync(int.Parse(sessionManager.UserId));
            if (!result.IsSuccessful)
            {
                await Shell.Current.DisplayAlert(AppResources.Error, result.Message, AppResources.ok);
                return;
            }
            await LogoutAsync();
        }

        [RelayCommand]
        private async Task LogoutAsync()
        {
            // The session is cleared before the shell is replaced, so the new shell starts without
            // it.
            await sessionManager.ClearAsync();
            Application.Current.MainPage = new UnauthenticatedShell();
        }
    }
}
