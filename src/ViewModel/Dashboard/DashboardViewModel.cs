/*
 * Loads the user's transactions into a private full list and shows the ones matching the last
 * search text in HistoryTransactions. Refresh and search share that state. A refresh applies the
 * stored search again, and a search filters the last loaded list without calling the server. A
 * tapped transaction is handed to a details view model taken from the service provider and shown
 * in a popup.
 */
using APP_FENROTIA_SignalR.ViewModel.Transactions;
using APP_FENROTIA_SignalR.Views.Pages.Transactions;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using MvvmHelpers;

namespace APP_FENROTIA_SignalR.ViewModel.Dashboard
{
    /// <summary>The signed-in user's transactions, filtered by the search text; a tap shows their details.</summary>
    public partial class DashboardViewModel : BaseViewModel
    {
        private readonly ITransactionRepository _transactionRepository;
        private readonly IServiceProvider _services;
        /// <summary>
        /// Every transaction from the last refresh; it stays empty until a refresh succeeds.
        /// </summary>
        private List<Transaction> _all = new();
        /// <summary>
        /// The trimmed search text, kept so that a refresh keeps the user's filter.
        /// </summary>
        private string _search;

        [ObservableProperty]
        private bool isRefreshing;

        [ObservableProperty]
        private bool isReclamationVisible;

        [ObservableProperty]
        private bool isRightToLeft;

        public DashboardViewModel(ITransactionRepository transactionRepository, IServiceProvider services)
        {
            _transactionRepository = transactionRepository;
            _services = services;
            // Four references to this view model serve as the placeholder items.
            PlaceholderFrames = Enumerable.Repeat(this, 4).ToList();
        }

        public ObservableRangeCollection<Transaction> HistoryTransactions { get; } = new();

        public List<DashboardViewModel> PlaceholderFrames { get; }

        [RelayCommand]
        private async Task RefreshDataAsync()
        {
            IsBusy = true;
            try
            {
                _all = await _transactionRepository.GetTransactionsAsync();
                // The complaint indicator shows when any loaded transaction has an open complaint.
                IsReclamationVisible = _all.Any(t => t.HasOpenReclamation);
                SearchTransactions(_search);
            }
            finally
            {
                IsBusy = false;
                // Cleared in finally, so the refresh indicator stops even when loading throws.
                IsRefreshing = false;
            }
        }

        [RelayCommand]
        private void SearchTransactions(string text)
        {
            _search = text?.Trim();
            // The four fields are joined with spaces and searched ignoring case, so a match can
            // span two fields: "rabat 12" matches a city ending in "Rabat" followed by an
            // authorisation number starting with "12". ReplaceRange swaps the whole list in one
            // go.
            HistoryTransactions.ReplaceRange(_all.Where(t => string.IsNullOrEmpty(_search)
                || $"{t.Petrolier} {t.Raison_Social_Station} {t.Ville_Transaction} {t.N_Autorisation}".Contains(_search, StringComparison.OrdinalIgnoreCase)));
        }

        [RelayCommand]
        private Task TransactionTappedAsync(Transaction transaction)
        {
            // GetRequiredService throws if the details view model is not registered.
            var viewModel = _services.GetRequiredService<TransactionDetailsViewModel>();
            viewModel.Transaction = transaction;
            return PopupManager.ShowAsync(new TransactionDetailsPopup(viewModel));
        }
    }
}
