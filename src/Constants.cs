/*
 * Holds the string constants the rest of the app shares: the names under which HTTP clients are
 * created, the backend routes those clients call, message templates for structured logging, the
 * keys of stored values and one Shell route prefix. The routes are relative paths, so a client
 * with a base address resolves them against it. The log templates carry named placeholders that
 * logger calls fill by position.
 */
namespace APP_FENROTIA_SignalR;

/// <summary>
/// Named HTTP clients, backend routes and log templates shared by the repositories.
/// </summary>
public static class Constants
{
    /// <summary>
    /// The client AccountService sends its recovery steps through.
    /// </summary>
    public static readonly string PublicHttpClient = a.hi.뉱뉴();
    /// <summary>
    /// The client AccountService and TransactionRepository use for signed-in calls; Token.KeyClient
    /// is read from the same call.
    /// </summary>
    public static readonly string AuthenticatedHttpClient = a.hi.뉱뉺();
    public const string JsonMediaType = "application/json";

    public const string ResendOtpEndpoint = "api/Vehicle/ResendOtp";
    public const string OtpValidationEndpoint = "api/Vehicle/ValidateOtp";
    public const string ResendNotificationTokenEndpoint = "api/Vehicle/NotificationMessage";
    public const string ReactivationRequestEndpoint = "api/Device/Reactivation";
    public const string GetStationEndpoint = "api/Stations";
    public const string TransactionsEndpoint = "api/Transactions";
    public const string ForgotPasswordEndpoint = "api/Account/ForgotPassword";
    public const string VerifyResetCodeEndpoint = "api/Account/VerifyResetCode";
    public const string ResetPasswordEndpoint = "api/Account/ResetPassword";
    public const string UserProfileEndpoint = "api/Account/Me";
    public const string NotificationHubPath = "hubs/notifications";
    public const string NotificationsEndpoint = "api/Notifications";

    public static class MyvConstants
    {
        /// <summary>
        /// Each braced name is a structured-logging placeholder, filled by the log call's arguments
        /// in order.
        /// </summary>
        public const string Resend_otp_log = "Resending the code through {Endpoint}";
        public const string Resend_otp_failed = "Resending the code failed for {Imei}";
        public const string Otp_validation_request = "Validating the code through {Endpoint} for card {CardNumber}";
        public const string Otp_validation_success = "Code validated for card {CardNumber}";
        public const string Otp_validation_failed = "Code validation failed for card {CardNumber}: {StatusCode}";
        public const string Notification_token_failed = "Notification message request failed: {Response}";
        public const string Device_Login_Api_Error = "The notification message request could not be sent";
    }
}

/// <summary>Keys of the values the app keeps in Preferences.</summary>
public static class AppLocalStorage
{
    public const string UsuarioLogadoFirstTime = "UsuarioLogadoFirstTime";
    /// <summary>
    /// AuthService.InitializeAsync clears the stored access token only when given this value, then
    /// stores "false" under UsuarioLogadoFirstTime.
    /// </summary>
    public const string UsuarioLogadoFirstTime_Default = "true";
    public const string UsuarioLogadoIsFirstTime = "UsuarioLogadoIsFirstTime";
    public const string RequestInProgress = "RequestInProgress";
    /// <summary>
    /// AppLifecycleManager reads this as a boolean preference that defaults to false.
    /// </summary>
    public const string AppBlocked = "AppBlocked";
    /// <summary>
    /// Key of the access token in secure storage: SessionManager writes it, AuthTokenProvider reads
    /// it, and sign-out and the first launch remove it.
    /// </summary>
    public const string AccessToken = "access_token";
}

public static class AppRoutes
{
    /// <summary>
    /// Ends in an empty search value, so text appended after it becomes the query.
    /// </summary>
    public const string ReclamationFilteringPathName = "ReclamationHistoryPage?search=";
}
