/*
 * Covers filing a complaint with an optional picked file and browsing the complaint history. Tap
 * presses a button by its text on the current screen and waits for the target page; Form opens a
 * new complaint page, fills its two entry controls and description, and returns the view model
 * that later steps drive directly. Send starts the send command without awaiting, checks that the
 * wait popup alone is open while the view model is busy, then waits for it to close and reads its
 * alert. Seed writes complaints straight into the backend state under its lock, and History waits
 * for the expected count with busy cleared.
 */
using Android.StandIn;
using APP_FENROTIA_SignalR.Behaviors;
using APP_FENROTIA_SignalR.Model;
using APP_FENROTIA_SignalR.Resources.Strings;
using APP_FENROTIA_SignalR.ViewModel.Reclamation;
using APP_FENROTIA_SignalR.Views.Controls;
using APP_FENROTIA_SignalR.Views.Pages.Common;
using APP_FENROTIA_SignalR.Views.Pages.Reclamation;
using APP_FENROTIA_SignalR.Views.Popups.Profile;
using CommunityToolkit.Maui.Views;
using Xunit;
using Alert = APP_FENROTIA_SignalR.Views.Controls.Alert;

namespace APP_FENROTIA_SignalR.Tests;

public class ReclamationTests
{
    static T Tap<T>(string button) where T : Page
    {
        // Single fails unless exactly one button on the screen has that text.
        Phone.Run(() => ((IButtonController)Phone.Screen!.GetVisualTreeDescendants().OfType<Button>().Single(b => b.Text == button)).SendClicked());
        return Device.WaitForScreen<T>();
    }

    static ReclamationViewModel Form(string title, string description, string numero = null)
    {
        var page = Tap<ReclamationPage>(AppResources.NewReclamation);
        Phone.Run(() =>
        {
            var entries = page.GetVisualTreeDescendants().OfType<EntryControl>().ToList();
            (entries[0].EntryText, entries[1].EntryText) = (title, numero);
            page.FindByName<Editor>("DescriptionEditor").Text = description;
        });
        return (ReclamationViewModel)page.BindingContext;
    }

    // Sends the form: the wait popup shows while busy; its alert, once it has closed.
    static Alert Send(ReclamationViewModel vm)
    {
        // Not awaited, so the popup and IsBusy can be observed while the send is still running.
        Phone.Run(() => { _ = vm.SendReclamationCommand.ExecuteAsync(null); });
        Phone.WaitUntil(() => PopupExtensions.OpenPopups.Any());
        var popup = Assert.IsType<PopupWaitForValidationPage>(Assert.Single(PopupExtensions.OpenPopups));
        Assert.True(Phone.Run(() => vm.IsBusy));
        Phone.WaitUntil(() => !PopupExtensions.OpenPopups.Any());
        // The alert belongs to the wait popup and is read once the popup has closed.
        return Phone.Run(() => popup.FindByName<Alert>("alert"));
    }

    // Phone.Run waits for an async step only when given its timeout.
    static void Await(Func<Task> step) => Phone.Run(step, 20000);

    static bool Alerted(string title, string message) => Phone.Alerts.Any(x => x.Title == title && x.Message == message);

    [Fact]
    public void AComplaintWithAPickedFileIsSentWhileTheWaitPopupShowsThenTheFormClears()
    {
        Device.SignedIn();
        var vm = Form("Double débit", "Payé deux fois", "4711");
        // The next pick returns a five-byte file named ticket.jpg in the temp folder.
        Phone.NextPickedFile = Path.Combine(Path.GetTempPath(), "ticket.jpg");
        File.WriteAllBytes(Phone.NextPickedFile, [1, 2, 3, 4, 5]);
        Await(() => vm.PickFileCommand.ExecuteAsync(null));
        // DocDownloadService compares hidden extensions: a real file name takes the "unsupported"
        // branch (no preview); the file stays attached.
        Phone.WaitUntil(() => Alerted(a.hi.닁뉑(), a.hi.닁뉽()));
        Assert.Null(vm.SelectedImage);
        Assert.Equal("ticket.jpg", vm.FileName);

        var alert = Send(vm);

        Assert.Equal(AppResources.ReclamationSent, ((Label)alert.Content).Text);
        var sent = Assert.Single(BackendStandIn.State.Reclamations);
        // The backend received the title, description and authorization number as typed.
        Assert.Equal(("Double débit", "Payé deux fois", "4711"), (sent.Reclamation.Title, sent.Reclamation.Description, sent.Reclamation.NumeroAuthorization));
        // The .jpg name is sent with content type image/jpeg and the file's 5 bytes.
        Assert.Equal(("ticket.jpg", "image/jpeg", 5L), (sent.FileName, sent.ContentType, sent.FileLength));
        var page = (ReclamationPage)Phone.Screen!;
        // After a successful send the first entry and the description are empty, and the file is
        // detached.
        Assert.Equal(("", ""), Phone.Run(() => (page.GetVisualTreeDescendants().OfType<Entry>().First().Text, page.FindByName<Editor>("DescriptionEditor").Text)));
        Assert.Null(vm.Reclamation.File);
    }

    [Fact]
    public void ACancelledPickAttachesNothing_ABlankTitleIsRefusedUnsent_AServerFailureSaysSoAndKeepsTheForm()
    {
        Device.SignedIn();
        // A title of only spaces counts as blank.
        var vm = Form("  ", "Payé deux fois");
        // With no NextPickedFile set the pick is cancelled: no file is attached and no alert
        // shows.
        Await(() => vm.PickFileCommand.ExecuteAsync(null));
        Assert.Null(vm.Reclamation.File);
        Assert.Empty(Phone.Alerts);

        // The blank title is refused with an error alert and no wait popup opens, so nothing was
        // sent.
        Await(() => vm.SendReclamationCommand.ExecuteAsync(null));
        Assert.True(Alerted(AppResources.Error, AppResources.RequiredFields));
        Assert.Empty(PopupExtensions.OpenPopups);

        // With a title but the outage on, the send fails; the form keeps its title and the backend
        // stores nothing.
        vm.Reclamation.Title = "Double débit";
        BackendStandIn.State.Outage = true;
        var alert = Send(vm);
        Assert.Equal(AppResources.ReclamationFailed, ((Label)alert.Content).Text);
        Assert.Equal("Double débit", vm.Reclamation.Title);
        Assert.Empty(BackendStandIn.State.Reclamations);
    }

    static void Seed(int account, string title, int daysAgo, ReclamationStatus status = ReclamationStatus.Open, string numero = null)
    {
        // TicketNumber is "R-" plus the title, which the search below matches; CreatedAt lies
        // daysAgo days before now.
        var r = new ReclamationModel { Title = title, TicketNumber = "R-" + title, CreatedAt = DateTime.Now.AddDays(-daysAgo), Status = status, NumeroAuthorization = numero };
        // Null file name and content type with length 0 mean no attachment.
        lock (BackendStandIn.State.Lock) BackendStandIn.State.Reclamations.Add(new(account, r, null, null, 0));
    }

    static ReclamationHistoryViewModel History(int count, Page page = null)
    {
        // A page is passed when the history is already open; otherwise the history button opens
        // it.
        var vm = (ReclamationHistoryViewModel)(page ?? Tap<ReclamationHistoryPage>(AppResources.ClaimsHistory)).BindingContext;
        Phone.WaitUntil(() => vm.Reclamations.Count == count && !vm.IsBusy);
        return vm;
    }

    static string Titles(ReclamationHistoryViewModel vm) => Phone.Run(() => string.Join(",", vm.Reclamations.Select(r => r.Title)));

    [Fact]
    public void TheHistoryLoadsNewestFirst_PullToRefreshReloads_TheSearchFilters()
    {
        var account = Device.SignedIn();
        Seed(account.Id, "Ancienne", 5);
        Seed(account.Id, "Récente", 1);
        var vm = History(2);
        // Newest first: one day ago comes before five days ago.
        Assert.Equal("Récente,Ancienne", Titles(vm));

        Seed(account.Id, "Nouvelle", 0);
        var page = Phone.Screen!;
        // Setting IsRefreshing as a pull does starts the reload; waiting for it to clear shows the
        // reload finished.
        Phone.Run(() => page.GetVisualTreeDescendants().OfType<RefreshView>().Single().IsRefreshing = true);
        Phone.WaitUntil(() => vm.Reclamations.Count == 3 && !vm.IsRefreshing);
        Assert.Equal("Nouvelle,Récente,Ancienne", Titles(vm));

        var search = page.FindByName<SearchBar>("SearchBar");
        // The search ignores surrounding spaces and case and matches ticket numbers: " r-réc "
        // finds only R-Récente.
        Phone.Run(() => search.Text = " r-réc ");
        Assert.Equal("Récente", Titles(vm));
        // Clearing the search restores all three complaints.
        Phone.Run(() => search.Text = "");
        Assert.Equal(3, vm.Reclamations.Count);
    }

    [Fact]
    public void ATapExpandsThenCollapsesAComplaint_TheBadgeShowsItsStatus_TheSkeletonPulsesWhileBusy()
    {
        Seed(Device.SignedIn().Id, "Récente", 1, ReclamationStatus.InProgress);
        var vm = History(1);
        var list = Phone.Screen!.FindByName<CollectionView>("ReclamationCollectionView");
        var item = vm.Reclamations[0];
        Phone.Run(() =>
        {
            // The platform realizes an item from the template.
            var cell = (View)list.ItemTemplate.CreateContent();
            cell.BindingContext = item;
            // The InProgress status shows as "In Progress" on the badge.
            Assert.Equal("In Progress", ((Label)cell.GetVisualTreeDescendants().OfType<StatusBadge>().Single().Content).Text);
            var tap = cell.GetVisualTreeDescendants().OfType<View>().SelectMany(v => v.GestureRecognizers).OfType<TapGestureRecognizer>().Single();
            // The item's one tap command toggles IsExpanded: the first tap expands, the second
            // collapses.
            tap.Command.Execute(tap.CommandParameter);
            Assert.True(item.IsExpanded);
            tap.Command.Execute(tap.CommandParameter);
            Assert.False(item.IsExpanded);
            // As Android's adapter does, the empty view joins the list (its binding context).
            list.AddLogicalChild((Element)list.EmptyView);
        });
        // Collects the skeleton behaviors inside the empty view, which now has the list as its
        // parent.
        var skeletons = Phone.Run(() => ((View)list.EmptyView).GetVisualTreeDescendants().OfType<VisualElement>().SelectMany(v => v.Behaviors).OfType<SkeletonAnimationBehavior>().ToList());
        var animating = new List<bool>();
        // On each IsBusy change, records whether all four skeletons are animating at that moment.
        vm.PropertyChanged += (_, e) => { if (e.PropertyName == nameof(vm.IsBusy)) animating.Add(skeletons.Count == 4 && skeletons.All(s => s.IsAnimating)); };
        Await(() => vm.LoadReclamationsCommand.ExecuteAsync(null));
        // Exactly two IsBusy changes in one load: animating when busy is set, stopped when it
        // clears.
        Assert.Equal([true, false], animating);
    }
}
