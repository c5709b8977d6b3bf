/*
 * Measures great-circle distance between geolocator positions and tests fence containment by
 * passing the fence itself as the second position, since GeoFence derives from Position. The
 * IsEmpty overloads apply one test to three position types, treating only exactly zero latitude
 * and longitude as empty.
 */
using System;

namespace obbeRa.Locator.Extensions
{
    public enum DistanceUnitEnum
    {
        Meters,
        Feet
    }

    public static class PositionExtensions
    {
        /// <summary>
        /// Great-circle (haversine) distance between two positions.
        /// </summary>
        public static double DistanceTo(this Plugin.Geolocator.Abstractions.Position position, Plugin.Geolocator.Abstractions.Position other, DistanceUnitEnum unit)
        {
            double ToRadians(double degrees) => degrees * Math.PI / 180;
            var dLat = ToRadians(other.Latitude - position.Latitude);
            var dLon = ToRadians(other.Longitude - position.Longitude);
            // Example: two points one degree of latitude apart on one meridian give dLat about
            // 0.01745, a about 7.6e-5, and roughly 111,195 m.
            var a = Math.Pow(Math.Sin(dLat / 2), 2)
                    + Math.Cos(ToRadians(position.Latitude)) * Math.Cos(ToRadians(other.Latitude)) * Math.Pow(Math.Sin(dLon / 2), 2);
            // 6371000 is the mean Earth radius in meters.
            var meters = 6371000 * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
            // Any unit other than Feet yields meters.
            return unit == DistanceUnitEnum.Feet ? meters * 3.28084 : meters;
        }

        /// <summary>
        /// Inside when the distance to the fence's centre, in feet, is within its radius.
        /// </summary>
        public static bool IsPositionWithinGeofence(this Plugin.Geolocator.Abstractions.Position position, obbeRa.Models.GeoFence geoFence, ref double distanceFt)
        {
            // distanceFt is written whether or not the point is inside, and Radius is compared as
            // feet.
            distanceFt = position.DistanceTo(geoFence, DistanceUnitEnum.Feet);
            return distanceFt <= geoFence.Radius;
        }

        public static bool IsEmpty(this Plugin.Geolocator.Abstractions.Position position)
        {
            // Only exactly (0, 0) counts as empty; a zero latitude with any other longitude does
            // not.
            if (position.Latitude.Equals(0))
                return position.Longitude.Equals(0);

            return false;
        }

        public static bool IsEmpty(this Xamarin.Forms.Maps.Position position)
        {
            if (position.Latitude.Equals(0))
                return position.Longitude.Equals(0);

            return false;
        }

        public static bool IsEmpty(this Xamarin.Essentials.Location position)
        {
            if (position.Latitude.Equals(0))
                return position.Longitude.Equals(0);

            return false;
        }
    }
}
