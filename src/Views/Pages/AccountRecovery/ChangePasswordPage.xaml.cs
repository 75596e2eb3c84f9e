/*
 * Shows the password-change screen, binding it to the injected view model and giving that model
 * the page's error display control.
 */
using APP_FENROTIA_SignalR.ViewModel.AccountRecovery;

namespace APP_FENROTIA_SignalR.Views.Pages.AccountRecovery;

public partial class ChangePasswordPage : ContentPage
{
    protected readonly ChangePasswordViewModel _viewModel;
    public ChangePasswordPage(ChangePasswordViewModel vm)
    {
        InitializeComponent();

        _viewModel = vm;
        BindingContext = _viewModel;
        // This must follow InitializeComponent, which creates the XAML-named ErrorViewControl;
        // before that call the field is still null.
        _viewModel.ErrorsView = ErrorViewControl;
    }
}
