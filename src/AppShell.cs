/*
 * Registers Shell routes for pages that are pushed by navigation rather than shown as Shell items,
 * so they can be opened by route name after the XAML-defined shell is built.
 */
using APP_FENROTIA_SignalR.Views.Pages.Map;
using APP_FENROTIA_SignalR.Views.Pages.Profile;

namespace APP_FENROTIA_SignalR;

public partial class AppShell : Shell
{
    public AppShell()
    {
        InitializeComponent();

        Routing.RegisterRoute(nameof(EditProfilePage), typeof(EditProfilePage));
        Routing.RegisterRoute(nameof(ChangePassPage), typeof(ChangePassPage));
        // This route is the literal "profile" instead of the type name, so navigation to this page
        // must use exactly that string.
        Routing.RegisterRoute("profile", typeof(ProfilePage));
        Routing.RegisterRoute(nameof(Views.Pages.Reclamation.ReclamationHistoryPage), typeof(Views.Pages.Reclamation.ReclamationHistoryPage));
        Routing.RegisterRoute(nameof(Views.Pages.Common.ReclamationPage), typeof(Views.Pages.Common.ReclamationPage));
        Routing.RegisterRoute(nameof(StationListPage), typeof(StationListPage));
    }
}
