using APP_FENROTIA_SignalR.Views.Pages.Common;
using APP_FENROTIA_SignalR.Views.Pages.Reclamation;

namespace APP_FENROTIA_SignalR.Views.Pages.Dashboard;

/// <summary>The home tab: the way to the complaint form and the complaint history.</summary>
public partial class DashboardPage : BasePage
{
    /// <summary>Route of the home tab.</summary>
    public const string PageName = "//home";

    public DashboardPage()
    {
        InitializeComponent();
    }

    private async void NewReclamation_Clicked(object sender, EventArgs e) => await Shell.Current.GoToAsync(nameof(ReclamationPage));

    private async void ReclamationHistory_Clicked(object sender, EventArgs e) => await Shell.Current.GoToAsync(nameof(ReclamationHistoryPage));
}
