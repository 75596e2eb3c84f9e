namespace APP_FENROTIA_SignalR.Configurations
{
    /// <summary>
    /// Bound settings root; the nested OIDC block is created up front so it is never null.
    /// </summary>
    public class Settings
    {
        public string BaseAddress { get; set; } = string.Empty;

        public OidcConfiguration OidcConfiguration { get; set; } = new OidcConfiguration();
    }
}
