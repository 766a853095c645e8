// Stand-ins for the device plugins no registry here serves: Xam.Plugin.Geolocator,
// Xam.Plugin.Connectivity, Xam.Plugins.Messaging, Xam.Plugin.ExternalMaps, Plugin.Share and
// Xam.Plugin.LatestVersion. Their state is set by the phone's start or a test; what they are
// asked to do prints in one line and is kept as LastRequest.
using System;
using System.Threading.Tasks;
using Plugin.ExternalMaps.Abstractions;
using Plugin.Geolocator.Abstractions;
using Plugin.Share.Abstractions;

namespace Plugin
{
    public abstract class DeviceStandIn
    {
        public string LastRequest { get; private set; }

        protected void Request(string line)
        {
            LastRequest = line;
            Console.WriteLine(line);
        }
    }
}

namespace Plugin.Geolocator.Abstractions
{
    public class Position
    {
        public Position(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }
    }
}

namespace Plugin.Geolocator
{
    public class GeolocatorImplementation
    {
        public bool IsGeolocationEnabled { get; set; }
        public Position Position { get; set; }

        /// <summary>
        /// The timeout is ignored, and the Position that was set is returned at once, even if it is
        /// null. The real plugin waits for a GPS fix within the timeout.
        /// </summary>
        public async Task<Position> GetPositionAsync(TimeSpan? timeout = null)
        {
            // A fix takes a moment on a phone; the caller goes on after others' work.
            await Task.Yield();
            return Position;
        }
    }

    public static class CrossGeolocator
    {
        public static GeolocatorImplementation Current { get; } = new GeolocatorImplementation();
    }
}

namespace Plugin.Connectivity
{
    public class ConnectivityImplementation
    {
        public bool IsConnected { get; set; }
    }

    public static class CrossConnectivity
    {
        public static ConnectivityImplementation Current { get; } = new ConnectivityImplementation();
    }
}

namespace Plugin.Messaging
{
    public class PhoneDialer : DeviceStandIn
    {
        /// <summary>
        /// This is always true in this stub, while the real plugin reports whether the device can
        /// place calls.
        /// </summary>
        public bool CanMakePhoneCall => true;

        public void MakePhoneCall(string number, string name) => Request($"dial {number} ({name})");
    }

    public class MessagingImplementation
    {
        public PhoneDialer PhoneDialer { get; } = new PhoneDialer();
    }

    public static class CrossMessaging
    {
        public static MessagingImplementation Current { get; } = new MessagingImplementation();
    }
}

namespace Plugin.ExternalMaps.Abstractions
{
    public enum NavigationType { Walking }
}

namespace Plugin.ExternalMaps
{
    public class ExternalMapsImplementation : DeviceStandIn
    {
        public Task<bool> NavigateTo(string name, double latitude, double longitude, NavigationType navigationType)
        {
            Request($"directions ({navigationType}) to {name} at {latitude}, {longitude}");
            return Task.FromResult(true);
        }
    }

    public static class CrossExternalMaps
    {
        public static ExternalMapsImplementation Current { get; } = new ExternalMapsImplementation();
    }
}

namespace Plugin.Share.Abstractions
{
    public class ShareMessage
    {
        public string Title { get; set; }
        public string Text { get; set; }
        public string Url { get; set; }
    }
}

namespace Plugin.Share
{
    public class ShareImplementation : DeviceStandIn
    {
        public Task<bool> Share(ShareMessage message)
        {
            Request($"share {message.Title}: {message.Text} {message.Url}");
            return Task.FromResult(true);
        }
    }

    public static class CrossShare
    {
        /// <summary>
        /// This is fixed at true here, while in the real plugin it depends on the platform.
        /// </summary>
        public static bool IsSupported => true;
        public static ShareImplementation Current { get; } = new ShareImplementation();
    }
}

namespace Plugin.LatestVersion.Abstractions
{
    public class LatestVersionImplementation : DeviceStandIn
    {
        public Task OpenAppInStore()
        {
            Request("store: open the app's page");
            return Task.CompletedTask;
        }
    }
}

namespace Plugin.LatestVersion
{
    public static class CrossLatestVersion
    {
        public static Abstractions.LatestVersionImplementation Current { get; } = new Abstractions.LatestVersionImplementation();
    }
}
