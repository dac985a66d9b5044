// Stands in for Plugin.Geolocator (CrossGeolocator): a position from the phone's GPS (Headless.Latitude/Longitude/
// Accuracy, GPS on/off = Headless.GpsEnabled). A fix less accurate than DesiredAccuracy is returned when the timeout
// ends, as the plugin keeps listening for a better one until then.
using System;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;
using Xamarin.Forms.Platform.Android;

namespace Plugin.Geolocator.Abstractions
{
    public enum GeolocationError { PositionUnavailable, Unauthorized }

    public class GeolocationException : Exception
    {
        public GeolocationException(GeolocationError error) : base("A geolocation error occurred: " + error) { Error = error; }
        public GeolocationError Error { get; }
    }

    public class Position
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double Accuracy { get; set; }
        public DateTimeOffset Timestamp { get; set; }
    }

    public interface IGeolocator
    {
        double DesiredAccuracy { get; set; }
        bool IsGeolocationAvailable { get; }
        bool IsGeolocationEnabled { get; }
        Task<Position> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? token = null, bool includeHeading = false);
    }
}

namespace Plugin.Geolocator
{
    public static partial class CrossGeolocator
    {
        public static IGeolocator Current { get; } = new GeolocatorImplementation();
    }

    internal sealed class GeolocatorImplementation : IGeolocator
    {
        public double DesiredAccuracy { get; set; } = 100;
        /// <summary>
        /// Always true here, whereas the plugin's Android version needs the location manager to
        /// list at least one provider.
        /// </summary>
        public bool IsGeolocationAvailable => true;
        /// <summary>
        /// Only GPS counts here, whereas the plugin's Android version accepts any enabled provider
        /// other than the passive one.
        /// </summary>
        public bool IsGeolocationEnabled => LocationManager.IsProviderEnabled(Android.Locations.LocationManager.GpsProvider);

        private static Android.Locations.LocationManager LocationManager =>
            (Android.Locations.LocationManager)Android.App.Application.Context.GetSystemService(Android.Content.Context.LocationService);

        public async Task<Position> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? token = null, bool includeHeading = false)
        {
            if (!IsGeolocationEnabled) throw new GeolocationException(GeolocationError.PositionUnavailable);
            var cancel = token ?? CancellationToken.None;
            if (Headless.Accuracy > DesiredAccuracy && timeout.HasValue)
                await Task.Delay(timeout.Value, cancel);
            cancel.ThrowIfCancellationRequested();
            return new Position { Latitude = Headless.Latitude, Longitude = Headless.Longitude, Accuracy = Headless.Accuracy, Timestamp = DateTimeOffset.UtcNow };
        }
    }
}
