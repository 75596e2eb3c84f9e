/*
 * Only stores the injected API service and exposes no other members.
 */
namespace APP_FENROTIA_SignalR.Services.Maintenance
{
    public class LogService : ILogService
    {
        private readonly IApiService _apiService;
        public LogService(IApiService apiService)
        {
            _apiService = apiService;
        }
    }
}
