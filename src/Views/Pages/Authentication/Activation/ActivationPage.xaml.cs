/*
 * Binds the view model passed to the constructor and hands it the page's ErrorViewControl, which
 * exists only once InitializeComponent has run.
 */
using APP_FENROTIA_SignalR.ViewModel.Authentication;

namespace APP_FENROTIA_SignalR.Views.Pages.Authentication.Activation;

public partial class ActivationPage : BasePage
{
    public ActivationPage(ActivationViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;
        viewModel.ErrorsView = ErrorViewControl;
    }
}
