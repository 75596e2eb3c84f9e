using APP_FENROTIA_SignalR.Configurations;
using APP_FENROTIA_SignalR.Resources.Strings;
using APP_FENROTIA_SignalR.Service;

using IdentityModel.OidcClient;

using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

using System.Net.Http.Json;

using Models = APP_FENROTIA_SignalR.Model;



namespace APP_FENROTIA_SignalR.Data.Client
{
    /// <summary>
    /// Posts vehicle cards for transactions and offers log-only transaction markers; no state is
    /// kept between Begin, Commit and Rollback.
    /// </summary>
    public class APPSNTLClient : IAPPSNTLClient
    {

        /// <summary>
        /// Declaration of HttpClient field for handling HTTP requests
        /// </summary>
        private readonly HttpClient _httpClient;

        /// <summary>
        /// Declaration of logger field for logging client-sided activities
        /// </summary>
        private readonly ILogger<APPSNTLClient> _logger;

        /// <summary>
        /// Declaration of setting instance encapsulating API information settings
        /// </summary>
        private readonly Settings _settings;

        /// <summary>
        /// Constructor for dependency injection notaley including:
        /// - HTTPClient
        /// - ILogger
        /// - IOptions of Settings
        /// </summary>
        public APPSNTLClient(ILogger<APPSNTLClient> logger, HttpClient httpClient, IOptions<Settings> settings)
        {
            _logger = logger;
            _httpClient = httpClient;
            // Settings are read once at construction, so later changes to the options are not seen
            // by this instance.
            _settings = settings.Value;
        }

        /// <summary>
        /// Test method purely for testing logging and its format retrieved using Serilog
        /// 
        /// </summary>
        public void BeginTransaction()
        {
            _logger.LogInformation(a.hi.닁뉞());
        }

        /// <summary>
        /// Logs the end of a transaction, rolls back when logging fails
        /// </summary>
        public void CommitTransaction()
        {
            try
            {
                _logger.LogInformation(a.hi.닁닄());
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, a.hi.닁뉯());
                // A failure while logging the commit is followed by a rollback entry and then
                // rethrown to the caller.
                RollbackTransaction();
                throw;
            }
        }

        /// <summary>
        /// Logs the rollback of a transaction
        /// </summary>
        public void RollbackTransaction()
        {
            _logger.LogInformation(a.hi.닁뉢());
        }

        /// <summary>
        /// Runs the given action between begin and commit, rolls back on failure
        /// </summary>
        public void ExecuteInTransaction(Action action)
        {
            // A null action throws before anything is logged, so no Begin entry appears without a
            // matching outcome.
            ArgumentNullException.ThrowIfNull(action, a.hi.닁닀());
            BeginTransaction();
            try
            {
                action();
                // Commit runs inside the try, so if it throws, Rollback is logged again here in
                // addition to the one inside CommitTransaction.
                CommitTransaction();
            }
            catch (Exception)
            {
                RollbackTransaction();
                throw;
            }
        }

        /// <summary>
        /// Complete transaction methode which includes:
        /// - POST asynchronous Http request + Endpoint which retrieve url of any server instance (API app developped using MVC extension)
        /// - Response encapsulate method response of http
        /// -- success => return TransactionClass ( object decsribed by the API)
        /// -- request failure => log then return null
        /// </summary>
        public async Task<Models.TransactionModel> CreateTransactionAsync(Models.CardModel card)
        {
            try
            {
                // The full URL is the configured address, decrypted with the settings key and IV,
                // rather than the HttpClient base address.
                var response = await _httpClient.PostAsJsonAsync(
                                            _settings.BaseAddress.Decrypt(
                                                a.hi.뉱늾(),
                                                a.hi.뉱늽()
                                                ),
                                            card);

                // Non-success statuses throw HttpRequestException here, which lands in the first
                // catch and yields null.
                response.EnsureSuccessStatusCode();
                // A body of "null" also yields null, so callers cannot tell an empty reply from an
                // HTTP failure.
                return await response.Content.ReadFromJsonAsync<Models.TransactionModel>();
            }
            catch (System.Net.Http.HttpRequestException ex)
            {
                // The vehicle registration is appended to the log text so failed submissions can
                // be traced per card.
                _logger.LogError(ex, a.hi.닍늄() + card.Immatriculation);
                return null;
            }
            catch (Exception ex)
            {
                // Any other exception, such as invalid JSON, is logged with the card's registration
                // and rethrown.
                _logger.LogError(ex, "{Error} {Immatriculation}", ex.Message, card?.Immatriculation);
                throw;
            }
        }


    }
}
