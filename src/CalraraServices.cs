/*
 * Sends a device activation request as a JSON POST through a named HttpClient and turns the reply
 * into an ApiResponse holding a success flag and a localized message. A success status gives the
 * account-created message. A 400 reply has its body inspected: a body beginning with the
 * validation-error marker is deserialized, and its error keys are matched against the static
 * ApiErrorMessages map by ResolveErrorMessage. Any other 400 maps to the invalid card data
 * message. Exceptions are caught and returned as a failed response, so callers only ever get an
 * ApiResponse.
 */
using System.Net;
using System.Net.Http.Json;
using APP_FENROTIA_SignalR.Converters;
using APP_FENROTIA_SignalR.Model;
using APP_FENROTIA_SignalR.Resources.Strings;
using Newtonsoft.Json;

namespace APP_FENROTIA_SignalR
{
    /// <summary>
    /// Service chargé de gérer les appels API liés à l'authentification et à l'activation.
    /// </summary>
    public class CalraraServices(IHttpClientFactory httpClientFactory) : ICalraraServices
    {
        /// <summary>
        /// Mapping des clés API vers des messages d’erreurs plus clairs/user-friendly
        /// </summary>
        private static readonly Dictionary<string, string> ApiErrorMessages = new()
        {
            { Model.Token.Email, AppResources.emailAlreadyUsed },
            { Token.CardNumberError, AppResources.deviceAlreadyLinked }
        };
        /// <summary>
        /// The client is created once per service instance from the factory under the
        /// Token.KeyClient name, and the relative Token.Register path below is sent through it, so
        /// the configuration registered under that name applies here.
        /// </summary>
        private readonly HttpClient _httpClient = httpClientFactory.CreateClient(Model.Token.KeyClient);

        /// <summary>
        /// Envoie une demande d'activation d'un appareil au serveur.
        /// </summary>
        public async Task<ApiResponse> ActivateDeviceAsync(ActivationModel model)
        {
            try
            {
                // The converter is called directly rather than through a binding; the first and
                // last names pass through it with the current culture, and a null result stays
                // null in the JSON.
                var firstLetterUpper = new FirstLetterUpperConverter();

                // Newtonsoft writes the anonymous object's property names unchanged, so these
                // lowercase member names are the exact JSON field names the server receives;
                // demandDate is local time from DateTime.Now.
                var requestData = new
                {
                    name = firstLetterUpper.Convert(model.Prenom, typeof(string),null, System.Globalization.CultureInfo.CurrentCulture)?.ToString(),
                    lastName = firstLetterUpper.Convert(model.Nom, typeof(string), null, System.Globalization.CultureInfo.CurrentCulture)?.ToString(),
                    email = model.Email,
                    phone = model.Phone,
                    cardNumber = model.CardNumber,
                    appToken = Model.Token.Value,
                    deviceToken = BrinerixPhoneInfo.DeviceID(),
                    immatriculation = model.Immatriculation,
                    demandDate = DateTime.Now
                };
                var json = JsonConvert.SerializeObject(requestData);
                var httpContent = new StringContent(json, System.Text.Encoding.UTF8, Token.Json);
                var response = await _httpClient.PostAsync(Token.Register, httpContent);

                // Any 2xx status counts as success, and its body is not read.
                if (response is not null && response.IsSuccessStatusCode) return new ApiResponse { Success = true, Message = AppResources.AccountCreatedSuccessfully };

                string errorMessage = AppResources.ServerError;

                // Only 400 replies are inspected further; others such as 401 or 500 keep the
                // generic server error.
                if (response!=null && response.StatusCode == HttpStatusCode.BadRequest)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    // The body prefix decides whether the 400 carries structured validation
                    // errors; a 400 whose body lacks that prefix is reported as invalid card data.
                    if (content.StartsWith(Token.ValidationError))
                    {
                        var errorResponse = JsonConvert.DeserializeObject<ValidationErrorResponse>(content);

                        // When deserialization yields null or no Errors dictionary, the message
                        // stays ServerError.
                        if (errorResponse?.Errors != null)
                        {
                            errorMessage = ResolveErrorMessage(errorResponse.Errors);
                        }
                    }
                    else
                    {
                        errorMessage = AppResources.InvalidCardDataMessage;
                    }
                }
                else
                {
                    errorMessage = AppResources.ServerError;
                }

                return new ApiResponse { Success = false, Message = errorMessage };
            }
            catch (Exception ex)
            {

                Console.WriteLine($"{AppResources.DeviceRegistrationError} : {ex.Message}");
                // Network failures, JSON errors and converter errors all end here as a failed
                // response, with only the exception message written to the console.
                return new ApiResponse { Success = false, Message = AppResources.DeviceRegistrationError };
            }
        }

        /// <summary>
        /// Résout le message en fonction de la clé backend + des erreurs.
        /// </summary>
        private string ResolveErrorMessage(Dictionary<string, string[]> errors)
        {
            // The first key found in ApiErrorMessages wins, in the errors dictionary's enumeration
            // order, and the string arrays of messages are ignored; for example, keys {"Phone",
            // Token.Email} give emailAlreadyUsed.
            foreach (var key in errors.Keys)
            {
                if (ApiErrorMessages.TryGetValue(key, out var message))
                    return message;
            }

            // Reached when no key is mapped, including an empty errors dictionary.
            return AppResources.InvalidCardDataMessage;
        }
    }
}
