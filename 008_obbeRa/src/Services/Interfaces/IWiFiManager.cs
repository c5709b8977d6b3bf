/*
 * Declares hotspot switching and reconnection by SSID and WPA key, current-hotspot queries, Wi-Fi
 * status and a network lookup that returns a bool.
 */
using obbeRa.Models;

namespace obbeRa.Services.Interfaces
{
    public interface IWiFiManager
    {
        void ConnectToHotspot(string oldssid, string newssid, string wpaKey);
        void ReconnectToHotspot(string ssid, string wpaKey);
        void RequestCurrentHotspot();
        string ConnectedToWhichHotspot();
        WiFiStatus GetWiFiStatus();
        bool GetWiFiNetworks();
    }
}
