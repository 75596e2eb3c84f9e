/*
 * Reads the signed-in user's transactions from the backend through the authenticated client and
 * returns them latest first. Every failure path, whether a non-success status, a null body or an
 * exception, ends in an empty list, so callers cannot tell an error from having no transactions.
 * Only the log records the difference.
 */
using APP_FENROTIA_SignalR.Model;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace APP_FENROTIA_SignalR.Repositories
{
    public interface ITransactionRepository
    {
        Task<List<Transaction>> GetTransactionsAsync();
    }

    /// <summary>The signed-in user's transactions, newest first; a failure gives an empty list.</summary>
    public class TransactionRepository(IHttpClientFactory httpClientFactory, ILogger<TransactionRepository> logger) : ITransactionRepository
    {
        /// <summary>
        /// Created once per repository instance, so its base address and handlers come from the
        /// named client's registration.
        /// </summary>
        private readonly HttpClient _httpClient = httpClientFactory.CreateClient(Constants.AuthenticatedHttpClient);

        public async Task<List<Transaction>> GetTransactionsAsync()
        {
            try
            {
                var response = await _httpClient.GetAsync(Constants.TransactionsEndpoint);
                // A 401, for example, is logged with its status and gives an empty list rather
                // than an exception.
                if (!response.IsSuccessStatusCode)
                {
                    logger.LogWarning("Failed to fetch transactions. StatusCode: {StatusCode}", response.StatusCode);
                    return new List<Transaction>();
                }
                // A body of "null" deserializes to null, which the fallback turns into an empty
                // list.
                var transactions = JsonConvert.DeserializeObject<List<Transaction>>(await response.Content.ReadAsStringAsync()) ?? new List<Transaction>();
                // Sorted here, so the server's order does not matter: the latest Date_Transaction
                // comes first.
                return transactions.OrderByDescending(t => t.Date_Transaction).ToList();
            }
            catch (Exception ex)
            {
                // Network errors and malformed JSON both end here.
                logger.LogError(ex, "Error occurred while calling the transaction API");
                return new List<Transaction>();
            }
        }
    }
}
