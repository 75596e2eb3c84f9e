/*
 * Plain OpenID Connect settings that AddOidcClient copies into OidcClientOptions; each string
 * defaults to empty, and ServerID and ClientSecret go through Decrypt first.
 */
namespace APP_FENROTIA_SignalR.Configurations
{
    public class OidcConfiguration
    {
        public string ClientID {  get; set; } = string.Empty;
        public string ClientSecret  { get; set; } = string.Empty;
        public string ServerID { get; set; } = string.Empty;
        public string Scope { get; set; } = string.Empty;
        public string RedirectUri { get; set; } = string.Empty;
        public string PostLogoutRedirectUri { get; set; } = string.Empty;
    }
}
