using APP_FENROTIA_SignalR.ViewModel;

namespace APP_FENROTIA_SignalR.Views.Pages.Authentication.Activation;

/// <summary>Shown while the fleet manager has not yet approved or rejected the request.</summary>
public partial class RequestInProgressPage : BasePage
{
    public RequestInProgressPage(BaseViewModel baseViewModel)
    {
        InitializeComponent();
        BindingContext = baseViewModel;
    }
}
