using APP_FENROTIA_SignalR.Interfaces.Storage;

namespace APP_FENROTIA_SignalR.Services;

/// <summary>
/// Before sign-in the device is known by the token its activation request sent (the Android id);
/// after sign-in the stored access token is used.
/// </summary>
public class AuthTokenProvider(IStorageService storageService) : IAuthTokenProvider
{
    public async Task<string> GetTokenAsync()
    {
        var accessToken = await storageService.GetSecureDataAsync(AppLocalStorage.AccessToken);
        return string.IsNullOrEmpty(accessToken) ? BrinerixPhoneInfo.DeviceID() : accessToken;
    }
}
