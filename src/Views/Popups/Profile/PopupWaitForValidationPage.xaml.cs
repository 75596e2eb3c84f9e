/*
 * Popup bound to the given reclamation view model, which also receives the popup's own alert
 * control.
 */
using APP_FENROTIA_SignalR.ViewModel.Reclamation;
using CommunityToolkit.Maui.Views;

namespace APP_FENROTIA_SignalR.Views.Popups.Profile;

public partial class PopupWaitForValidationPage : Popup
{
    private readonly ReclamationViewModel _reclamationViewModel;
    
    public PopupWaitForValidationPage(ReclamationViewModel reclamationViewModel)
    {
        InitializeComponent();
        _reclamationViewModel = reclamationViewModel;
        BindingContext = _reclamationViewModel;
        // This replaces any alert the view model held before this popup was built;
        // InitializeComponent must run first.
        _reclamationViewModel.Alert = alert;
    }
}
