namespace APP_FENROTIA_SignalR.Configurations
{
    /// <summary>
    /// Bound settings root; the nested OIDC block is created up front so it is never null.
    /// </summary>
    public class Settings
    {
        public string BaseAddress { get; set; } = string.Empty;

        /// <summary>Minutes in the background after which a signed-in user is signed out.</summary>
        public int LogoutAfterMinutes { get; set; }

        public OidcConfiguration OidcConfiguration { get; set; } = new OidcConfiguration();
    }
}
