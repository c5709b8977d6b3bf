/*
 * Outcome of a geofence check: whether it passed and whether a warning was raised.
 */
namespace obbeRa.Models.ViewModels
{
    public class GeoFenceTestResult
    {
        public GeoFenceTestResult()
        {
        }

        public bool Ok { get; set; }

        public bool WasWarned { get; set; }
    }
}
