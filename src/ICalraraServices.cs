/*
 * Declares the contract that sends a device activation form and the one that reads the
 * notification balance.
 */
using APP_FENROTIA_SignalR.Model;

namespace APP_FENROTIA_SignalR
{
    public interface ICalraraServices
    {
        Task<ApiResponse> ActivateDeviceAsync(ActivationModel model);
    }

    public interface INotificationService
    {
        Task<NotificationSoldeResponse> GetNotificationSolde();
    }
}
