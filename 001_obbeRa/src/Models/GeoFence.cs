/*
 * A fence is a centre position plus an integer radius, compared in feet.
 */
namespace obbeRa.Models
{
    public class GeoFence : Plugin.Geolocator.Abstractions.Position
    {
        public int Radius { get; set; }

        public GeoFence() { }
    }
}
