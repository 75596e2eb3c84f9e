/*
 * A page whose XAML bindings use whatever view model its constructor is given.
 */
using APP_FENROTIA_SignalR.Resources.Strings;
using APP_FENROTIA_SignalR.ViewModel;

namespace APP_FENROTIA_SignalR.Views.Pages.Authentication.Activation;

public partial class RequestRejectedPage : BasePage
{
	public RequestRejectedPage(BaseViewModel baseViewModel)
	{
		InitializeComponent();

		// The caller's view model becomes the source for every XAML binding.
		BindingContext = baseViewModel;
	}
}
