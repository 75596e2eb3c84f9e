/*
 * Declares the connectivity watch: the current state, a change event, subscribe and unsubscribe,
 * and an on-demand check.
 */
using Microsoft.Maui.Networking;

namespace APP_FENROTIA_SignalR.Services.ComunityToolKit
{
    public interface IConnectivityService
    {
        event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;
        bool IsConnected { get; }
        void Subscribe();
        void Unsubscribe();
        void CheckConnectivity();
    }
}
