/*
 * Snapshot of a Wi-Fi link: link speed, RSSI, supplicant state and signal strength category.
 */
namespace obbeRa.Models
{
    public class WiFiStatus
    {
        public WiFiStatus()
        {

        }

        public int LinkSpeed { get; set; }

        public int Rssi { get; set; }

        public string SupplicantState { get; set; }

        public WiFiSignalStrength SignalStrength { get; set; }

        /// <summary>
        /// Renders all four values as semicolon-separated name:value pairs.
        /// </summary>
        public override string ToString()
            => $"LinkSpeed:{LinkSpeed};Rssi:{Rssi};SupplicantState:{SupplicantState};SignalStrength:{SignalStrength}";
    }
}
