using System.Text.RegularExpressions;
using APP_FENROTIA_SignalR.Resources.Strings;
using APP_FENROTIA_SignalR.Views.Pages.AccountRecovery;
using CommunityToolkit.Mvvm.Input;

namespace APP_FENROTIA_SignalR.ViewModel.AccountRecovery
{
    public partial class ForgetPasswordViewModel(IAccountService accountService) : BaseViewModel
    {
        public FormModel Model { get; } = new();

        [RelayCommand]
        private async Task SendConfirmationCodeAsync()
        {
            var error = string.IsNullOrWhiteSpace(Model.Email) ? AppResources.EmailRequired
                : Regex.IsMatch(Model.Email.Trim(), @"^[^@\s]+@[^@\s]+\.[^@\s]+$") ? string.Empty : AppResources.InvalidEmail;
            // When the email is valid, it maps to an empty string, so a passing check replaces any
            // earlier message for that field.
            Model.ErrorMessages = new() { [nameof(FormModel.Email)] = error };
            if (error.Length > 0) return;

            IsBusy = true;
            try
            {
                var response = await accountService.SendResetCodeAsync(Model.Email.Trim());
                // The conditional has type string, so on success a single null entry is passed;
                // ShowErrors filters it out and the error list ends up cleared.
                ShowErrors(response.Success ? null : response.Message);
                if (response.Success)
                    await Shell.Current.GoToAsync($"{nameof(OTPVerificationPage)}?email={Uri.EscapeDataString(Model.Email.Trim())}");
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
