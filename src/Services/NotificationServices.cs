/*
 * Shows what the backend pushes: live notifications become popups, and an activation status
 * becomes navigation to its page. WhatsappSignalRService registers one handler on the live
 * connection. Each message that handler receives is queued to the main thread and shown through
 * PopupManager. PopupManager keeps every popup it opens in a static list, so Close can dismiss all
 * of them at once.
 */
using APP_FENROTIA_SignalR.Resources.Strings;
using APP_FENROTIA_SignalR.Views.Pages.Authentication.Activation;
using CommunityToolkit.Maui.Views;

namespace APP_FENROTIA_SignalR.Services;

/// <summary>Registers the live-connection handlers that show pushed notifications, once.</summary>
public class WhatsappSignalRService(ILiveNotificationStockage liveNotificationStockage)
{
    public const string ReceiveNotificationMethod = "ReceiveNotification";
    private bool _registered;

    public void RegisterGlobalHandlers()
    {
        // Makes repeated calls do nothing, so each instance adds the handler once.
        if (_registered) return;
        _registered = true;
        // BeginInvokeOnMainThread queues the popup on the UI thread, and the task is discarded so
        // the handler returns at once instead of waiting for the popup to close.
        liveNotificationStockage.On<Dictionary<string, object>>(ReceiveNotificationMethod, notification =>
            MainThread.BeginInvokeOnMainThread(() => _ = PopupManager.ShowAsync(new NotificationPopup(notification))));
    }
}

/// <summary>Opens the page of an activation request whose status a push message reports.</summary>
public class ModalNavigationService : IModalNavigationService
{
    public async Task ShowMessageModalAsync(string requestId, string status)
    {
        // Status "A" with request 42 opens SuccessActivationPage with the approved message built
        // from the resource and escaped for the query string; "R" opens the rejection page; any
        // other value, null included, opens the in-progress page.
        var route = status switch
        {
            "A" => $"{nameof(SuccessActivationPage)}?message={Uri.EscapeDataString(string.Format(AppResources.RequestApprovedMessage, requestId))}",
            "R" => nameof(RequestRejectedPage),
            _ => nameof(RequestInProgressPage),
        };
        await Shell.Current.GoToAsync(route);
    }
}

/// <summary>Shows the app's popups and closes those still open (on logout).</summary>
public static class PopupManager
{
    /// <summary>
    /// Static, so it is shared app-wide; nothing locks it.
    /// </summary>
    private static readonly List<Popup> OpenPopups = new();

    public static async Task<object> ShowAsync(Popup popup)
    {
        // Added before showing, so Close can reach the popup while the await is pending.
        OpenPopups.Add(popup);
        try
        {
            return await Application.Current!.MainPage!.ShowPopupAsync(popup);
        }
        finally
        {
            // The finally removes the popup whether it closes normally or ShowPopupAsync throws.
            OpenPopups.Remove(popup);
        }
    }

    public static void Close()
    {
        // Iterates a copy, since a closed popup's ShowAsync may remove it from OpenPopups while
        // the loop runs.
        foreach (var popup in OpenPopups.ToList())
            popup.Close();
    }
}
