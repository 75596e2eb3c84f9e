/*
 * Shows transaction details in a popup bound to a passed-in view model, and closes when tapped.
 */
using APP_FENROTIA_SignalR.ViewModel.Transactions;
using CommunityToolkit.Maui.Views;

namespace APP_FENROTIA_SignalR.Views.Pages.Transactions;

public partial class TransactionDetailsPopup : Popup
{
    private readonly TransactionDetailsViewModel viewModel;

    public TransactionDetailsPopup(TransactionDetailsViewModel viewModel)
    {
        InitializeComponent();
        // The culture is read once at construction, so a later culture change does not re-mirror
        // the layout.
        MainStack.FlowDirection = System.Globalization.CultureInfo.CurrentCulture.TextInfo.IsRightToLeft ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
        this.viewModel = viewModel;
        BindingContext = this.viewModel;
    }

    private void OnCloseClicked(object sender, TappedEventArgs e)
    {
        // Dismisses the popup without awaiting the returned task.
        CloseAsync();
    }
}
