namespace APP_FENROTIA_SignalR.Interfaces.Auth
{
    public interface IAuthTokenProvider
    {
        /// <summary>The bearer token for the backend: the signed-in user's access token, else the device token.</summary>
        Task<string> GetTokenAsync();
    }
}
