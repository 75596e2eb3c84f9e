/*
 * Fetches the user's notification balance with a GET to the relative path NotificationSolde
 * through the named HttpClient and deserializes the body with Newtonsoft. A non-success status, an
 * unreadable body and network errors are all logged and then thrown, so callers must handle
 * exceptions.
 */
using APP_FENROTIA_SignalR.Model;
using Microsoft.Extensions.Logging;
using System.Net.Http.Json;

namespace APP_FENROTIA_SignalR
{
    public class NotificationService : INotificationService
    {
        private readonly HttpClient _httpClient;
        private readonly ILogger<NotificationService> _logger;

        /// <summary>
        /// Constructeur de la classe.
        /// </summary>
        /// <param name="httpClientFactory">
        /// Une usine pour créer HttpClient.
        /// </param>
        /// <param name="logger">
        /// Une instance de ILogger utilisée pour enregistrer des messages.
        /// </param>
        public NotificationService(IHttpClientFactory httpClientFactory,
            ILogger<NotificationService> logger)
        {
            // Uses the same named client as CalraraServices.
            _httpClient = httpClientFactory.CreateClient(Token.KeyClient);
            _logger = logger;
        }

        /// <summary>
        /// Récupère la solde des notifications de l'utilisateur.
        /// </summary>
        /// <returns>Retourne le nombre de notifications.</returns>
        public async Task<NotificationSoldeResponse> GetNotificationSolde()
        {
            try
            {
                _logger.LogInformation("Getting notification balance from {Endpoint}...", "NotificationSolde");

                var response = await _httpClient.GetAsync("NotificationSolde");
                // The body is read before the status check so it can appear in both the warning
                // log and the exception message.
                var content = await response.Content.ReadAsStringAsync();

                if (response.IsSuccessStatusCode)
                {
                    _logger.LogInformation("Notification balance successfully acquired");
                    var json = Newtonsoft.Json.JsonConvert.DeserializeObject<NotificationSoldeResponse>(content);
                    // A body of the JSON literal null deserializes to null and lands here.
                    if (json == null)
                    {
                        _logger.LogError("The balance data could not be read");
                        throw new Exception("Invalid notification balance data");
                    }
                    return json;
                }
                _logger.LogWarning("Error when obtaining balance : {StatusCode} AppResponse: {AppResponse}", response.StatusCode, content);
                throw new HttpRequestException($"Balance request failed: {response.StatusCode} - {content}");
            }
            catch (Exception ex)
            {
                // Every exception thrown above is logged again here and rethrown with its stack
                // trace preserved, so a failed status is recorded twice, first as a warning and
                // then as an error.
                _logger.LogError(ex, "An unexpected error has occurred");
                throw;
            }
        }
    }
}
