using APP_FENROTIA_SignalR.ViewModel;
using System.Text.Json;

namespace APP_FENROTIA_SignalR.Repositories
{
    /// <summary>
    /// Holds the session manager and the notifications view model, but neither is used by the
    /// members shown.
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
        /// Does nothing for any uid, so callers get no deletion and no error.
        /// </summary>
        public void DeleteNotificationAPI(string uid)
        {
        }

    }

}
