/*
 * Holds one SignalR hub connection per instance, built from AppResources.BaseAddress plus the
 * given hub path, and feeds server-pushed notifications into a NotificationsViewModel. The
 * constructor registers the notification handler and then starts the connection in the background,
 * with up to three attempts, logging a final failure instead of throwing it. The remaining methods
 * stop the connection, invoke hub methods and register extra handlers on that same connection,
 * each checking its state first and rethrowing errors after logging them.
 */
using Microsoft.AspNetCore.SignalR.Client;
using APP_FENROTIA_SignalR.ViewModel;
using APP_FENROTIA_SignalR.Resources.Strings;

namespace APP_FENROTIA_SignalR
{
    public class LiveNotificationStockage : ILiveNotificationStockage
    {
        readonly HubConnection _connection;
        readonly NotificationsViewModel _viewModel;

        /// <summary>
        /// Start is not awaited here, so a call to InvokeAsync right after construction may find
        /// the connection not yet Connected; it then logs a warning and returns without sending.
        /// </summary>
        public LiveNotificationStockage(NotificationsViewModel viewModel, string hubPath)
        {
            _viewModel = viewModel;
            _connection = new HubConnectionBuilder()
                .WithUrl(AppResources.BaseAddress + hubPath)
                .Build();

            // A notification added on the server (its id and title) goes to the top of the view
            // model's list, on the main thread.
            _connection.On<string, string>(AppResources.NotificationAddedMethod, (id, title) => {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    _viewModel.AddNotification(id, title);
                });
            });

            // The continuation only logs a fault; the constructor returns before the connection is
            // up.
            InitializeSignalRConnectionAsync().ContinueWith(t=> { 
                if (t.IsFaulted)
                {
                    Console.WriteLine($"❌ [SignalR INIT ERROR] : {t.Exception?.InnerException?.Message}");
                }
            });
        }

        /// <summary>
        /// Worst case takes three failed starts with two 5000 ms waits between them (about 10
        /// seconds), and the third failure is rethrown. Any state other than Disconnected, such as
        /// Connecting or Connected, exits the loop without starting.
        /// </summary>
        public async Task InitializeSignalRConnectionAsync()
        {
            const int maxRetries = 3;
            const int retryDelayMs = 5000;

            for (int attempt = 0; attempt < maxRetries; attempt++)
            {
                try
                {
                    if (_connection.State == HubConnectionState.Disconnected)
                    {
                        await _connection.StartAsync();
                        Console.WriteLine("-- SignalR connected successfully!");
                    }
                    break;
                }
                catch (Exception e)
                {
                    Console.WriteLine($"🔴 [SignalR ERROR] (Tentative {attempt + 1}/{maxRetries}): {e.Message}");
                    if (attempt == maxRetries - 1)
                        throw;
                    await Task.Delay(retryDelayMs);
                }
            }
        }

        public async Task DisconnectSignalRConnectionAsync()
        {
            try
            {
                // Only the Connected state triggers a stop; Connecting or Reconnecting just logs a
                // warning.
                if (_connection.State == HubConnectionState.Connected)
                {
                    await _connection.StopAsync();
                    Console.WriteLine("-- SignalR disconnected successfully!");
                }
                else
                {
                    Console.WriteLine("🔴 [SignalR WARN] : No active connection to disconnect.");
                }
            }
            catch (Exception e)
            {
                Console.WriteLine($"❌ [SignalR DISCONNECT ERROR] : {e.Message}");
                throw;
            }
        }

        public async Task InvokeAsync(string method, params object[] args)
        {
            try
            {
                if (_connection.State == HubConnectionState.Connected)
                {
                    // InvokeCoreAsync waits for the server's completion, so a hub-side error
                    // surfaces in the catch below and is rethrown.
                    await _connection.InvokeCoreAsync(method, args);
                    // The arguments appear in the log through their ToString output.
                    Console.WriteLine($"✅ Invocation of {method} with parameters : {string.Join(", ", args)}");
                }
                else
                {
                    Console.WriteLine($"🔴 [SignalR WARN] : Connection is not active (Status: {_connection.State})");
                }
            }
            catch (Exception e)
            {
                Console.WriteLine($"❌ Error invoking {method} : {e.Message}");
                throw;
            }
        }
 
        public void On<T>(string methodName, Action<T> handler)
        {
            try
            {
                // No MainThread dispatch happens here, so a handler that touches the UI has to
                // dispatch itself, as the constructor's handler does.
                _connection.On<T>(methodName, handler);
                Console.WriteLine($"✅ Event handler registered for {methodName}");
            }
            catch (Exception e)
            {
                Console.WriteLine($"❌ Error registering handler for {methodName} : {e.Message}");
                throw;
            }
        }
    }
}
