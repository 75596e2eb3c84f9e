/*
 * Holds one station for the details popup to bind to and notifies when it is replaced.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace APP_FENROTIA_SignalR.ViewModel.Map
{
    public partial class StationDetailsViewModel : ObservableObject
    {
        [ObservableProperty]
        private StationDto stationDetails;
    }
}
