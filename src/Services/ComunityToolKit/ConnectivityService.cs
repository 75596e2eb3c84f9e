/*
 * Tracks whether the device has internet access and shows an alert on the current Shell when that
 * state flips. The constructor seeds the cached flag from the current network access. Subscribe
 * and Unsubscribe attach and detach the handler on the platform connectivity event, so alerts only
 * come while subscribed. CheckConnectivity lets callers resync the flag by polling, and it alerts
 * only on loss.
 */
using APP_FENROTIA_SignalR.Resources.Strings;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Networking;
using System;

namespace APP_FENROTIA_SignalR.Services.ComunityToolKit
{
    public class ConnectivityService : IConnectivityService
    {
        private bool _isConnected;

        public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;

        public bool IsConnected => _isConnected;

        public ConnectivityService()
        {
            _isConnected = Connectivity.Current.NetworkAccess == NetworkAccess.Internet;
        }

        public void Subscribe()
        {
            Connectivity.ConnectivityChanged += OnConnectivityChanged;
        }

        public void Unsubscribe()
        {
            Connectivity.ConnectivityChanged -= OnConnectivityChanged;
        }

        private void OnConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            if (e.NetworkAccess == NetworkAccess.Internet)
            {
                // Alerts only on a transition, so repeated Internet events while already connected
                // stay silent.
                if (!_isConnected)
                {
                    _isConnected = true;
                    ShowAlert(AppResources.connected, AppResources.YouAreBackOnline);
                }
            }
            else
            {
                if (_isConnected)
                {
                    _isConnected = false;
                    ShowAlert(AppResources.noInternet, AppResources.lostInternetConnection);
                }
            }

            // Subscribers are raised on every platform event, even when the cached flag did not
            // change.
            ConnectivityChanged?.Invoke(this, e);
        }

        /// <summary>
        /// The method is async void, so callers don't wait for the alert, and any exception from
        /// showing it is caught and written to the console.
        /// </summary>
        private async void ShowAlert(string title, string message)
        {
            try
            {
                await Shell.Current.DisplayAlert(title, message, AppResources.ok);
            }
            catch (Exception ex)
            {
                Console.WriteLine(a.hi.닍는() + ex.Message);
            }
        }

        public void CheckConnectivity()
        {
            bool isConnected = Connectivity.Current.NetworkAccess == NetworkAccess.Internet;
            if (isConnected != _isConnected)
            {
                _isConnected = isConnected;
                // Regaining access on this path updates the flag without any alert.
                if (!_isConnected)
                {
                    ShowAlert(AppResources.noInternet, AppResources.lostInternetConnection);
                }
            }
        }
    }
}
