/*
 * Posts a device reactivation request as JSON through the public named client and maps the HTTP
 * result to an ApiResponse with a localized message. The whole request object is serialized,
 * logged at debug level and sent. There is no exception handling here, so a failure while sending
 * or reading reaches the caller.
 */
using APP_FENROTIA_SignalR.Model;
using APP_FENROTIA_SignalR.Resources.Strings;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System.Net;
using System.Text;

namespace APP_FENROTIA_SignalR.Repositories
{
    public class ReactivationRepository : IReactivationRepository
    {
        private readonly HttpClient _publicHttpClient;
        private readonly ILogger<ReactivationRepository> _logger;

        public ReactivationRepository(IHttpClientFactory httpClientFactory, ILogger<ReactivationRepository> logger)
        {
            _publicHttpClient = httpClientFactory.CreateClient(Constants.PublicHttpClient);
            _logger = logger;
        }

        public async Task<ApiResponse> SubmitReactivationRequestAsync(ReactivationRequest request)
        {
            _logger.LogInformation("Sending reactivation request for Imei: {Imei}", request.Imei);

            var requestJson = JsonConvert.SerializeObject(request);
            var content = new StringContent(requestJson, Encoding.UTF8, Constants.JsonMediaType);

            _logger.LogDebug("Reactivation request: {Request}", requestJson);

            var response = await _publicHttpClient.PostAsync(Constants.ReactivationRequestEndpoint, content);

            // ✅ Parse response
            if (response != null && response.IsSuccessStatusCode)
            {
                // A 2xx status only means the server answered. The returned Success is the body's
                // own flag, false when the body deserializes to null, and the message prefers the
                // resource found for MessageKey over the server's text.
                var responseJson = await response.Content.ReadAsStringAsync();
                var result = JsonConvert.DeserializeObject<BaseResponse<bool>>(responseJson);

                _logger.LogInformation("Reactivation successful for device Imei: {Imei}", request.Imei);

                // ✅ Translate the messageKey from API response
                return new ApiResponse
                {
                    Success = result?.Success == true,
                    Message = AppResources.ResourceManager.GetString(result?.MessageKey ?? string.Empty) ?? result?.Message
                };
            }

            // ✅ Handle error responses
            if (response.StatusCode == HttpStatusCode.BadRequest)
            {
                // A 400 is reported as InvalidRequest; every other non-success status becomes
                // ServerError without being logged.
                return new ApiResponse
                {
                    Success = false,
                    Message = AppResources.InvalidRequest
                };
            }

            return new ApiResponse
            {
                Success = false,
                Message = AppResources.ServerError
            };
        }
    }
}
