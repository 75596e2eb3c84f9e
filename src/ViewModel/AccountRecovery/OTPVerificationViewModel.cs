/*
 * Shell query parameters set the email, status and card number, and each arrival starts the resend
 * countdown. Verification takes one of two paths. VerifyCodeAsync checks a reset code with the
 * account service and passes the email and code to the password change page. ReactivationOtpAsync
 * validates the card code with the vehicle repository, submits a reactivation request, records a
 * pending request and opens its status page. A dispatcher timer ticking once a second drives the
 * countdown that disables the resend button, and a resend restarts it only when the server
 * accepts.
 */
using APP_FENROTIA_SignalR.Resources.Strings;
using APP_FENROTIA_SignalR.Views.Pages.AccountRecovery;
using APP_FENROTIA_SignalR.Views.Pages.Authentication.Activation;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace APP_FENROTIA_SignalR.ViewModel.AccountRecovery
{
    /// <summary>
    /// Checks a four-digit code: a password-recovery code sent by email, or, with Status
    /// Reactivation, the card's code before the device reactivation request is sent. A code can be
    /// sent again once the countdown has run out. A refused code's alert does not hold the command,
    /// so a corrected code is checked at once.
    /// </summary>
    public partial class OTPVerificationViewModel : BaseViewModel, IQueryAttributable
    {
        /// <summary>
        /// Seconds the resend button stays disabled after the query arrives or after an accepted
        /// resend.
        /// </summary>
        public const int ResendDelaySeconds = 30;
        private readonly IAccountService _accountService;
        private readonly ISNTLVehicleRepository _vehicleRepository;
        private readonly IReactivationRepository _reactivationRepository;
        /// <summary>
        /// Created from the application dispatcher, so ticks run on that dispatcher and can set
        /// bound properties directly.
        /// </summary>
        private readonly IDispatcherTimer _timer;
        /// <summary>
        /// Only StartCountdown resets this counter, and only CountDown decrements it.
        /// </summary>
        private int _secondsLeft;

        [ObservableProperty]
        private bool isButtonEnabled = true;

        [ObservableProperty]
        private string resendButtonText = AppResources.ResendCode;

        public OTPVerificationViewModel(IAccountService accountService, ISNTLVehicleRepository vehicleRepository, IReactivationRepository reactivationRepository)
        {
            _accountService = accountService;
            _vehicleRepository = vehicleRepository;
            _reactivationRepository = reactivationRepository;
            // An AsyncRelayCommand reports CanExecute as false while a check is still running.
            ReactivationOtpAsyncCommand = new AsyncRelayCommand(ReactivationOtpAsync);
            _timer = Application.Current.Dispatcher.CreateTimer();
            _timer.Interval = TimeSpan.FromSeconds(1);
            _timer.Tick += (_, _) => CountDown();
        }

        public string Code { get; set; }
        public string Status { get; set; }
        public string Email { get; set; }
        public string CardNumber { get; set; }

        public IAsyncRelayCommand ReactivationOtpAsyncCommand { get; }

        public void ApplyQueryAttributes(IDictionary<string, object> query)
        {
            // A missing key keeps the earlier value, while a key that is present with a null value
            // sets the property to null.
            Email = query.TryGetValue("email", out var email) ? email?.ToString() : Email;
            Status = query.TryGetValue("status", out var status) ? status?.ToString() : Status;
            CardNumber = query.TryGetValue("cardNumber", out var card) ? card?.ToString() : CardNumber;
            // Each call restarts the full wait and disables the resend button for
            // ResendDelaySeconds.
            StartCountdown();
        }

        [RelayCommand]
        private async Task VerifyCodeAsync()
        {
            var response = await _accountService.VerifyResetCodeAsync(Email, Code);
            if (response.Success)
                await Shell.Current.GoToAsync($"{nameof(ChangePasswordPage)}?email={Uri.EscapeDataString(Email)}&code={Code}");
            else
                _ = ShowAlertMessage(Alert, response.Message, "error", 4000);
        }

        private async Task ReactivationOtpAsync()
        {
            // A code that is not a number, such as "12a4" or an empty entry, is sent as 0.
            var validation = await _vehicleRepository.MyVehicleOTPValidationAsync(CardNumber, int.TryParse(Code, out var otp) ? otp : 0);
            if (!validation.Success)
            {
                _ = ShowAlertMessage(Alert, validation.Message, "error", 4000);
                return;
            }
            // The request is sent only after the card code passes, and it carries this device's
            // identifier and the value held by Token.
            var response = await _reactivationRepository.SubmitReactivationRequestAsync(new ReactivationRequest
            {
                Imei = DeviceHelper.GetImei(),
                CardNumber = CardNumber,
                AppToken = Token.Value,
            });
            if (!response.Success)
            {
                _ = ShowAlertMessage(Alert, response.Message, "error", 4000);
                return;
            }
            // Stores a pending request under the same preference key that the activation form sets
            // and the welcome page resets.
            Preferences.Set(AppLocalStorage.RequestInProgress, true);
            await Shell.Current.GoToAsync(nameof(RequestInProgressPage));
        }

        [RelayCommand]
        private async Task ResendCodeAsync()
        {
            // Status is compared with the enum's name, so "Reactivation" in the query resends
            // through the vehicle repository by IMEI; any other value, or none, resends the reset
            // email.
            var response = Status == ReactivationStatus.Reactivation.ToString()
                ? await _vehicleRepository.ResendOTPAsync(DeviceHelper.GetImei())
                : await _accountService.SendResetCodeAsync(Email);
            // A refused resend leaves the button in its current state, so an enabled button stays
            // usable for another try.
            if (response.Success) StartCountdown();
            // Awaited, so the resend command stays running until the alert hides 4 seconds later.
            await ShowAlertMessage(Alert, response.Message, response.Success ? "success" : "error", 4000);
        }

        private void StartCountdown()
        {
            _secondsLeft = ResendDelaySeconds;
            IsButtonEnabled = false;
            ResendButtonText = string.Format(AppResources.ResendCodeIn, _secondsLeft);
            _timer.Start();
        }

        private void CountDown()
        {
            // The decrement comes first: starting from 30, the first tick shows 29, and the tick
            // that reaches 0 stops the timer and restores the label instead of showing 0.
            if (--_secondsLeft > 0)
            {
                ResendButtonText = string.Format(AppResources.ResendCodeIn, _secondsLeft);
                return;
            }
            _timer.Stop();
            IsButtonEnabled = true;
            ResendButtonText = AppResources.ResendCode;
        }
    }
}
