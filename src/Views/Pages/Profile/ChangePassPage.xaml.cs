/*
 * Password-change page that binds the given view model and passes it the page's alert control.
 */
using APP_FENROTIA_SignalR.ViewModel.Profile;

namespace APP_FENROTIA_SignalR.Views.Pages.Profile;

public partial class ChangePassPage : BasePage
{
    private readonly ChangePasswordViewModel _viewModel;
    
    public ChangePassPage(ChangePasswordViewModel viewModel)
    {
        InitializeComponent();
        _viewModel = viewModel;
        BindingContext = _viewModel;
        // This works only after InitializeComponent, which assigns the named alert field.
        _viewModel.Alert = alert;
    }
}
