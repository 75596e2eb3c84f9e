/*
 * Code-behind for a XAML page that takes its view model from the constructor, binds to it, and
 * gives it the page's error display control.
 */
using APP_FENROTIA_SignalR.ViewModel.AccountRecovery;

namespace APP_FENROTIA_SignalR.Views.Pages.AccountRecovery;

public partial class ForgetPasswordPage : ContentPage
{
    protected readonly ForgetPasswordViewModel _viewModel;
    
    public ForgetPasswordPage(ForgetPasswordViewModel vm)
    {
        InitializeComponent();
        _viewModel = vm;
        BindingContext = _viewModel;
        // This must follow InitializeComponent, because the named ErrorViewControl field is only
        // set once the XAML is loaded.
        _viewModel.ErrorsView = ErrorViewControl;
    }
}
