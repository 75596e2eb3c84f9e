/*
 * Lists stations from a shared map view model: each time the page appears, it clears the
 * navigation bar's map selection, loads stations when the load command allows, then applies the
 * limited-display command. Choosing the map returns to the previous page.
 */
using APP_FENROTIA_SignalR.Resources.Strings;
using APP_FENROTIA_SignalR.ViewModel.Map;

namespace APP_FENROTIA_SignalR.Views.Pages.Map;

public partial class StationListPage : ContentPage
{
    private readonly MapViewModel _viewModel;

    public StationListPage(MapViewModel viewModel)
    {
        InitializeComponent();
        _viewModel = viewModel;
        BindingContext = _viewModel;
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        NavBar.IsCarteSelected = false;

        // Charger les stations uniquement si nécessaire
        if (_viewModel.LoadStationsCommand.CanExecute(null))
        {
            // Awaited so the limited-display command runs only after loading finishes.
            await _viewModel.LoadStationsCommand.ExecuteAsync(null);
        }

        // Afficher un nombre limité de stations par défaut
        if (_viewModel.ShowLimitedStationsCommand.CanExecute(null))
        {
            _viewModel.ShowLimitedStationsCommand.Execute(null);
        }
    }

    private async void OnCarteSelected(object sender, EventArgs e)
    {
        // Shell's ".." route pops back one page.
        await Shell.Current.GoToAsync("..");
    }
}
