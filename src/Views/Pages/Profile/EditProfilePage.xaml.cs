/*
 * Profile-edit page that binds the given view model and passes it the page's alert control.
 */
using APP_FENROTIA_SignalR.ViewModel.Profile;

namespace APP_FENROTIA_SignalR.Views.Pages.Profile;

public partial class EditProfilePage : BasePage
{
    private readonly EditProfileViewModel _viewModel;
    public EditProfilePage(EditProfileViewModel viewModel)
    {
        InitializeComponent();
        _viewModel = viewModel;
        BindingContext = _viewModel;
        // This runs after InitializeComponent, so alert is already assigned here.
        _viewModel.Alert = alert;
    }
}
