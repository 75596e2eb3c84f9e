/*
 * Declares the navigation that opens a request's page from its pushed status.
 */
namespace APP_FENROTIA_SignalR.Interfaces.Notification
{
    public interface IModalNavigationService
    {
        Task ShowMessageModalAsync(string requestId, string status);
    }
}
