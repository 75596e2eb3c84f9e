/*
 * Builds the complaint form from its XAML and binds it to the view model passed to the
 * constructor.
 */
using APP_FENROTIA_SignalR.ViewModel.Reclamation;

namespace APP_FENROTIA_SignalR.Views.Pages.Common;

/// <summary>The complaint form.</summary>
public partial class ReclamationPage : BasePage
{
    public ReclamationPage(ReclamationViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;
    }
}
