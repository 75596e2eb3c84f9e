/*
 * Exercises live notifications, the unread balance, log batching, connectivity alerts and popups
 * from end to end against the backend reached through Device.Backend and inspected through
 * BackendStandIn.State. Each test signs in or installs the app through Device, runs UI work on the
 * main thread with Phone.Run, and polls with Phone.WaitUntil, since hub deliveries arrive
 * asynchronously. Notify posts through an admin route and returns the new notification's id, which
 * tests compare with the view model's list or pass to the hub's Acknowledge call. Tests that
 * receive notifications end with ClosePopups, so popups from connected apps do not carry into
 * later assertions.
 */
using System.Diagnostics;
using System.Net.Http.Json;
using System.Reflection;
using System.Text.Json;
using Android.StandIn;
using APP_FENROTIA_SignalR.Interfaces.Notification;
using APP_FENROTIA_SignalR.Interfaces.Signalr;
using APP_FENROTIA_SignalR.Repositories;
using APP_FENROTIA_SignalR.Resources.Strings;
using APP_FENROTIA_SignalR.Services;
using APP_FENROTIA_SignalR.Services.ComunityToolKit;
using APP_FENROTIA_SignalR.ViewModel;
using APP_FENROTIA_SignalR.Views.Pages;
using APP_FENROTIA_SignalR.Views.Popups;
using CommunityToolkit.Maui.Views;
using Microsoft.Maui.Networking;
using Serilog;
using Xunit;

namespace APP_FENROTIA_SignalR.Tests;

public class NotificationTests
{
    /// <summary>
    /// Posts the title and body for the given account id and blocks on the reply, returning its
    /// JSON id property; a reply without id makes GetProperty throw.
    /// </summary>
    static string Notify(int account, string title, string body) =>
        Device.Backend.PostAsJsonAsync($"admin/accounts/{account}/notifications", new { title, body }).Result
            .Content.ReadFromJsonAsync<JsonElement>().Result.GetProperty("id").GetString()!;

    /// <summary>Waits for an async step on the main thread (a lambda makes Phone.Run pick Run&lt;T&gt;, which does not wait).</summary>
    static void Await(Func<Task> step) => Phone.Run(step, 20000);

    /// <summary>
    /// FindByName runs on the main thread, and the label's text is read there too.
    /// </summary>
    static string Text(Element popup, string name) => Phone.Run(() => popup.FindByName<Label>(name).Text);

    /// <summary>Apps launched by earlier tests stay connected and show each notification too: closes them all once delivered.</summary>
    static void ClosePopups()
    {
        // The pause lets popups still being delivered open first; the loop walks a copy taken with
        // ToList, so each popup can be closed while iterating.
        Thread.Sleep(500);
        Phone.Run(() => { foreach (var p in PopupExtensions.OpenPopups.ToList()) p.Close(); });
    }

    [Fact]
    public void ALiveNotificationJoinsTheListAndShowsItsTitleAndBody()
    {
        // SignedIn returns the account the app is now signed in as; its Id routes the notification
        // to this app.
        var account = Device.SignedIn();
        var id = Notify(account.Id, "Carte rechargée", "500 MAD ajoutés");

        var list = Device.Resolve<NotificationsViewModel>().Notifications;
        // Count == 1 requires the list to start empty for a freshly signed-in account and the
        // delivery not to be added twice.
        Phone.WaitUntil(() => list.Count == 1 && list[0].Id == id && list[0].Title == "Carte rechargée");
        // Other connected apps may show popups too, so any NotificationPopup carrying both texts
        // satisfies the wait.
        Phone.WaitUntil(() => PopupExtensions.OpenPopups.OfType<NotificationPopup>().Any(p =>
            p.FindByName<Label>("NotificationTitle").Text == "Carte rechargée" && p.FindByName<Label>("NotificationBody").Text == "500 MAD ajoutés"));
        ClosePopups();
    }

    [Fact]
    public void BalanceCountsOwnUnreadNotifications_HubReconnectsAfterThreeTries()
    {
        var account = Device.SignedIn();
        // Two notifications go to this account and one to the next account id; the balance must
        // count only the two of this account.
        var read = Notify(account.Id, "A", "a");
        Notify(account.Id, "B", "b");
        Notify(account.Id + 1, "C", "c");
        var service = Device.Resolve<INotificationService>();
        var hub = Device.Resolve<ILiveNotificationStockage>();
        // Blocks on the service call and reads Solde from its reply.
        int Balance() => service.GetNotificationSolde().Result.Solde;
        Assert.Equal(2, Balance());

        // Disconnected, the acknowledgement is skipped.
        Await(() => hub.DisconnectSignalRConnectionAsync());
        Await(() => hub.InvokeAsync("Acknowledge", read));
        Assert.Equal(2, Balance());

        // With Outage set the backend fails requests, so the balance call throws
        // HttpRequestException.
        BackendStandIn.State.Outage = true;
        Assert.ThrowsAsync<HttpRequestException>(service.GetNotificationSolde).Wait();
        // Starting the hub during the outage fails only after its retries; the 10 to 14 second
        // window pins their total delay, so changing the retry count or delays breaks this check.
        var clock = Stopwatch.StartNew();
        Assert.ThrowsAsync<HttpRequestException>(hub.InitializeSignalRConnectionAsync).Wait();
        Assert.InRange(clock.Elapsed.TotalSeconds, 10, 14);
        BackendStandIn.State.Outage = false;

        // Once the outage ends the hub connects again, and the same Acknowledge now marks A read,
        // taking the balance from 2 to 1.
        hub.InitializeSignalRConnectionAsync().Wait();
        Await(() => hub.InvokeAsync("Acknowledge", read));
        Assert.Equal(1, Balance());
        ClosePopups();
    }

    [Fact]
    public void DeletingANotificationRemovesItOnlyWhenTheServerDid()
    {
        var account = Device.SignedIn();
        var own = Notify(account.Id, "A", "a");
        var other = Notify(account.Id + 1, "B", "b");
        var list = Device.Resolve<NotificationsViewModel>().Notifications;
        // Both the own notification and the other account's reach this app's list before any
        // delete.
        Phone.WaitUntil(() => list.Count == 2);

        var repository = Device.Resolve<INotificationRepository>();
        // Both deletes are requested; the list must drop only the notification the server removed,
        // leaving the other one in the list and in the server's store.
        repository.DeleteNotificationAPI(own);
        repository.DeleteNotificationAPI(other);
        Phone.WaitUntil(() => list.Count == 1);
        Assert.Equal(other, list[0].Id);
        Assert.Equal(other, Assert.Single(BackendStandIn.State.Notifications).Id);
        ClosePopups();
    }

    [Fact]
    public void AFullBatchOfTheAppsLogsIsSent()
    {
        // Install starts the app without signing in.
        Device.Install();
        // Ten events make one full batch; the batch holding the first event must hold exactly ten
        // JSON entries, so a different batch size breaks the check.
        for (int i = 0; i < 10; i++) Log.Information("probe {N}", i);
        string batch = null!;
        Phone.WaitUntil(() => (batch = BackendStandIn.State.LogBatches.FirstOrDefault(b => b.Contains("probe 0"))!) != null);
        Assert.Equal(10, JsonDocument.Parse(batch).RootElement.GetArrayLength());
    }

    [Fact]
    public void EachTickSendsTheBufferAndAFailedSendKeepsIt()
    {
        Device.Install();
        // A separate sink built from the app's services sends through the same backend as the
        // app's logger.
        var sink = new Services.BatchingLogEventSink(MauiApplication.Current!.Services, 100, 1);
        // The outage makes the sends during the 2.5 second sleep fail; the event must still be
        // buffered when the outage ends.
        BackendStandIn.State.Outage = true;
        new LoggerConfiguration().WriteTo.Sink(sink).CreateLogger().Information("kept {N}", 1);
        Thread.Sleep(2500);
        BackendStandIn.State.Outage = false;
        string batch = null!;
        Phone.WaitUntil(() => (batch = BackendStandIn.State.LogBatches.FirstOrDefault(b => b.Contains("kept 1"))!) != null);
        // Exactly one entry: the failed ticks kept the event without duplicating it.
        Assert.Equal(1, JsonDocument.Parse(batch).RootElement.GetArrayLength());
    }

    [Fact]
    public void ConnectivityAlertsOnChangesOnly_CheckAlertsOnLossOnly()
    {
        Device.Install();
        // Sets a main page so the connectivity service has a page to alert on.
        Phone.Run(() => Application.Current!.MainPage = new UnauthenticatedShell());
        var service = Device.Resolve<IConnectivityService>();
        var events = 0;
        service.ConnectivityChanged += (_, _) => events++;
        // Three changes raise three events but only two alerts: noInternet on None, nothing for
        // Local, which also lacks internet, and connected on Internet.
        Phone.NetworkAccess = NetworkAccess.None;
        Phone.NetworkAccess = NetworkAccess.Local;
        Phone.NetworkAccess = NetworkAccess.Internet;
        Phone.WaitUntil(() => Phone.Alerts.Count == 2);
        Assert.Equal(new[] { AppResources.noInternet, AppResources.connected }, Phone.Alerts.Select(a => a.Title));
        Assert.Equal(3, events);

        // After Unsubscribe the None change raises no event, so events stays at 3.
        service.Unsubscribe();
        Phone.NetworkAccess = NetworkAccess.None;
        Assert.Equal(3, events);
        // Offline, CheckConnectivity alerts on demand, making a third alert.
        service.CheckConnectivity();
        Phone.WaitUntil(() => Phone.Alerts.Count == 3);
        // Online, CheckConnectivity shows nothing: after the pause there are still three alerts
        // and the last one is the loss message.
        Phone.NetworkAccess = NetworkAccess.Internet;
        service.CheckConnectivity();
        Thread.Sleep(300);
        Assert.Equal(AppResources.lostInternetConnection, Phone.Alerts.Last().Message);
        Assert.Equal(3, Phone.Alerts.Count);
        Assert.True(service.IsConnected);
    }

    [Fact]
    public void ALanguagePopupTappedOutsideOnlyCloses_MessagePopupClosesOnOk()
    {
        Device.Install();
        var chosen = new List<string>();
        LanguagePopup popup = null!;
        Task<object> shown = null!;
        // ShowAsync starts on the main thread; shown completes when the popup closes.
        Phone.Run(() => shown = PopupManager.ShowAsync(popup = new LanguagePopup(chosen.Add)));
        // Tapping the popup's outer grid closes it without invoking the chosen callback.
        Device.Tap((Grid)popup.Content);
        Assert.True(shown.IsCompleted);
        Assert.Empty(chosen);

        var message = Phone.Run(() => new MessagePopup("Demande envoyée"));
        Phone.Run(() => shown = PopupManager.ShowAsync(message));
        Assert.Equal("Demande envoyée", Text(message, "MessageText"));
        // The popup's only button is OK; clicking it must complete shown and take the popup out of
        // OpenPopups.
        Phone.Run(() => ((IButtonController)message.GetVisualTreeDescendants().OfType<Button>().Single()).SendClicked());
        Assert.True(shown.IsCompleted);
        Assert.DoesNotContain(message, PopupExtensions.OpenPopups);
    }
}
