/*
 * Fetches the station list through LoadStationsAsync, keeps it privately and fills
 * DisplayedStations from it with one of three views: all stations, the first LimitedCount, or a
 * search on name and city. The load command disables itself once a response arrives, through
 * AllStationsLoaded and CanLoadStations. A tapped station opens a details popup with its own small
 * view model.
 */
using System.Collections.ObjectModel;
using APP_FENROTIA_SignalR.Views.Pages.Map;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace APP_FENROTIA_SignalR.ViewModel.Map
{
    /// <summary>
    /// The stations, loaded once. The map shows them all; the list shows the first ones, or those
    /// whose name or city holds the search text.
    /// </summary>
    public partial class MapViewModel : BaseViewModel
    {
        /// <summary>
        /// Size of the short list: with 50 stations loaded, it shows the first 20; with 12 loaded,
        /// it shows all 12.
        /// </summary>
        public const int LimitedCount = 20;
        private readonly IStationRepository _stationRepository;
        /// <summary>
        /// The last loaded stations; this list is empty before loading and after a null response.
        /// </summary>
        private List<StationDto> _all = new();

        /// <summary>
        /// Setting this re-queries LoadStationsCommand. Once true, it is never set back, so loading
        /// cannot run again.
        /// </summary>
        [ObservableProperty]
        [NotifyCanExecuteChangedFor(nameof(LoadStationsCommand))]
        private bool allStationsLoaded;

        [ObservableProperty]
        private string searchText;

        public MapViewModel(IStationRepository stationRepository)
        {
            _stationRepository = stationRepository;
            PlaceholderFrames = Enumerable.Repeat(this, 4).ToList();
        }

        /// <summary>Radius in kilometres around the user within which stations become pins.</summary>
        public double Distance { get; set; } = 25;

        public ObservableCollection<StationDto> DisplayedStations { get; } = new();

        public List<MapViewModel> PlaceholderFrames { get; }

        [RelayCommand(CanExecute = nameof(CanLoadStations))]
        public async Task LoadStationsAsync()
        {
            IsBusy = true;
            try
            {
                var response = await _stationRepository.GetStationResponseAsync();
                // A null response leaves an empty list and keeps the command enabled, so loading
                // can be tried again.
                _all = response?.Stations ?? new List<StationDto>();
                AllStationsLoaded = response != null;
            }
            finally
            {
                IsBusy = false;
            }
        }

        private bool CanLoadStations() => !AllStationsLoaded;

        [RelayCommand]
        private void ShowAllStations() => Display(_all);

        [RelayCommand]
        private void ShowLimitedStations() => Display(_all.Take(LimitedCount));

        /// <summary>
        /// Runs on every SearchText change. Clearing the text returns to the short list rather than
        /// to all stations.
        /// </summary>
        partial void OnSearchTextChanged(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
                ShowLimitedStations();
            else
                Display(_all.Where(s => $"{s.StationName} {s.City}".Contains(value.Trim(), StringComparison.OrdinalIgnoreCase)));
        }

        /// <summary>
        /// Adds stations one at a time, so each one raises its own collection change.
        /// </summary>
        private void Display(IEnumerable<StationDto> stations)
        {
            DisplayedStations.Clear();
            foreach (var station in stations)
                DisplayedStations.Add(station);
        }

        /// <summary>
        /// Each tap builds a fresh popup and view model, and nothing is reused between stations.
        /// </summary>
        [RelayCommand]
        private Task OpenDetailsAsync(StationDto station) =>
            PopupManager.ShowAsync(new StationDetailsPopup { BindingContext = new StationDetailsViewModel { StationDetails = station } });
    }
}
