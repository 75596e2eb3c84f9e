/*
 * Code-behind for a content view whose constructor just loads its XAML-declared layout.
 */
using APP_FENROTIA_SignalR.ViewModel;

namespace APP_FENROTIA_SignalR.Views.Controls;
	
public partial class ErrorsView : ContentView
{
    public ErrorsView()
	{
        InitializeComponent();
	}
}
