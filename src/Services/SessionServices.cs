/*
 * Handles sign-in and the session that follows it. AccountService signs in through the OIDC client
 * and hands the result to SessionManager only when the token's "imei" claim equals this device's
 * id. SessionManager stores the access token in secure storage and copies the user's id and name
 * into App's static fields. AuthTokenProvider reads that stored token for the bearer header and
 * falls back to the device id when it is gone, so clearing it on inactivity or a first launch
 * returns requests to the device token. The recovery steps post JSON through the public client and
 * turn the server's reply into an ApiResponse.
 */
using System.Text;
using APP_FENROTIA_SignalR.Interfaces.Storage;
using APP_FENROTIA_SignalR.Resources.Strings;
using IdentityModel.OidcClient;
using Newtonsoft.Json;
using Serilog;

namespace APP_FENROTIA_SignalR.Services;

public interface ISessionManager
{
    string UserId { get; }
    Task SaveAsync(LoginResult result);
    Task ClearAsync();
}

/// <summary>The signed-in session: App's statics and the tokens the backend clients send.</summary>
public class SessionManager(IStorageService storageService) : ISessionManager
{
    /// <summary>
    /// Reads App's static, so every SessionManager instance sees the same user.
    /// </summary>
    public string UserId => App.IdUsuario;

    public async Task SaveAsync(LoginResult result)
    {
        // Stored first: if this throws, App's statics keep their old values and the user is not
        // marked signed in.
        await storageService.SaveSecureDataAsync(AppLocalStorage.AccessToken, result.AccessToken);
        // The "sub" claim becomes the user id and "name" the display name; a missing claim leaves
        // null.
        App.IdUsuario = result.User.FindFirst("sub")?.Value;
        App.NomeUsuario = result.User.FindFirst("name")?.Value;
        App.LoginEstaLogado = true;
    }

    public async Task ClearAsync()
    {
        // Once the token is gone, AuthTokenProvider falls back to the device id for later
        // requests.
        await storageService.RemoveSecureDataAsync(AppLocalStorage.AccessToken);
        App.IdUsuario = null;
        App.NomeUsuario = null;
        App.LoginEstaLogado = false;
    }
}

public interface IAccountService
{
    Task<LoginResult> LoginAsync();
    Task<ApiResponse> SendResetCodeAsync(string email);
    Task<ApiResponse> VerifyResetCodeAsync(string email, string code);
    Task<ApiResponse> ResetPasswordAsync(string email, string code, string password);
    Task<UserProfile> GetProfileAsync();
}

/// <summary>
/// Signs in through the OIDC client; a failed or cancelled sign-in gives null. The session is kept
/// only for an account whose "imei" claim is this device's id.
/// </summary>
public class AccountService(OidcClient oidcClient, ISessionManager sessionManager, IHttpClientFactory httpClientFactory) : IAccountService
{
    /// <summary>
    /// Both clients are created once per service instance from their named registrations.
    /// </summary>
    private readonly HttpClient _publicHttpClient = httpClientFactory.CreateClient(Constants.PublicHttpClient);
    private readonly HttpClient _authHttpClient = httpClientFactory.CreateClient(Constants.AuthenticatedHttpClient);

    public async Task<LoginResult> LoginAsync()
    {
        var result = await oidcClient.LoginAsync(new LoginRequest());
        if (result.IsError)
        {
            Log.Warning("Sign-in failed: {Error}", result.Error);
            // Null rather than the error result, so callers check for null before reading any
            // tokens.
            return null;
        }
        // A mismatch skips SaveAsync but still returns the result: the caller gets tokens while no
        // session is stored, and requests keep the device token. A missing claim gives null, which
        // never equals the device id, since AndroidIdProvider starts with an empty string.
        if (result.User.FindFirst("imei")?.Value == DeviceHelper.GetImei())
            await sessionManager.SaveAsync(result);
        return result;
    }

    /// <summary>
    /// The anonymous object's member names become the JSON property names: email, code and
    /// password.
    /// </summary>
    public Task<ApiResponse> SendResetCodeAsync(string email) =>
        PostAsync(Constants.ForgotPasswordEndpoint, new { email });

    public Task<ApiResponse> VerifyResetCodeAsync(string email, string code) =>
        PostAsync(Constants.VerifyResetCodeEndpoint, new { email, code });

    public Task<ApiResponse> ResetPasswordAsync(string email, string code, string password) =>
        PostAsync(Constants.ResetPasswordEndpoint, new { email, code, password });

    /// <summary>The signed-in user's profile, or null when it cannot be read.</summary>
    public async Task<UserProfile> GetProfileAsync()
    {
        try
        {
            var response = await _authHttpClient.GetAsync(Constants.UserProfileEndpoint);
            // A non-success status or a "null" body gives null; network and parse errors are
            // caught below and also give null.
            return response.IsSuccessStatusCode ? JsonConvert.DeserializeObject<UserProfile>(await response.Content.ReadAsStringAsync()) : null;
        }
        catch (Exception ex)
        {
            Log.Error(ex, "The profile could not be read");
            return null;
        }
    }

    /// <summary>Posts a recovery step; the server's message (or its resource key) is shown either way.</summary>
    private async Task<ApiResponse> PostAsync(string endpoint, object body)
    {
        try
        {
            var content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, Constants.JsonMediaType);
            var response = await _publicHttpClient.PostAsync(endpoint, content);
            // The body is read whatever the status, so the server's error message can reach the
            // user; an empty body gives a null result, and a body that is not JSON throws into the
            // catch.
            var result = JsonConvert.DeserializeObject<BaseResponse<bool>>(await response.Content.ReadAsStringAsync());
            return new ApiResponse
            {
                Success = response.IsSuccessStatusCode && result?.Success == true,
                Message = AppResources.ResourceManager.GetString(result?.MessageKey ?? string.Empty) ?? result?.Message ?? AppResources.ServerError,
            };
        }
        catch (Exception ex)
        {
            Log.Error(ex, "Account recovery request to {Endpoint} failed", endpoint);
            return new ApiResponse { Success = false, Message = AppResources.ServerError };
        }
    }
}

/// <summary>On the first launch, removes a session left by an earlier installation.</summary>
public class AuthService(IStorageService storageService)
{
    public async Task InitializeAsync(string flagFirstTime)
    {
        // Only the exact default "true" runs the reset; null, "false" or any other value returns
        // at once, so once "false" is written, a caller passing the stored value skips it.
        if (flagFirstTime != AppLocalStorage.UsuarioLogadoFirstTime_Default) return;
        // The token is removed before the flag is written: if removal throws, the flag stays
        // unchanged and the next launch tries again.
        await storageService.RemoveSecureDataAsync(AppLocalStorage.AccessToken);
        storageService.SavePreference(AppLocalStorage.UsuarioLogadoFirstTime, "false");
    }
}

public class InactivityLogoutService(ISessionManager sessionManager)
{
    public async Task LogoutAsync()
    {
        // Logged before clearing, since ClearAsync sets the user id to null.
        Log.Information("Signing out {UserId} after inactivity", sessionManager.UserId);
        await sessionManager.ClearAsync();
    }
}

/// <summary>The blocked state is stored on the device under AppLocalStorage.AppBlocked.</summary>
public class AppLifecycleManager(IStorageService storageService)
{
    /// <summary>
    /// A missing key reads as false, so a fresh install starts unblocked.
    /// </summary>
    public bool IsAppBlocked() => storageService.GetPreference(AppLocalStorage.AppBlocked, false);
}
