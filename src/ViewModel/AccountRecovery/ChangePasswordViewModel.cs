/*
 * Drives the last step of password recovery. The route supplies the email and code, the user types
 * the new password twice, and the command checks both fields locally before asking the account
 * service to reset. The local checks fill one error text per field. A server failure message is
 * passed to ShowErrors. On success the command returns to the welcome page and confirms with an
 * alert.
 */
using APP_FENROTIA_SignalR.Resources.Strings;
using CommunityToolkit.Mvvm.Input;

namespace APP_FENROTIA_SignalR.ViewModel.AccountRecovery
{
    /// <summary>Sets a new password with the verified recovery code.</summary>
    public partial class ChangePasswordViewModel : BaseViewModel, IQueryAttributable
    {
        private readonly IAccountService _accountService;
        private string _email;
        private string _code;

        public ChangePasswordViewModel(IAccountService accountService)
        {
            _accountService = accountService;
            ChangePasswordAsyncCommand = new AsyncRelayCommand(ChangePasswordAsync);
        }

        public FormModel PasswordDataModel { get; } = new();

        public IAsyncRelayCommand ChangePasswordAsyncCommand { get; }

        public void ApplyQueryAttributes(IDictionary<string, object> query)
        {
            // A missing key keeps the earlier value, so a query that omits one parameter does not
            // erase it.
            _email = query.TryGetValue("email", out var email) ? email?.ToString() : _email;
            _code = query.TryGetValue("code", out var code) ? code?.ToString() : _code;
        }

        private async Task ChangePasswordAsync()
        {
            var password = PasswordDataModel.Password ?? string.Empty;
            // Replacing the dictionary is what notifies the bindings, and both keys are always
            // set, empty when valid: "abc12345" confirmed as "abc1234" passes the 8-character
            // check but gets the mismatch text.
            PasswordDataModel.ErrorMessages = new()
            {
                [nameof(FormModel.Password)] = password.Length < 8 ? AppResources.PasswordTooShort : string.Empty,
                [nameof(FormModel.ConfirmPassword)] = password != PasswordDataModel.ConfirmPassword ? AppResources.PasswordsDoNotMatch : string.Empty,
            };
            // Any non-empty text stops here, before IsBusy is set and before the server is called.
            if (PasswordDataModel.ErrorMessages.Values.Any(e => e.Length > 0)) return;

            IsBusy = true;
            try
            {
                var response = await _accountService.ResetPasswordAsync(_email, _code, password);
                ShowErrors(response.Success ? null : response.Message);
                if (response.Success)
                {
                    await Shell.Current.GoToAsync("//WelcomePage");
                    await Shell.Current.DisplayAlert(AppResources.PasswordChanged, response.Message, AppResources.ok);
                }
            }
            finally
            {
                // Reset in finally, so a reset call that throws still clears the busy state.
                IsBusy = false;
            }
        }
    }
}
