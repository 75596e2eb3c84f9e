/*
 * Binds the injected view model, then on each appearance runs its appearing command only when the
 * stored RequestInProgress preference is true.
 */
using APP_FENROTIA_SignalR.Interfaces.Storage;
using APP_FENROTIA_SignalR.ViewModel;

namespace APP_FENROTIA_SignalR.Views.Pages;

public partial class WelcomePage : BasePage
{
    private readonly IStorageService _storageService;
    public WelcomePage(WelcomeViewModel vm, IStorageService storageService)
    {
        InitializeComponent();
        BindingContext = vm;
        _storageService = storageService;
    }
    protected override async void OnAppearing()
    {
        base.OnAppearing();
        // A missing preference reads as false, so the command is skipped.
        bool checkRequestInProgress = _storageService.GetPreference("RequestInProgress", false);
        // The pattern match skips the call if BindingContext is no longer this view model, and
        // CanExecute stops a command that reports it cannot run.
        if (checkRequestInProgress && BindingContext is WelcomeViewModel localVm && localVm.OnappearingPageCommand.CanExecute(null))
        {
            await localVm.OnappearingPageCommand.ExecuteAsync(null);
        }
    }
}
