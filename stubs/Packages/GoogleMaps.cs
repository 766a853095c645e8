// Stand-in for the Xamarin.Forms.GoogleMaps package (the map control), which no registry here
// serves. On a phone a renderer draws the map; here the map only keeps what the app sets on it.
using System;
using System.Collections.ObjectModel;
using System.IO;

namespace Xamarin.Forms.GoogleMaps
{
    public enum MapType { Street }

    public enum PinType { Place }

    public struct Position
    {
        public Position(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }
    }

    public struct Distance
    {
        public double Meters { get; private set; }

        public static Distance FromMeters(double meters) => new Distance { Meters = meters };

        public static Distance FromMiles(double miles) => FromMeters(miles * 1609.344);
    }

    public class MapSpan
    {
        public Position Center { get; private set; }
        public Distance Radius { get; private set; }

        public static MapSpan FromCenterAndRadius(Position center, Distance radius) =>
            new MapSpan { Center = center, Radius = radius };
    }

    public class BitmapDescriptor
    {
        public Stream Stream { get; internal set; }
    }

    public static class BitmapDescriptorFactory
    {
        /// <summary>A renderer reads the stream once, from where it stands to its end, to draw the
        /// icon; this reads it here and keeps what it read.</summary>
        public static BitmapDescriptor FromStream(Stream stream)
        {
            var image = new MemoryStream();
            stream.CopyTo(image);
            return new BitmapDescriptor { Stream = image };
        }
    }

    public class Pin
    {
        public PinType Type { get; set; }
        public string Label { get; set; }
        public string Address { get; set; }
        public Position Position { get; set; }
        public BitmapDescriptor Icon { get; set; }

        public event EventHandler Clicked;

        /// <summary>A tap on the pin's info window, as the renderer reports it.</summary>
        public void SendTap() => Clicked?.Invoke(this, EventArgs.Empty);
    }

    public class UiSettings
    {
        public bool MyLocationButtonEnabled { get; set; }
    }

    public class Map : View
    {
        public bool MyLocationEnabled { get; set; }
        public UiSettings UiSettings { get; } = new UiSettings();
        public ObservableCollection<Pin> Pins { get; } = new ObservableCollection<Pin>();
        public Pin SelectedPin { get; set; }

        /// <summary>The region the map was last moved to.</summary>
        public MapSpan VisibleRegion { get; private set; }

        public void MoveToRegion(MapSpan mapSpan, bool animate = true) => VisibleRegion = mapSpan;
    }
}
