using System.Globalization;
using System.Reflection;
using Android.StandIn;
using APP_FENROTIA_SignalR.Model;
using APP_FENROTIA_SignalR.Resources.Strings;
using APP_FENROTIA_SignalR.ViewModel.Map;
using APP_FENROTIA_SignalR.Views.Controls;
using APP_FENROTIA_SignalR.Views.Pages.Map;
using CommunityToolkit.Maui.Views;
using Map = Microsoft.Maui.Controls.Maps.Map;
using Microsoft.Maui.Devices.Sensors;
using Xunit;

namespace APP_FENROTIA_SignalR.Tests;

public class MapTests
{
    static readonly Location Here = new(34.0, -6.8);

    static StationDto Station(string name, string city, double latitude, double longitude = -6.8) =>
        new() { StationName = name, City = city, Address = "Bd " + name, Latitude = latitude, Longitude = longitude };

    static MapPage OpenMap(params StationDto[] stations)
    {
        Device.SignedIn();
        lock (BackendStandIn.State.Lock) BackendStandIn.State.Stations.AddRange(stations);
        Device.GoTo("//map");
        return Device.WaitForScreen<MapPage>();
    }

    /// <summary>The rest of MapPage.OnAppearing once the location permission is granted (the stand-in cannot grant it).</summary>
    static void Granted(MapPage map) => Phone.Run(async () =>
    {
        var vm = (MapViewModel)map.BindingContext;
        if (!vm.IsBusy && !vm.AllStationsLoaded) await vm.LoadStationsAsync();
        vm.ShowAllStationsCommand.Execute(null);
        await (Task)typeof(MapPage).GetMethod("GetAndShowUserLocationAsync", BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(map, null)!;
    }, 20000); // with the timeout given, Run waits for the async step

    static Map MyMap(MapPage map) => map.FindByName<Map>("MyMap");

    static void Click(Button button) => Phone.Run(() => ((IButtonController)button).SendClicked());

    static StationListPage OpenList(MapPage map)
    {
        Click(map.FindByName<NavBarView>("NavBar").ListeButton);
        var list = Device.WaitForScreen<StationListPage>();
        Phone.WaitUntil(() => ((MapViewModel)list.BindingContext).AllStationsLoaded);
        return list;
    }

    [Fact]
    public void MapShowsAllStationsAndPinsThoseWithinDistanceAroundTheDevice()
    {
        var edge = Station("Edge", "Kenitra", 34.2);
        var map = OpenMap(Station("Near", "Rabat", 34.01), edge, Station("Far", "Fes", 34.5));
        Assert.True(map.FindByName<NavBarView>("NavBar").IsCarteSelected);
        var vm = (MapViewModel)map.BindingContext;
        vm.Distance = Here.CalculateDistance(new Location(edge.Latitude, edge.Longitude), DistanceUnits.Kilometers);
        Phone.Location = Here;

        Granted(map);

        Assert.Equal(3, vm.DisplayedStations.Count);
        Assert.Equal(["Near", "Edge"], MyMap(map).Pins.Select(p => p.Label));
        Assert.Equal("Rabat,Bd Near", MyMap(map).Pins[0].Address);
        Assert.Equal(Here, MyMap(map).VisibleRegion!.Center);
        Assert.Equal(vm.Distance, MyMap(map).VisibleRegion!.Radius.Kilometers, 6);
    }

    [Fact]
    public void MapKeepsOnePinPerStation_NoStationNearShowsTenKm_NoFixShowsTheAlert()
    {
        var map = OpenMap(Station("Near", "Rabat", 34.01));
        Phone.Location = Here;
        Granted(map);
        Granted(map);
        Assert.Single(MyMap(map).Pins);

        Phone.Location = new Location(31.6, -8.0);
        Granted(map);
        Assert.Empty(MyMap(map).Pins);
        Assert.Equal(10, MyMap(map).VisibleRegion!.Radius.Kilometers, 6);

        Phone.Location = null;
        Granted(map);
        Assert.Equal(AppResources.LocationNotDetectedTitle, Assert.Single(Phone.Alerts).Title);
    }

    [Fact]
    public void ListShowsTheFirstStations_SearchFiltersByNameOrCity_MapButtonGoesBack()
    {
        var stations = Enumerable.Range(1, 24).Select(i => Station($"Station {i}", "Rabat", 34)).Append(Station("Afriquia Ain Sebaa", "Casablanca", 33.6));
        var map = OpenMap(stations.ToArray());
        var list = OpenList(map);
        var vm = (MapViewModel)list.BindingContext;
        Assert.Equal(1, list.FindByName<NavBarView>("NavBar").ListeButton.Opacity);
        Assert.Equal(MapViewModel.LimitedCount, vm.DisplayedStations.Count);

        string[] Search(string text) => Phone.Run(() => { list.FindByName<SearchBar>("SearchBar").Text = text; return vm.DisplayedStations.Select(s => s.StationName).ToArray(); });
        Assert.Equal(["Afriquia Ain Sebaa"], Search("casa"));
        Assert.Equal(["Afriquia Ain Sebaa"], Search(" sebaa "));
        Assert.Equal(["Station 2", "Station 20", "Station 21", "Station 22", "Station 23", "Station 24"], Search("Station 2"));
        Assert.Empty(Search("Tanger"));
        Assert.Equal(MapViewModel.LimitedCount, Search("").Length);

        Click(list.FindByName<NavBarView>("NavBar").CarteButton);
        Assert.Same(map, Device.WaitForScreen<MapPage>());
    }

    [Fact]
    public void AFailedLoadLeavesTheListEmptyAndLoadsOnTheNextTry_ThenOnlyOnce()
    {
        var map = OpenMap(Station("Near", "Rabat", 34.01));
        BackendStandIn.State.Outage = true;
        Click(map.FindByName<NavBarView>("NavBar").ListeButton);
        var vm = (MapViewModel)Device.WaitForScreen<StationListPage>().BindingContext;
        Phone.WaitUntil(() => !vm.IsBusy);
        Assert.False(vm.AllStationsLoaded);
        Assert.Empty(vm.DisplayedStations);

        BackendStandIn.State.Outage = false;
        Assert.True(Phone.Run(() => vm.LoadStationsCommand.CanExecute(null)));
        Phone.Run(() => vm.LoadStationsCommand.ExecuteAsync(null), 20000);
        Phone.Run(() => vm.ShowLimitedStationsCommand.Execute(null));
        Assert.Single(vm.DisplayedStations);
        Assert.False(Phone.Run(() => vm.LoadStationsCommand.CanExecute(null)));
    }

    [Fact]
    public void ATappedStationOpensItsDetails_RouteLaunchesMapsWithInvariantCoordinates_OrAlerts_CloseCloses()
    {
        var list = OpenList(OpenMap(Station("Near", "Rabat", 34.5, -6.25)));
        var vm = (MapViewModel)list.BindingContext;
        Phone.Run(() => vm.OpenDetailsCommand.Execute(vm.DisplayedStations[0]));
        var popup = Assert.IsType<StationDetailsPopup>(Assert.Single(PopupExtensions.OpenPopups));
        Assert.Same(vm.DisplayedStations[0], ((StationDetailsViewModel)popup.BindingContext).StationDetails);
        var buttons = Phone.Run(() => popup.GetVisualTreeDescendants().OfType<Button>().ToList());

        var culture = Phone.Run(() => CultureInfo.CurrentCulture);
        Phone.Run(() => CultureInfo.CurrentCulture = new CultureInfo("fr-FR"));
        try { Click(buttons.Single(b => b.Text == AppResources.route)); }
        finally { Phone.Run(() => CultureInfo.CurrentCulture = culture); }
        Assert.Equal("https://www.google.com/maps/search/?api=1&query=34.5,-6.25", Assert.Single(Phone.LaunchedUris).AbsoluteUri);

        Phone.CanLaunch = false;
        Click(buttons.Single(b => b.Text == AppResources.route));
        Phone.WaitUntil(() => Phone.Alerts.Count == 1);
        Assert.DoesNotContain('\uFFFD', Phone.Alerts[0].Message);
        Assert.Single(Phone.LaunchedUris);

        Click(buttons.Single(b => b.Text == "✕"));
        Assert.Empty(PopupExtensions.OpenPopups);
    }
}
