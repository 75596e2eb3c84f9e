/*
 * Lets the transaction details popup open the complaint history for its transaction.
 */
using APP_FENROTIA_SignalR.Views.Pages.Reclamation;
using CommunityToolkit.Mvvm.Input;

namespace APP_FENROTIA_SignalR.ViewModel.Transactions
{
    public partial class TransactionDetailsViewModel : BaseViewModel
    {
        public Transaction Transaction { get; set; }

        /// <summary>Opens the complaint history on the complaint about this transaction.</summary>
        [RelayCommand]
        private async Task ShowReclamationAsync()
        {
            // Closes the popup before navigating. A null authorisation number is sent as an empty
            // query value.
            PopupManager.Close();
            await Shell.Current.GoToAsync($"{nameof(ReclamationHistoryPage)}?numeroAutorisation={Uri.EscapeDataString(Transaction.N_Autorisation ?? string.Empty)}");
        }
    }
}
