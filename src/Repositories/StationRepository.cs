/*
 * Fetches station data with a GET through the public named client and deserializes it with
 * System.Text.Json, matching property names case-insensitively. Callers get null for a non-success
 * status, for any exception while sending or parsing (both logged), and when the body is JSON
 * null. Null alone therefore does not tell which of these happened.
 */
using APP_FENROTIA_SignalR.Model;
using Microsoft.Extensions.Logging;
using System.Text.Json;

namespace APP_FENROTIA_SignalR.Repositories
{
    public class StationRepository : IStationRepository
    {
        private readonly HttpClient _httpClient;
        private readonly ILogger<StationRepository> _logger;

        public StationRepository(IHttpClientFactory httpClientFactory, ILogger<StationRepository> logger)
        {
            _httpClient = httpClientFactory.CreateClient(Constants.PublicHttpClient);
            _logger = logger;
        }

        public async Task<StationResponseDto?> GetStationResponseAsync()
        {
            try
            {
                var response = await _httpClient.GetAsync(Constants.GetStationEndpoint);

                if (!response.IsSuccessStatusCode)
                {
                    _logger.LogWarning("Failed to fetch station status. StatusCode: {StatusCode}", response.StatusCode);
                    return null;
                }

                var json = await response.Content.ReadAsStringAsync();
                // A new options instance is built on each call.
                return JsonSerializer.Deserialize<StationResponseDto>(json, new JsonSerializerOptions
                {
                    PropertyNameCaseInsensitive = true
                });
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error occurred while calling Station API");
                return null;
            }
        }

    }

}
