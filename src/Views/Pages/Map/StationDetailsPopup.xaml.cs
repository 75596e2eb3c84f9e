/*
 * Presents station details in a popup: one button closes it, the other hands the station's
 * coordinates to the system launcher as a map search, and alerts the user if that fails.
 */
using CommunityToolkit.Maui.Views;
using APP_FENROTIA_SignalR.ViewModel.Map;

namespace APP_FENROTIA_SignalR.Views.Pages.Map;

public partial class StationDetailsPopup : Popup
{
    public StationDetailsPopup()
    {
        InitializeComponent();
    }

    private void OnClosePopup(object sender, EventArgs e)
    {
        Close();
    }

    private async void OnItineraireClicked(object sender, EventArgs e)
    {
        if (BindingContext is StationDetailsViewModel viewModel && viewModel.StationDetails != null)
        {
            // Invariant culture keeps a dot as the decimal separator, so a comma-decimal locale
            // cannot break the comma-separated query, e.g. 48.85,2.35.
            var lat = viewModel.StationDetails.Latitude.ToString(System.Globalization.CultureInfo.InvariantCulture);
            var lng = viewModel.StationDetails.Longitude.ToString(System.Globalization.CultureInfo.InvariantCulture);
            var uri = new Uri($"https://www.google.com/maps/search/?api=1&query={lat},{lng}");

            try
            {
                await Launcher.Default.OpenAsync(uri);
            }
            catch (Exception)
            {
                // The alert needs a main page to show on; without one, the failure is silently
                // swallowed.
                if (Application.Current?.MainPage != null)
                {
                    await Application.Current.MainPage.DisplayAlert(
                        "Erreur",
                        "Impossible d’ouvrir l’itinéraire. Vérifiez que vous avez une application de cartes installée.",
                        "OK");
                }
            }
        }
    }
}
