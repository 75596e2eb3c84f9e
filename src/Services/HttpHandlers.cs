using System.Net.Http.Headers;
using System.Security.Cryptography.X509Certificates;

namespace APP_FENROTIA_SignalR.Services;

/// <summary>
/// The handler setting lists the SHA-256 thumbprints (comma separated) of server certificates that
/// are trusted beside the system's; an empty setting keeps the system's validation alone.
/// </summary>
public class SecureHttpClientHandler : HttpClientHandler
{
    public SecureHttpClientHandler(string handlerSetting)
    {
        var pinned = handlerSetting.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        if (pinned.Length > 0)
            ServerCertificateCustomValidationCallback = (_, certificate, _, errors) =>
                errors == System.Net.Security.SslPolicyErrors.None ||
                (certificate != null && pinned.Contains(certificate.GetCertHashString(System.Security.Cryptography.HashAlgorithmName.SHA256), StringComparer.OrdinalIgnoreCase));
    }
}

/// <summary>Adds the bearer token from the token provider to each request.</summary>
public class AuthorizationMessageHandler(HttpMessageHandler innerHandler, IAuthTokenProvider tokenProvider) : DelegatingHandler(innerHandler)
{
    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        var token = await tokenProvider.GetTokenAsync();
        if (!string.IsNullOrEmpty(token))
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
        return await base.SendAsync(request, cancellationToken);
    }
}
