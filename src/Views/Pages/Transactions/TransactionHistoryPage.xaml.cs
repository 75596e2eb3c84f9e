/*
 * Lists transaction history using a dashboard view model, which becomes the binding context. The
 * first appearance triggers a data refresh, search box edits go to the search command, and tapping
 * a transaction navigates to the dashboard.
 */
using APP_FENROTIA_SignalR.Model;
using APP_FENROTIA_SignalR.Views.Pages.Dashboard;
using APP_FENROTIA_SignalR.Services;
using APP_FENROTIA_SignalR.ViewModel.Dashboard;
using MvvmHelpers;

namespace APP_FENROTIA_SignalR.Views.Pages.Transactions;

public partial class TransactionHistoryPage : BasePage
{
    private readonly DashboardViewModel _viewModel;

    public TransactionHistoryPage(DashboardViewModel viewModel)
    {
        InitializeComponent();

        _viewModel = viewModel;
        BindingContext = _viewModel;

        // Reads the page's flow direction once, at construction.
        _viewModel.IsRightToLeft = this.FlowDirection == FlowDirection.RightToLeft;
    }

    private bool _isFirstLoad = true;

    protected override async void OnAppearing()
    {
        base.OnAppearing();

        // Refreshing only on the first appearance keeps loaded data when the page reappears.
        if (_isFirstLoad)
        {
            await _viewModel.RefreshDataCommand?.ExecuteAsync(null);
            _isFirstLoad = false;
        }
    }

    private async void OnSearchTextChanged(object sender, TextChangedEventArgs e)
    {
        if (_viewModel.SearchTransactionsCommand.CanExecute(e.NewTextValue))
        {
            _viewModel.SearchTransactionsCommand.Execute(e.NewTextValue);
        }
    }

    private void OnTransactionTapped(object? sender, TappedEventArgs e)
    {
        // Goes to the dashboard route whichever transaction was tapped.
        Shell.Current.GoToAsync(DashboardPage.PageName);
    }
}
