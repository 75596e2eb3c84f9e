/*
 * Lists reclamation history from an injected view model, reloading it on each appearance, applying
 * a pending authorization-number filter once, and navigating to a filtering route on search input.
 */
using APP_FENROTIA_SignalR.ViewModel.Reclamation;
using APP_FENROTIA_SignalR.ViewModel.Transactions;
using APP_FENROTIA_SignalR.Resources.Strings;
using Microsoft.Maui.Devices;

namespace APP_FENROTIA_SignalR.Views.Pages.Reclamation;

public partial class ReclamationHistoryPage : BasePage
{
    private readonly ReclamationHistoryViewModel _viewModel;

    public ReclamationHistoryPage(ReclamationHistoryViewModel vm)
    {
        InitializeComponent();
        _viewModel = vm;
        BindingContext = _viewModel;
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        // The load is awaited, so it finishes before the authorization-number filter runs.
        if (_viewModel.LoadReclamationsCommand.CanExecute(null))
            await _viewModel.LoadReclamationsCommand.ExecuteAsync(null);
        if (!string.IsNullOrEmpty(_viewModel.NumeroAutorisation))
        {
            _viewModel.ReclamationHistoryByNumeroAutorisationCommand?.Execute(_viewModel.NumeroAutorisation); // ← Exécute la commande
            // Clearing the number stops the filter from running again on the next appearance.
            _viewModel.NumeroAutorisation = string.Empty;
        }

    }



    private void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
    {
        // The raw search text is appended to the route, and the navigation is not awaited.
        Shell.Current.GoToAsync(AppRoutes.ReclamationFilteringPathName + e.NewTextValue);
    }



    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        // Shows the tab bar again when the page is left.
        Shell.SetTabBarIsVisible(this, true);
    }






}
