/*
 * Declares the live hub connection: connect, disconnect, invoke a server method and register typed
 * handlers by method name.
 */
namespace APP_FENROTIA_SignalR.Interfaces.Signalr
{
    public interface ILiveNotificationStockage
    {
        Task InitializeSignalRConnectionAsync();
        Task DisconnectSignalRConnectionAsync();
        Task InvokeAsync(string method, params object[] args);
        void On<T>(string methodName, Action<T> handler);
    }
}
