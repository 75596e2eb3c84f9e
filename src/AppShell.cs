using APP_FENROTIA_SignalR.Views.Pages.Map;
using APP_FENROTIA_SignalR.Views.Pages.Profile;

namespace APP_FENROTIA_SignalR;

public partial class AppShell : Shell
{
    /// <summary>
    /// Registers the pushed detail pages by type name, so navigation must use nameof of the same
    /// class. "profile" is also the tab route declared in the shell markup.
    /// </summary>
    public AppShell()
    {
        InitializeComponent();

        Routing.RegisterRoute(nameof(DetailPageA), typeof(DetailPageA));
        Routing.RegisterRoute(nameof(DetailPageB), typeof(DetailPageB));
        Routing.RegisterRoute("profile", typeof(ProfilePage));
        Routing.RegisterRoute(nameof(DetailPageC), typeof(DetailPageC));
        Routing.RegisterRoute(nameof(DetailPageD), typeof(DetailPageD));
        Routing.RegisterRoute(nameof(DetailPageE), typeof(DetailPageE));
        Routing.RegisterRoute(nameof(StationListPage), typeof(StationListPage));
    }
}
