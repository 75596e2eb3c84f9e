// Stand-in for Microsoft.Maui.Controls.Maps (not served by the registry): a map that holds its pins
// and the region it shows, without drawing anything.
using System.Collections.ObjectModel;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Maps;

namespace Microsoft.Maui.Maps
{
    public readonly struct Distance(double meters)
    {
        public double Meters { get; } = meters;
        public double Kilometers => Meters / 1000;
        public static Distance FromKilometers(double kilometers) => new(kilometers * 1000);
    }

    public sealed class MapSpan(Location center, Distance radius)
    {
        public Location Center { get; } = center;
        public Distance Radius { get; } = radius;
        public static MapSpan FromCenterAndRadius(Location center, Distance radius) => new(center, radius);
    }
}

namespace Microsoft.Maui.Controls.Maps
{
    public enum PinType { Place }

    public class Pin : Element
    {
        public string Label { get; set; } = string.Empty;
        public string Address { get; set; } = string.Empty;
        public Location Location { get; set; } = new();
        public PinType Type { get; set; }
    }

    public class Map : View
    {
        public IList<Pin> Pins { get; } = new ObservableCollection<Pin>();
        public MapSpan? VisibleRegion { get; private set; }
        /// <summary>
        /// Sets VisibleRegion at once, unlike MAUI, where the platform map sets it only after it
        /// has moved.
        /// </summary>
        public void MoveToRegion(MapSpan mapSpan) => VisibleRegion = mapSpan;
    }
}

namespace Microsoft.Maui.Controls.Hosting
{
    public static class AppHostBuilderExtensions
    {
        /// <summary>
        /// Registers nothing, unlike MAUI, whose version adds the map handlers.
        /// </summary>
        public static MauiAppBuilder UseMauiMaps(this MauiAppBuilder builder) => builder;
    }
}
