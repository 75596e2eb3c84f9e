/*
 * Keeps the user's notifications in a bindable list. New ones are inserted at the top, and a
 * deletion asks the server first, removing local entries only after a success status.
 */
using System.Collections.ObjectModel;

namespace APP_FENROTIA_SignalR.ViewModel
{
    /// <summary>The live notifications of the signed-in user, newest first.</summary>
    public class NotificationsViewModel(IHttpClientFactory httpClientFactory) : BaseViewModel
    {
        /// <summary>
        /// Uses the factory's named authenticated client.
        /// </summary>
        private readonly HttpClient _httpClient = httpClientFactory.CreateClient(Constants.AuthenticatedHttpClient);

        public ObservableCollection<NotificationModel> Notifications { get; } = new();

        public void AddNotification(string id, string title) =>
            Notifications.Insert(0, new NotificationModel { Id = id, Title = title });

        public async Task DeleteNotificationAsync(string id)
        {
            // The id is escaped into the path, so "a/b" becomes "a%2Fb".
            var response = await _httpClient.DeleteAsync($"{Constants.NotificationsEndpoint}/{Uri.EscapeDataString(id)}");
            if (response.IsSuccessStatusCode)
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    // The removal runs on the main thread and removes every entry with that id;
                    // ToList snapshots the matches so the collection is not changed while it is
                    // being enumerated.
                    foreach (var notification in Notifications.Where(n => n.Id == id).ToList())
                        Notifications.Remove(notification);
                });
        }
    }
}
