// Stand-in for Xamarin.Essentials' Location, Placemark, maps and Geolocation: the GPS gives the position the host sets in Geolocation.Current.
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum DistanceUnits
    {
        Kilometers,
        Miles
    }

    public class Location
    {
        public Location()
        {
        }

        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
            Timestamp = DateTimeOffset.UtcNow;
        }

        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public DateTimeOffset Timestamp { get; set; }

        // Great-circle (haversine) distance on a sphere of the earth's mean radius, 6371 km.
        public static double CalculateDistance(Location locationStart, Location locationEnd, DistanceUnits units)
        {
            var lat1 = locationStart.Latitude * Math.PI / 180;
            var lat2 = locationEnd.Latitude * Math.PI / 180;
            var dLat = lat2 - lat1;
            var dLon = (locationEnd.Longitude - locationStart.Longitude) * Math.PI / 180;
            var h = Math.Pow(Math.Sin(dLat / 2), 2) + Math.Cos(lat1) * Math.Cos(lat2) * Math.Pow(Math.Sin(dLon / 2), 2);
            var kilometers = 2 * 6371 * Math.Asin(Math.Sqrt(h));
            return units == DistanceUnits.Miles ? kilometers / 1.609344 : kilometers;
        }
    }

    public class Placemark
    {
        public Location Location { get; set; }
        public string FeatureName { get; set; }
        public string Thoroughfare { get; set; }
        public string Locality { get; set; }
        public string AdminArea { get; set; }
        public string PostalCode { get; set; }
    }

    public class MapLaunchOptions
    {
        public string Name { get; set; }

        public NavigationMode NavigationMode { get; set; }
    }

    public enum NavigationMode
    {
        None,
        Driving,
        Walking
    }

    public static class LocationExtensions
    {
        public static double CalculateDistance(this Location locationStart, Location locationEnd, DistanceUnits units) => Location.CalculateDistance(locationStart, locationEnd, units);

        /// <summary>
        /// NavigationMode in options is ignored here, while Xamarin.Essentials uses it to ask the
        /// maps app for directions.
        /// </summary>
        public static Task OpenMapsAsync(this Location location, MapLaunchOptions options) =>
            Launcher.Open(string.Format(CultureInfo.InvariantCulture, "geo:{0},{1}?q={2}", location.Latitude, location.Longitude, Uri.EscapeDataString(options?.Name ?? "")));
    }

    public static class PlacemarkExtensions
    {
        /// <summary>
        /// options is ignored here, so Name and NavigationMode have no effect, unlike in
        /// Xamarin.Essentials.
        /// </summary>
        public static Task OpenMapsAsync(this Placemark placemark, MapLaunchOptions options) =>
            Launcher.Open("geo:0,0?q=" + Uri.EscapeDataString(string.Join(" ", placemark.Thoroughfare, placemark.Locality, placemark.AdminArea, placemark.PostalCode)));
    }

    public enum GeolocationAccuracy
    {
        Default,
        Lowest,
        Low,
        Medium,
        High,
        Best
    }

    public class GeolocationRequest
    {
        public GeolocationRequest(GeolocationAccuracy accuracy)
        {
            DesiredAccuracy = accuracy;
        }

        public GeolocationAccuracy DesiredAccuracy { get; set; }
    }

    public static class Geolocation
    {
        // The position this machine's GPS reports, set by the host; null: no fix.
        public static Location Current { get; set; }

        public static Task<Location> GetLastKnownLocationAsync() => Task.FromResult(Current);

        /// <summary>
        /// The request's accuracy is ignored here and no permission is asked for.
        /// Xamarin.Essentials passes the accuracy to the platform and can throw when location is
        /// turned off or not permitted.
        /// </summary>
        public static Task<Location> GetLocationAsync(GeolocationRequest request, CancellationToken cancelToken)
        {
            cancelToken.ThrowIfCancellationRequested();
            var fix = Current;
            return Task.FromResult(fix == null ? null : new Location(fix.Latitude, fix.Longitude));
        }
    }

    // Named by an alias in the app; nothing uses it.
    public struct Point
    {
    }
}
