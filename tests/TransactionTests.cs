/*
 * Tests the transaction history tab, its details popup, the complaint links and two client calls:
 * payment creation and ExecuteInTransaction logging. Each test signs in and seeds
 * BackendStandIn.State with transactions or complaints keyed by account id. It then opens the tab
 * through OpenTab, which waits until the view model is idle and holds the expected count. UI reads
 * and writes go through Phone.Run, and later effects are awaited with Phone.WaitUntil. The
 * placeholder test also uses one fixed pause.
 */
using Android.StandIn;
using APP_FENROTIA_SignalR.Data.Client;
using APP_FENROTIA_SignalR.Model;
using APP_FENROTIA_SignalR.ViewModel.Dashboard;
using APP_FENROTIA_SignalR.ViewModel.Reclamation;
using APP_FENROTIA_SignalR.Views.Controls;
using APP_FENROTIA_SignalR.Views.Pages.Common;
using APP_FENROTIA_SignalR.Views.Pages.Dashboard;
using APP_FENROTIA_SignalR.Views.Pages.Reclamation;
using APP_FENROTIA_SignalR.Views.Pages.Transactions;
using CommunityToolkit.Maui.Views;
using Microsoft.Extensions.Logging;
using Xunit;

namespace APP_FENROTIA_SignalR.Tests;

public class TransactionTests
{
    /// <summary>
    /// Dates the transaction daysAgo days before now, so a smaller daysAgo sorts first in the
    /// newest-first list. The station name is built from the city, so city Rabat gives "Station
    /// Rabat", and the amount is always 250.5.
    /// </summary>
    static Transaction Tx(string number, string seller, string city, int daysAgo, TransactionStatus status = TransactionStatus.approuvee) =>
        new() { N_Autorisation = number, Petrolier = seller, Raison_Social_Station = "Station " + city, Ville_Transaction = city, Date_Transaction = DateTime.Now.AddDays(-daysAgo), Montant_Transaction = 250.5m, Statut_Transaction = status };

    /// <summary>
    /// The wait needs both !IsBusy and the count, because while loading the list can be empty or
    /// partly filled.
    /// </summary>
    static (TransactionHistoryPage, DashboardViewModel) OpenTab(int count)
    {
        Device.GoTo("//transaction");
        var page = Device.WaitForScreen<TransactionHistoryPage>();
        var vm = (DashboardViewModel)page.BindingContext;
        Phone.WaitUntil(() => !vm.IsBusy && vm.HistoryTransactions.Count == count);
        return (page, vm);
    }

    /// <summary>
    /// Walks the whole visual tree under root on the UI thread and returns an array, so callers can
    /// use Single or First outside Phone.Run.
    /// </summary>
    static T[] Find<T>(Element root) => Phone.Run(() => root.GetVisualTreeDescendants().OfType<T>().ToArray());

    static void Tap(View view) => Device.Tap(view);

    /// <summary>
    /// Notes the open-popup count before running the tap command, waits for the count to grow, then
    /// takes the last popup, which must be a TransactionDetailsPopup. index follows the current
    /// newest-first order.
    /// </summary>
    static Popup ShowDetails(DashboardViewModel vm, int index)
    {
        var open = PopupExtensions.OpenPopups;
        var before = open.Count;
        Phone.Run(() => vm.TransactionTappedCommand.Execute(vm.HistoryTransactions[index]));
        Phone.WaitUntil(() => open.Count > before);
        return Assert.IsType<TransactionDetailsPopup>(open[^1]);
    }

    [Fact]
    public void TheTabListsTheHoldersOwnTransactionsNewestFirst_TheSearchFiltersThem()
    {
        var account = Device.SignedIn();
        // The third transaction is under another account id and must not appear, so the tab holds
        // two: B2, one day old, before A1, two days old.
        BackendStandIn.State.Transactions.AddRange([(account.Id, Tx("A1", "Afriquia", "Casablanca", 2)), (account.Id, Tx("B2", "Shell", "Rabat", 1)), (account.Id + 1, Tx("C3", "Total", "Rabat", 0))]);
        var (page, vm) = OpenTab(2);

        Assert.Equal(["B2", "A1"], Phone.Run(() => vm.HistoryTransactions.Select(t => t.N_Autorisation).ToArray()));
        Assert.False(Phone.Run(() => page.FindByName<Frame>("ReclamationFrame").IsVisible));
        var search = page.FindByName<SearchBar>("TransactionSearchBar");
        // A lowercase "rabat" still matches B2, so the match ignores case. Text matching nothing
        // empties the list, and clearing the text restores both items in newest-first order.
        foreach (var (text, expected) in new[] { ("rabat", "B2"), ("zzz", ""), ("", "B2A1") })
        {
            Phone.Run(() => search.Text = text);
            Assert.Equal(expected, Phone.Run(() => string.Concat(vm.HistoryTransactions.Select(t => t.N_Autorisation))));
        }
    }

    [Fact]
    public void ThePlaceholdersPulseWhileTheListLoadsAndStopAfter()
    {
        var account = Device.SignedIn();
        BackendStandIn.State.Transactions.Add((account.Id, Tx("A1", "Afriquia", "Casablanca", 2)));
        View[] frames;
        lock (BackendStandIn.State.Lock) // the backend answers once the lock is released
        {
            Device.GoTo("//transaction");
            var page = Device.WaitForScreen<TransactionHistoryPage>();
            // The only VerticalStackLayout with a bindable items source holds the loading
            // placeholders, and four are expected.
            frames = Phone.Run(() => page.GetVisualTreeDescendants().OfType<VerticalStackLayout>().Single(v => BindableLayout.GetItemsSource(v) != null).Children.Cast<View>().ToArray());
            Assert.Equal(4, frames.Length);
            // While the lock holds the backend, every placeholder must be below full opacity
            // inside a visible container.
            Phone.WaitUntil(() => frames.All(f => f.Opacity < 1 && ((View)f.Parent).IsVisible));
        }
        OpenTab(1);
        // The fixed pause lets the animation settle before checking that each placeholder is back
        // at opacity 1 and that their container is hidden.
        Thread.Sleep(600);
        Assert.All(frames, f => Assert.Equal(1, Phone.Run(() => f.Opacity)));
        Assert.False(Phone.Run(() => ((View)frames[0].Parent).IsVisible));
    }

    [Fact]
    public void OnlyTheFirstAppearanceLoads_APullReloads()
    {
        var account = Device.SignedIn();
        BackendStandIn.State.Transactions.Add((account.Id, Tx("A1", "Afriquia", "Casablanca", 2)));
        var (page, vm) = OpenTab(1);
        // B2 arrives after the first load, so showing the tab again must still list one item,
        // because a later appearance does not reload.
        BackendStandIn.State.Transactions.Add((account.Id, Tx("B2", "Shell", "Rabat", 1)));

        Device.GoTo(DashboardPage.PageName);
        OpenTab(1);
        var refresh = Find<RefreshView>(page).Single();
        // Setting IsRefreshing acts as a pull. The wait then needs both the new item and the
        // indicator cleared.
        Phone.Run(() => refresh.IsRefreshing = true);
        Phone.WaitUntil(() => vm.HistoryTransactions.Count == 2 && !refresh.IsRefreshing);
    }

    [Fact]
    public void ATappedTransactionShowsItsDetails_TheCloseMarkClosesThem()
    {
        var account = Device.SignedIn();
        BackendStandIn.State.Transactions.AddRange([(account.Id, Tx("A1", "Afriquia", "Casablanca", 2)), (account.Id, Tx("B2", "Shell", "Rabat", 1, TransactionStatus.annulee))]);
        var (_, vm) = OpenTab(2);

        // Index 1 is A1, because the cancelled B2 is newer and sits at index 0.
        var popup = ShowDetails(vm, 1);
        Assert.Subset(Find<Label>(popup).Select(l => l.Text).ToHashSet(), new HashSet<string> { "A1", "Afriquia", "Station Casablanca", "Casablanca", 250.5m.ToString("N2") + " DH" });
        Assert.Equal("Approuvée", ((Label)Find<TransactionStatusBadge>(popup).Single().Content).Text);
        // With no complaint seeded, the popup's only button stays hidden.
        Assert.False(Phone.Run(() => Find<Button>(popup).Single().IsVisible));
        // The first label in the popup's tree acts as the close mark, and tapping it must remove
        // the popup from the open list.
        Tap(Find<Label>(popup).First());
        Assert.DoesNotContain(popup, PopupExtensions.OpenPopups);

        popup = ShowDetails(vm, 0);
        Assert.Equal("Annulée", ((Label)Find<TransactionStatusBadge>(popup).Single().Content).Text);
        Phone.Run(() => popup.Close());
    }

    [Fact]
    public void AnOpenComplaintShowsTheNoticeLeadingHome_TheDetailsLeadToTheComplaintHistory()
    {
        var account = Device.SignedIn();
        BackendStandIn.State.Transactions.Add((account.Id, Tx("A1", "Afriquia", "Casablanca", 2)));
        // Complaint 7 is open on A1. Complaint 8 is closed and on another number, so only 7 is
        // tied to the listed transaction.
        BackendStandIn.State.Reclamations.Add(new(account.Id, new ReclamationModel { Id = 7, NumeroAuthorization = "A1", Status = ReclamationStatus.Open }, null, null, 0));
        BackendStandIn.State.Reclamations.Add(new(account.Id, new ReclamationModel { Id = 8, NumeroAuthorization = "Z9", Status = ReclamationStatus.Closed }, null, null, 0));
        var (page, vm) = OpenTab(1);

        var popup = ShowDetails(vm, 0);
        var button = Find<Button>(popup).Single();
        Assert.True(Phone.Run(() => button.IsVisible));
        // The click must close the popup and open the complaint history with both complaints,
        // where complaint 7 alone is expanded.
        Phone.Run(() => ((IButtonController)button).SendClicked());
        var history = (ReclamationHistoryViewModel)Device.WaitForScreen<ReclamationHistoryPage>().BindingContext;
        Assert.DoesNotContain(popup, PopupExtensions.OpenPopups);
        Phone.WaitUntil(() => history.Reclamations.Count == 2 && history.Reclamations.SingleOrDefault(r => r.IsExpanded)?.Id == 7);

        // The number opens its complaint once: back from another page, the reloaded history has none open.
        var shown = history.Reclamations[0];
        Device.GoTo(nameof(ReclamationPage));
        Device.WaitForScreen<ReclamationPage>();
        Device.GoTo("..");
        // A different first item proves the list was rebuilt, and !IsBusy waits for the reload to
        // finish before the expansion check.
        Phone.WaitUntil(() => history.Reclamations.Count == 2 && history.Reclamations[0] != shown && !history.IsBusy);
        Assert.DoesNotContain(history.Reclamations, r => r.IsExpanded);

        Device.GoTo("//transaction");
        // Unlike the first test, which has no complaints, the notice is visible here, and tapping
        // it leads to the dashboard.
        var notice = page.FindByName<Frame>("ReclamationFrame");
        Assert.True(Phone.Run(() => notice.IsVisible));
        Tap(notice);
        Device.WaitForScreen<DashboardPage>();
    }

    [Fact]
    public void APaymentWithTheHoldersCardIsCreated_AnotherCardGivesNull()
    {
        var account = Device.SignedIn();
        var client = Device.Resolve<IAPPSNTLClient>();

        // With the holder's own card number, exactly one row is stored under the account id,
        // carrying the returned authorization number and amount 300.
        var card = new CardModel { CardNumber = account.CardNumber, Immatriculation = "12345-A-6", Montant = 300 };
        var created = client.CreateTransactionAsync(card).Result;
        var stored = Assert.Single(BackendStandIn.State.Transactions);
        Assert.Equal((account.Id, created.N_Autorisation, 300m), (stored.AccountId, stored.Transaction.N_Autorisation, stored.Transaction.Montant_Transaction));

        // Another card number returns null and stores nothing, so the count stays at one.
        card.CardNumber = "4000999999999999";
        Assert.Null(client.CreateTransactionAsync(card).Result);
        Assert.Single(BackendStandIn.State.Transactions);
    }

    [Fact]
    public void ExecuteInTransactionLogsBeginAndCommit_OrRollbackAndRethrows()
    {
        Device.SignedIn();
        // Captured records only the client's logging category, so messages from elsewhere cannot
        // disturb the exact-sequence checks.
        var log = new Captured();
        Device.Resolve<ILoggerFactory>().AddProvider(log);
        var client = Device.Resolve<IAPPSNTLClient>();

        var ran = false;
        client.ExecuteInTransaction(() => ran = true);
        Assert.True(ran);
        // A successful action logs exactly two lines in this order. A throwing action logs the
        // same first line and a different second one, and the same exception object propagates.
        Assert.Equal([a.hi.닁뉞(), a.hi.닁닄()], log.Take());

        var failure = new InvalidOperationException();
        Assert.Same(failure, Assert.Throws<InvalidOperationException>(() => client.ExecuteInTransaction(() => throw failure)));
        Assert.Equal([a.hi.닁뉞(), a.hi.닁뉢()], log.Take());

        // A null action throws before anything is logged.
        Assert.Throws<ArgumentNullException>(() => client.ExecuteInTransaction(null!));
        Assert.Empty(log.Take());
    }

    /// <summary>
    /// Acts as both provider and logger. Take returns the lines gathered so far and empties the
    /// buffer, so each check sees only its own call's lines.
    /// </summary>
    sealed class Captured : ILoggerProvider, ILogger
    {
        readonly List<string> _lines = new();
        public string[] Take() { var lines = _lines.ToArray(); _lines.Clear(); return lines; }
        public ILogger CreateLogger(string category) => category == typeof(APPSNTLClient).FullName ? this : Microsoft.Extensions.Logging.Abstractions.NullLogger.Instance;
        public IDisposable? BeginScope<TState>(TState state) where TState : notnull => null;
        public bool IsEnabled(LogLevel level) => true;
        /// <summary>
        /// Each entry is formatted with the supplied formatter. Level and event id are ignored.
        /// </summary>
        public void Log<TState>(LogLevel level, EventId id, TState state, Exception? e, Func<TState, Exception?, string> format) => _lines.Add(format(state, e));
        public void Dispose() { }
    }
}
