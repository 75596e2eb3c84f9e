/*
 * Sends a vehicle's one-time-code requests to the server as JSON POSTs and turns each HTTP outcome
 * into an ApiResponse with a success flag and a localized message. Resending and validating a code
 * use the authenticated named client, while the access-code notification request uses the public
 * one. Both clients are created once, in the constructor. A 2xx reply maps to a fixed message or
 * to the server's own result, 400 maps to an invalid-code message, and any other status maps to a
 * server-error message.
 */
using APP_FENROTIA_SignalR.Model;
using APP_FENROTIA_SignalR.Resources.Strings;
using APP_FENROTIA_SignalR.ViewModel;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System.Net;
using System.Text;

namespace APP_FENROTIA_SignalR.Repositories
{
    public class FENROTIAVehicleRepository : ISNTLVehicleRepository
    {
        /// <summary>
        /// Named clients from IHttpClientFactory; which field a method posts through decides which
        /// registered client configuration the request is sent with.
        /// </summary>
        private readonly HttpClient _authHttpClient;
        private readonly HttpClient _publicHttpClient;
        private readonly ILogger<FENROTIAVehicleRepository> _logger;

        public FENROTIAVehicleRepository(
            IHttpClientFactory httpClientFactory,
            ILogger<FENROTIAVehicleRepository> logger)
        {
            _authHttpClient = httpClientFactory.CreateClient(Constants.AuthenticatedHttpClient);
            _publicHttpClient = httpClientFactory.CreateClient(Constants.PublicHttpClient);
            _logger = logger;
        }

        /// <summary>
        /// Wraps the IMEI in an object, so the body is a JSON object with a single Imei property.
        /// Any 2xx status gives OtpResent without reading the body, and a non-success status gives
        /// ResendFailed. An exception while sending is logged with the IMEI and gives ServerError.
        /// </summary>
        public async Task<ApiResponse> ResendOTPAsync(string imei)
        {
            var request = new { Imei = imei };
            var content = new StringContent(JsonConvert.SerializeObject(request), Encoding.UTF8, Constants.JsonMediaType);

            _logger.LogInformation(Constants.MyvConstants.Resend_otp_log, Constants.ResendOtpEndpoint);

            try
            {
                var response = await _authHttpClient.PostAsync(Constants.ResendOtpEndpoint, content);

                if (response != null && response.IsSuccessStatusCode)
                {
                    return new ApiResponse
                    {
                        Success = true,
                        Message = AppResources.OtpResent
                    };
                }

                return new ApiResponse
                {
                    Success = false,
                    Message = AppResources.ResendFailed
                };
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, Constants.MyvConstants.Resend_otp_failed, imei);
                return new ApiResponse
                {
                    Success = false,
                    Message = AppResources.ServerError
                };
            }
        }

        /// <summary>
        /// Rejects the request before any network call when the card number is blank or the code is
        /// not four digits: 999 and 10000 fail, while 1000 and 9999 pass. This method has no
        /// try/catch, so an exception thrown while sending or reading reaches the caller.
        /// </summary>
        public async Task<ApiResponse> MyVehicleOTPValidationAsync(string cardNumber, int otp)
        {
            // ✅ Validate OTP format before sending
            if (string.IsNullOrWhiteSpace(cardNumber) || otp < 1000 || otp > 9999)
            {
                return new ApiResponse
                {
                    Success = false,
                    Message = AppResources.InvalidRequest
                };
            }

            var request = new OTPValidationRequest
            {
                CardNumber = cardNumber,
                Otp = otp
            };

            var content = new StringContent(
                JsonConvert.SerializeObject(request),
                Encoding.UTF8,
                Constants.JsonMediaType);

            _logger.LogInformation(
                Constants.MyvConstants.Otp_validation_request,
                Constants.OtpValidationEndpoint,
                request.CardNumber);

            var response = await _authHttpClient.PostAsync(Constants.OtpValidationEndpoint, content);

            // ✅ Success response
            if (response != null && response.IsSuccessStatusCode)
            {
                var payloadJson = await response.Content.ReadAsStringAsync();
                var result = JsonConvert.DeserializeObject<BaseResponse<bool>>(payloadJson);

                _logger.LogInformation(
                    Constants.MyvConstants.Otp_validation_success,
                    cardNumber);

                // A 2xx status alone is not success: Success is taken from the body's Success
                // field and is false when the body deserializes to null. The message is the
                // resource text found for MessageKey, falling back to the server's Message.
                return new ApiResponse
                {
                    Success = result?.Success == true,
                    Message = AppResources.ResourceManager.GetString(result?.MessageKey ?? string.Empty) ?? result?.Message
                };
            }

            // ✅ Handle 400 Bad Request specifically
            if (response.StatusCode == HttpStatusCode.BadRequest)
            {
                // A 400 is shown to the user as a wrong code (InvalidOtp) rather than a generic
                // failure.
                _logger.LogWarning(
                    "Bad request for OTP validation: CardNumber={CardNumber}, StatusCode={StatusCode}",
                    cardNumber,
                    response.StatusCode);

                return new ApiResponse
                {
                    Success = false,
                    Message = AppResources.InvalidOtp
                };
            }

            // ✅ Other non-success codes
            _logger.LogError(
                Constants.MyvConstants.Otp_validation_failed,
                cardNumber,
                response.StatusCode);

            // Every other non-success status, for example 401 or 500, ends here as ServerError
            // after the card number and status are logged.
            return new ApiResponse
            {
                Success = false,
                Message = AppResources.ServerError
            };
        }

        /// <summary>
        /// Uses the same four-digit range as validation (1000–9999) but fails with
        /// AccessCodeValidNumber, and it posts through the public client rather than the
        /// authenticated one.
        /// </summary>
        public async Task<ApiResponse> GetNotificationMessage(int otp)
        {
            // ✅ Validate OTP
            if (otp < 1000 || otp > 9999)
            {
                return new ApiResponse
                {
                    Success = false,
                    Message = AppResources.AccessCodeValidNumber
                };
            }

            var request = new
            {
                accessCode = otp
            };

            var content = new StringContent(
                JsonConvert.SerializeObject(request),
                Encoding.UTF8,
                Constants.JsonMediaType);

            _logger.LogInformation(
                "Sending notification request: Endpoint={Endpoint}",
                Constants.ResendNotificationTokenEndpoint);

            try
            {
                var response = await _publicHttpClient.PostAsync(
                    Constants.ResendNotificationTokenEndpoint,
                    content);

                // ✅ Success response (200)
                if (response != null && response.IsSuccessStatusCode)
                {
                    var payloadJson = await response.Content.ReadAsStringAsync();
                    var result = JsonConvert.DeserializeObject<BaseResponse<bool>>(payloadJson);

                    // A non-empty MessageKey is always looked up in the resources. The server's
                    // Message is used only when the key is null or empty.
                    return new ApiResponse
                    {
                        Success = result.Success,
                        Message = !string.IsNullOrEmpty(result.MessageKey)
                            ? AppResources.ResourceManager.GetString(result.MessageKey)
                            : result.Message
                    };
                }

                // ✅ Handle 400 Bad Request
                if (response.StatusCode == HttpStatusCode.BadRequest)
                {
                    _logger.LogWarning(
                        "Bad request for notification: Response={Response}",
                        response);

                    return new ApiResponse
                    {
                        Success = false,
                        Message = AppResources.InvalidOtp
                    };
                }

                // ✅ Other non-success codes
                _logger.LogError(
                    Constants.MyvConstants.Notification_token_failed,
                    response);

                return new ApiResponse
                {
                    Success = false,
                    Message = AppResources.ServerError
                };
            }
            catch (Exception ex)
            {
                // This catch covers sending, reading and deserializing alike, and reports
                // InternalError, which differs from the ServerError used for unexpected statuses.
                _logger.LogError(
                    ex,
                    Constants.MyvConstants.Device_Login_Api_Error);

                return new ApiResponse
                {
                    Success = false,
                    Message = AppResources.InternalError
                };
            }
        }
    }
}
