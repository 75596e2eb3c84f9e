/*
 * Loads complaints into a private list on each refresh and fills Reclamations with those matching
 * SearchText in the title, ticket number or description. A navigation can pass an authorisation
 * number, which is stored in NumeroAutorisation. ReclamationHistoryByNumeroAutorisation expands
 * the complaints that match a number and collapses the rest, and a tap toggles a single complaint.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace APP_FENROTIA_SignalR.ViewModel.Reclamation
{
    /// <summary>The signed-in user's complaints, newest first, filtered by the search text.</summary>
    public partial class ReclamationHistoryViewModel : BaseViewModel, IQueryAttributable
    {
        private readonly IReclamationService _reclamationService;
        /// <summary>
        /// Every complaint from the last load. Filter reads only this list, so searching never
        /// calls the service.
        /// </summary>
        private List<ReclamationModel> _all = new();

        [ObservableProperty]
        private bool isRefreshing;

        [ObservableProperty]
        private string searchText;

        public ReclamationHistoryViewModel(IReclamationService reclamationService)
        {
            _reclamationService = reclamationService;
            // Four references to this view model serve as the placeholder items.
            SkeletonItems = Enumerable.Repeat(this, 4).ToList();
        }

        public ObservableCollection<ReclamationModel> Reclamations { get; } = new();

        public List<ReclamationHistoryViewModel> SkeletonItems { get; }

        public string NumeroAutorisation { get; set; }

        public void ApplyQueryAttributes(IDictionary<string, object> query)
        {
            // A missing key keeps the number already stored.
            if (query.TryGetValue("numeroAutorisation", out var numero))
                NumeroAutorisation = numero?.ToString();
            // Shell keeps the query and hands it over again when the user comes back to this page.
            query.Clear();
        }

        [RelayCommand]
        private async Task LoadReclamationsAsync()
        {
            IsBusy = true;
            try
            {
                // ToList makes a list of the service's result, which later filters enumerate.
                _all = (await _reclamationService.GetReclamationsAsync()).ToList();
                Filter();
            }
            finally
            {
                IsBusy = false;
                // Both flags are reset in finally, so the indicators stop even when loading
                // throws.
                IsRefreshing = false;
            }
        }

        partial void OnSearchTextChanged(string value) => Filter();

        private void Filter()
        {
            Reclamations.Clear();
            // Blank text shows everything. Otherwise the trimmed text is searched, ignoring case,
            // in the three fields joined by spaces; "ab 12" can match a title ending in "ab"
            // followed by a ticket number starting with "12".
            foreach (var reclamation in _all.Where(r => string.IsNullOrWhiteSpace(SearchText)
                         || $"{r.Title} {r.TicketNumber} {r.Description}".Contains(SearchText.Trim(), StringComparison.OrdinalIgnoreCase)))
                Reclamations.Add(reclamation);
        }

        /// <summary>
        /// Flips only the tapped complaint and leaves the others as they are.
        /// </summary>
        [RelayCommand]
        private void ReclamationTapped(ReclamationModel reclamation) => reclamation.IsExpanded = !reclamation.IsExpanded;

        /// <summary>Opens the complaint about the transaction with this authorisation number.</summary>
        [RelayCommand]
        private void ReclamationHistoryByNumeroAutorisation(string numeroAutorisation)
        {
            // A complaint matches on its own authorisation number or on its linked transaction's
            // number, and a null transaction simply fails the second test. Only the complaints the
            // current filter shows are changed.
            foreach (var reclamation in Reclamations)
                reclamation.IsExpanded = reclamation.NumeroAuthorization == numeroAutorisation
                                         || reclamation.Transaction?.N_Autorisation == numeroAutorisation;
        }
    }
}
