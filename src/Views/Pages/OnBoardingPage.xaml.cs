namespace APP_FENROTIA_SignalR.Views.Pages;

/// <summary>Shown on the first launch only; it goes on to the unauthenticated shell.</summary>
public partial class OnBoardingPage : BasePage
{
    public OnBoardingPage()
    {
        InitializeComponent();
    }

    private void Continue_Clicked(object sender, EventArgs e)
    {
        Application.Current.MainPage = new UnauthenticatedShell();
    }
}
