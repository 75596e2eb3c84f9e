using APP_FENROTIA_SignalR.ViewModel;
using System.Text.Json;

namespace APP_FENROTIA_SignalR.Repositories
{
    /// <summary>
    /// Deletes the signed-in user's notifications through the notifications view model.
    /// </summary>
    public class NotificationRepository : INotificationRepository
    {
        private readonly ISessionManager _sessionManager;
        private readonly NotificationsViewModel _notificationsViewModel;

        public NotificationRepository(
            ISessionManager sessionManager,
            NotificationsViewModel notificationsViewModel)
        {
            _sessionManager = sessionManager;
            _notificationsViewModel = notificationsViewModel;
        }

        /// <summary>
        /// Starts the deletion without waiting for it; without a signed-in user nothing is sent.
        /// </summary>
        public void DeleteNotificationAPI(string uid)
        {
            if (_sessionManager.UserId != null)
                _ = _notificationsViewModel.DeleteNotificationAsync(uid);
        }

    }

}
