/*
 * Declares two contracts that add no members to implement.
 */
namespace APP_FENROTIA_SignalR.Services.Maintenance
{
    public interface ILogService
    {
    }

    public interface IApiService
    {
    }
}
