using System;

namespace obbeRa.Locator.Extensions
{
    public static class PositionExtensions
    {
        public static bool IsEmpty(this Plugin.Geolocator.Abstractions.Position position)
        {
            // Exact comparison: both coordinates must be exactly zero, so a position near the
            // origin counts as set, and NaN coordinates never count as empty.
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

        /// <summary>
        /// Location is a class, so a null location throws here.
        /// </summary>
        public static bool IsEmpty(this Xamarin.Essentials.Location position)
        {
            if (position.Latitude.Equals(0))
                return position.Longitude.Equals(0);

            return false;
        }
    }
}
