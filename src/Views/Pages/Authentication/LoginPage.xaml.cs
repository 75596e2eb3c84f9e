/*
 * Builds the page from its XAML and binds it to the login view model passed to the constructor.
 */
using APP_FENROTIA_SignalR.ViewModel.Authentication;

namespace APP_FENROTIA_SignalR.Views.Pages.Authentication;

public partial class LoginPage : BasePage
{
    public LoginPage(LoginViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;
    }
}
