/*
 * Shows charging stations near the device on a map. Each time the page appears it checks or
 * requests the when-in-use location permission and stops with an alert if the permission is
 * refused. When it is granted, the page has the view model load stations if needed, runs its
 * show-all command, then reads the device position. Stations from DisplayedStations that lie
 * within the view model's Distance are pinned, and the map is centred on the user. Location
 * failures end in an alert rather than an exception.
 */
using APP_FENROTIA_SignalR.Model;
using APP_FENROTIA_SignalR.Resources.Strings;
using APP_FENROTIA_SignalR.ViewModel.Map;
using Microsoft.Maui.Controls.Maps;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Maps;
using APP_FENROTIA_SignalR;

namespace APP_FENROTIA_SignalR.Views.Pages.Map;

public partial class MapPage : ContentPage
{
	private readonly MapViewModel _viewModel;
	private Location? _selectedLocation;

	public MapPage(MapViewModel viewModel)
	{
		InitializeComponent();
		_viewModel = viewModel;
		BindingContext = _viewModel;
	}

	protected override async void OnAppearing()
	{
		base.OnAppearing();
		NavBar.IsCarteSelected = true;

		var status = await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();
		if (status != PermissionStatus.Granted)
			status = await Permissions.RequestAsync<Permissions.LocationWhenInUse>();

		if (status != PermissionStatus.Granted)
		{
			await DisplayAlert(AppResources.LocationPermissionTitle, AppResources.LocationPermissionMessage, AppResources.ok);
			return;
		}

		// Skips loading while a load is already running or once every station has been loaded, so
		// coming back to the page does not fetch them again.
		if (!_viewModel.IsBusy && !_viewModel.AllStationsLoaded)
			await _viewModel.LoadStationsAsync();
		
		// Runs before the location lookup, because ShowNearbyStationsOnMap filters whatever
		// DisplayedStations holds at that moment.
		if (_viewModel.ShowAllStationsCommand.CanExecute(null))
			_viewModel.ShowAllStationsCommand.Execute(null);

		await GetAndShowUserLocationAsync();
	}

	private async Task GetAndShowUserLocationAsync()
	{
		try
		{
			// Asks for a medium-accuracy fix with a 30-second timeout; a null result is handled
			// just below.
			var request = new GeolocationRequest(GeolocationAccuracy.Medium, TimeSpan.FromSeconds(30));
			var userLocation = await Geolocation.Default.GetLocationAsync(request);

			if (userLocation == null)
			{
				await DisplayAlert(AppResources.LocationNotDetectedTitle, AppResources.LocationNotDetectedMessage, AppResources.ok);
				return;
			}

			await ShowNearbyStationsOnMap(userLocation, _viewModel.Distance);
		}
		catch (FeatureNotEnabledException)
		{
			await DisplayAlert(AppResources.LocationDisabledTitle, AppResources.LocationDisabledMessage, AppResources.ok);
		}
		catch (PermissionException)
		{
			await DisplayAlert(AppResources.LocationPermissionTitle, AppResources.LocationPermissionMessage, AppResources.ok);
		}
		catch (Exception)
		{
			// This catch-all sits last, so the permission and disabled-service handlers above take
			// any exception they match.
			await DisplayAlert(AppResources.Error, AppResources.InternalError, AppResources.ok);
		}
	}

	private async Task ShowNearbyStationsOnMap(Location userLocation, double maxDistanceKm)
	{
		// Old pins are cleared first so they do not pile up each time the page reappears.
		MyMap.Pins.Clear();

		var nearbyStations = _viewModel.DisplayedStations
			.Where(s =>
			{
				var stationLocation = new Location(s.Latitude, s.Longitude);
				// With a Distance of 10, a station 7.5 km away is kept and one 12 km away is
				// dropped.
				return userLocation.CalculateDistance(stationLocation, DistanceUnits.Kilometers) <= maxDistanceKm;
			})
			.ToList();

		foreach (var station in nearbyStations)
		{
			// The pin address is the city, then a comma with no space, then the street address.
			var pin = new Pin
			{
				Label = station.StationName,
				Address = station.City + "," + station.Address,
				Location = new Location(station.Latitude, station.Longitude),
				Type = PinType.Place
			};

			MyMap.Pins.Add(pin);
		}

		// The radius is maxDistanceKm when at least one station matched and 10 km otherwise; for
		// example, a Distance of 25 with no match zooms to 10 km.
		MyMap.MoveToRegion(
			MapSpan.FromCenterAndRadius(
				userLocation,
				Distance.FromKilometers(nearbyStations.Any() ? maxDistanceKm : 10)
			)
		);
	}

	private async void OnListeSelected(object sender, EventArgs e)
	{
		await Shell.Current.GoToAsync("StationListPage");
	}
	
	private async void OnDirectionTapped(object sender, EventArgs e)
	{
		
	}
}
