/*
 * Reads and changes the device's Wi-Fi connection, taking a different Android API path for each OS
 * version. Current-SSID requests publish WiFiChangedEvent, directly on older versions or later
 * through SolneRenSSIDCallback on API 31 and above. Connect and reconnect requests use network
 * suggestions plus a specifier-based NetworkRequest on API 29 and above, and saved
 * WifiConfiguration entries below that. SolneRenNetworkCallback binds the process to any network
 * granted to those requests. Scanning publishes an empty WiFiNetworkScanCompleteEvent list on API
 * 29 and above, while older scans report through the SCAN_RESULTS handling in
 * WifiBroadcastReceiver.
 */
using System;
using System.Linq;
using Android.Content;
using Android.Net;
using Android.Net.Wifi;
using Android.OS;
using Plugin.CurrentActivity;
using obbeRa.Droid.Resources;
using obbeRa.Extensions;
using obbeRa.Models;
using obbeRa.Models.Events;
using obbeRa.Services.Interfaces;
using obbeRa.Services.Interfaces.Settings;
using Prism.Events;

namespace obbeRa.Droid.Services.WiFi
{
    public class WiFiManager : IWiFiManager
    {
        private readonly IEventAggregator eventAggregator;
        private readonly IInstrumentation instrumentation;
        private readonly IAppSettings appSettings;
        /// <summary>
        /// The SSID callback registered by the last RequestCurrentHotspot call on API 31 and above;
        /// it is unregistered before a new one replaces it, so registrations do not pile up.
        /// </summary>
        private SolneRenSSIDCallback ssidCallback;

        public WiFiManager(IEventAggregator eventAggregator, IInstrumentation instrumentation, IAppSettings appSettings)
        {
            this.eventAggregator = eventAggregator;
            this.instrumentation = instrumentation;
           this.appSettings = appSettings;
        }

        /// <summary>
        /// Publishes the current SSID through WiFiChangedEvent, or the not-connected resource text
        /// when there is no Wi-Fi link. On API 31 and above this method returns without publishing;
        /// SolneRenSSIDCallback publishes later.
        /// </summary>
        public void RequestCurrentHotspot()
        {

            // Default that is published when no path finds a Wi-Fi SSID.
            var ssid = AppResources.WiFiManager_NotConnected;

            try
            {
                var cm = (ConnectivityManager)CrossCurrentActivity.Current.Activity.GetSystemService(Context.ConnectivityService);
                // Versions are checked newest first: API 31 and above, then 26 to 30, then older
                // versions.
                if ((int)Build.VERSION.SdkInt >= 31) //android 12
                {
                    instrumentation.Verbose("Getting SSID for API 31 and above", "NETWORKING");
                    if (ssidCallback != null)
                    {
                        try
                        {
                            // Unregistering a callback that the system no longer holds throws
                            // IllegalArgumentException, which is ignored because only removal is
                            // wanted.
                            cm.UnregisterNetworkCallback(ssidCallback);
                        }
                        catch (Java.Lang.IllegalArgumentException)
                        {
                        }
                    }
                    // The callback does the rest: GetSSID publishes the not-connected text,
                    // registers for Wi-Fi updates, or publishes nothing when there is no active
                    // network, so the method returns before the final publish.
                    var callback = new SolneRenSSIDCallback(cm, eventAggregator);
                    ssidCallback = callback;
                    callback.GetSSID();
                    return;
                }
                else if ((int)Build.VERSION.SdkInt >= 26)
                {
                    instrumentation.Verbose("Getting SSID for API 26 and above", "NETWORKING");
                    var network = cm.ActiveNetwork;
                    if (network != null)
                    {
                        // Only an active network carried over Wi-Fi counts; mobile data leaves the
                        // not-connected text in place.
                        if (cm.GetNetworkCapabilities(network)?.HasTransport(TransportType.Wifi) == true)
                        {
                            var wifiManager = (WifiManager)CrossCurrentActivity.Current.Activity.GetSystemService(Context.WifiService);
                            var wifiInfo = wifiManager.ConnectionInfo;
                            if (wifiInfo != null && !string.IsNullOrEmpty(wifiInfo.SSID))
                            {
                                // The system reports SSIDs wrapped in double quotes, so "Depot"
                                // becomes Depot.
                                ssid = wifiInfo.SSID.Replace("\"", "");
                            }

                        }
                    }
                }
                else
                {
                    try
                    {
                        instrumentation.Verbose("Getting SSID for API 21 and above", "NETWORKING");
                        // Below API 26 only the connection state is checked, not the transport, so
                        // any connected network leads to reading the Wi-Fi SSID.
                        var connectedNetwork = cm.ActiveNetworkInfo;
                        if (connectedNetwork != null && connectedNetwork.IsConnected)
                        {
                            var wifiManager = (WifiManager)CrossCurrentActivity.Current.Activity.GetSystemService(Context.WifiService);
                            var wifiInfo = wifiManager.ConnectionInfo;
                            if (wifiInfo != null && !string.IsNullOrEmpty(wifiInfo.SSID))
                            {
                                ssid = wifiInfo.SSID.Replace("\"", "");
                            }
                        }
                    }
                    catch (NullReferenceException)
                    {
                        ssid = AppResources.WiFiManager_NotConnected;
                    }
                }
            }
            catch (NullReferenceException)
            {
                ssid = AppResources.WiFiManager_NotConnected;
            }


            // Quotes are stripped again, and null becomes empty, before publishing.
            eventAggregator.GetEvent<WiFiChangedEvent>()?.Publish((ssid ?? "").Replace("\"", ""));
        }

        public string ConnectedToWhichHotspot()
        {
            // Returns the SSID stored in app settings rather than asking the system, so it can
            // differ from what RequestCurrentHotspot publishes.
            var ssid=  appSettings.CurrentSSID;

            return ssid;
        }

        // Connect to hotspot, forgetting the current and the previous hotspot profiles
        public void ConnectToHotspot(string oldssid, string newssid, string wpaKey)
        {
            // A blank target SSID makes the call do nothing on every OS version.
            if (string.IsNullOrWhiteSpace(newssid))
            {
                return;
            }

            var wifi = (WifiManager)CrossCurrentActivity.Current.Activity.GetSystemService(Context.WifiService);
            // An empty key is replaced with a fixed passphrase so every builder below receives
            // one; the same key is used for the current, old and new SSIDs.
            if (string.IsNullOrEmpty(wpaKey))
            {
                wpaKey = "PLACEHOLDER_WPA_KEY";
            }
            if ((int)Build.VERSION.SdkInt >= 29)
            {
                try
                {
                    var cm = (ConnectivityManager)CrossCurrentActivity.Current.Activity.GetSystemService(Context.ConnectivityService);
                    // The current SSID has its quotes stripped so that its suggestion names the
                    // bare SSID, as oldssid and newssid do.
                    var currentssid = wifi.ConnectionInfo.SSID;
                    var cssp = new WifiNetworkSuggestion.Builder()
                               .SetSsid(currentssid.Replace("\"", ""))
                               .SetWpa2Passphrase(wpaKey)
                               .Build();
                    var l = new System.Collections.Generic.List<WifiNetworkSuggestion>();
                    l.Add(cssp);

                    if (!string.IsNullOrWhiteSpace(oldssid))
                    {
                        var oldssp=new WifiNetworkSuggestion.Builder()
                               .SetSsid(oldssid)
                               .SetWpa2Passphrase(wpaKey)
                               .Build();
                        l.Add(oldssp);
                        
                    }

                    // Drops any suggestions for the current and old SSIDs before suggesting only
                    // the new one.
                    wifi.RemoveNetworkSuggestions(l);

                    var ssp = new WifiNetworkSuggestion.Builder()
                                .SetSsid(newssid)
                                .SetWpa2Passphrase(wpaKey)
                                .Build();
                    // The suggestion lets the system join newssid on its own later; the
                    // NetworkRequest below asks for it now.
                    wifi.AddNetworkSuggestions(new System.Collections.Generic.List<WifiNetworkSuggestion> { ssp });

                    var wifiNetworkSpecifier = new WifiNetworkSpecifier.Builder()
                                 .SetSsid(newssid)
                                 .SetWpa2Passphrase(wpaKey)
                                 .Build();

                    // The request matches only a Wi-Fi network with the given SSID and key that
                    // offers internet access and is not metered.
                    var nr = new NetworkRequest.Builder()
                                              .AddTransportType(TransportType.Wifi)
                                              .SetNetworkSpecifier(wifiNetworkSpecifier)
                                              .AddCapability(NetCapability.Internet)
                                              .AddCapability(NetCapability.NotMetered)
                                              .Build();

                    // Once the network is available, SolneRenNetworkCallback binds the whole
                    // process to it, so later app traffic goes over this hotspot.
                    cm.RequestNetwork(nr, new SolneRenNetworkCallback());

                }


                catch (Exception ex)
                {

                    // Any failure on this path is logged and swallowed, so callers get no signal
                    // that the connection was not started.
                    instrumentation.Info("Error connecting to hotspot " + newssid + ": " + ex.Message, "MOBILE");

                }
            }
            else
            {
                // Below API 29, the saved configuration of the current network is removed by its
                // id first.
                var cssid = wifi.ConnectionInfo.NetworkId;

                var rm = wifi.RemoveNetwork(cssid);

                if (!string.IsNullOrWhiteSpace(oldssid))
                {
                    // Saved configurations may hold the SSID bare or in quotes, so both forms of
                    // oldssid are matched, and each match is removed.
                    var cids = wifi.ConfiguredNetworks?.Where(n => n.Ssid == oldssid || n.Ssid == string.Format("\"{0}\"", oldssid))?.ToList();
                    if (cids == null)
                    {
                        cids = new System.Collections.Generic.List<WifiConfiguration>();
                    }

                    foreach (var cid in cids)
                    {
                        rm = wifi.RemoveNetwork(cid.NetworkId);
                    }
                }


                if (!string.IsNullOrWhiteSpace(newssid))
                {
                    // WifiConfiguration expects the SSID and the pre-shared key wrapped in double
                    // quotes, so Depot becomes "Depot".
                    var wc = new WifiConfiguration()
                    {
                        Ssid = string.Format("\"{0}\"", newssid),
                        PreSharedKey = string.Format("\"{0}\"", wpaKey)
                    };
                    
                    var ad = wifi.AddNetwork(wc);

                   

                 
                    // Disconnecting, enabling the new id with true so that other networks are
                    // disabled, then reconnecting forces the switch to the new entry.
                    wifi.Disconnect();

                     wifi.EnableNetwork(ad, true);

                    wifi.Reconnect();

                }
            }

        }

        public void ReconnectToHotspot(string ssid, string wpaKey)
        {
            if (string.IsNullOrWhiteSpace(ssid))
            {
                return;
            }

            // On API 29 and above, a specifier request both reconnects and, through
            // SolneRenNetworkCallback, rebinds the process; no suggestion is changed here.
            if ((int)Build.VERSION.SdkInt >= 29)
            {
                try
                {
                    var cm = (ConnectivityManager)CrossCurrentActivity.Current.Activity.GetSystemService(Context.ConnectivityService);
                    if (string.IsNullOrEmpty(wpaKey))
                    {
                        wpaKey = "PLACEHOLDER_WPA_KEY";
                    }
                    var wifiNetworkSpecifier = new WifiNetworkSpecifier.Builder()
                                 .SetSsid(ssid)
                                 .SetWpa2Passphrase(wpaKey)
                                 .Build();

                    var nr = new NetworkRequest.Builder()
                                              .AddTransportType(TransportType.Wifi)
                                              .SetNetworkSpecifier(wifiNetworkSpecifier)
                                              .AddCapability(NetCapability.Internet)
                                              .AddCapability(NetCapability.NotMetered)
                                              .Build();

                    cm.RequestNetwork(nr, new SolneRenNetworkCallback());
                }
                catch (Exception ex)
                {

                    instrumentation.Info("Error trying to reconnect to hotspot " + ssid + ": " + ex.Message, "MOBILE");

                }
            }
            else
            {
                var wifi = (WifiManager)CrossCurrentActivity.Current.Activity.GetSystemService(Context.WifiService);
                // Below API 29 the SSID and key are not used; the system re-joins from its saved
                // configurations.
                wifi.Reassociate();
                wifi.Reconnect();
            }

        }

        public WiFiStatus GetWiFiStatus()
        {
          
            var wifi = (WifiManager)CrossCurrentActivity.Current.Activity.GetSystemService(Context.WifiService);
            var info = wifi.ConnectionInfo;
            WiFiSignalStrength signalStrength;
            // Uses the same level mapping as the RSSI handling in WifiBroadcastReceiver, so both
            // report on the same 0..3 scale.
            if ((int)Build.VERSION.SdkInt >= 30)
            {
                var curRssi = wifi.CalculateSignalLevel(info.Rssi);
                var maxRssi = wifi.MaxSignalLevel;
               signalStrength= (WiFiSignalStrength) curRssi.MapValueFromRangeToRange(0, maxRssi, 0, 3);
            }
            else
            {
                signalStrength = (WiFiSignalStrength) WifiManager.CalculateSignalLevel(info.Rssi, 4);
            }

            // Rssi keeps the raw dBm value alongside the reduced SignalStrength.
            var wifiStatus = new WiFiStatus
            {
                LinkSpeed = info.LinkSpeed,
                Rssi = info.Rssi,
                SupplicantState = info.SupplicantState.ToString(),
                SignalStrength = signalStrength
            };

            return wifiStatus;
        }

        public bool GetWiFiNetworks()
        {
            // Above API 28 no scan is started; an empty list is published at once and true is
            // returned, so listeners still get a completion event.
            if ((int)Build.VERSION.SdkInt > 28)
            {
                eventAggregator
                    .GetEvent<WiFiNetworkScanCompleteEvent>()
                    .Publish(new System.Collections.Generic.List<string>());
                return true;
            }

            try
            {
                var wifiManager = (WifiManager)CrossCurrentActivity.Current.Activity.GetSystemService(Context.WifiService);

                // The result only says whether the scan started; the SSIDs arrive later through
                // the SCAN_RESULTS broadcast handled by WifiBroadcastReceiver.
                var success = wifiManager.StartScan();
                
                return success;
            }
            catch
            {
                // On failure the empty list is published and true is returned, so callers cannot
                // tell this case apart from the API 29 path.
                eventAggregator
                    .GetEvent<WiFiNetworkScanCompleteEvent>()
                    .Publish(new System.Collections.Generic.List<string>());
                return true;
            }
        }
    }

    /// <summary>
    /// Callback for the connect and reconnect requests. Binding happens on every OnAvailable, and
    /// this class never unbinds the process, so the process stays on that network.
    /// </summary>
    public class SolneRenNetworkCallback : ConnectivityManager.NetworkCallback
    {
        public override void OnAvailable(Network network)
        {
            base.OnAvailable(network);

            var cm = (ConnectivityManager)CrossCurrentActivity.Current.Activity.GetSystemService(Context.ConnectivityService);

            // API 23 and above use the instance method; older versions use the static equivalent.
            if ((int)Build.VERSION.SdkInt >= 23)
            {
                cm.BindProcessToNetwork(network);
            }
            else
            {
                ConnectivityManager.SetProcessDefaultNetwork(network);
            }
        }
    }

    /// <summary>
    /// Reports the SSID on API 31 and above, where WifiInfo arrives through the network
    /// capabilities passed to a callback. GetSSID checks the active network and registers this
    /// object, and OnCapabilitiesChanged then publishes each SSID it sees.
    /// </summary>
    public class SolneRenSSIDCallback : ConnectivityManager.NetworkCallback
    {
        private ConnectivityManager _cm;
        private readonly IEventAggregator eventAggregator;
        private string _ssid = AppResources.WiFiManager_NotConnected;

        public SolneRenSSIDCallback(ConnectivityManager cm, IEventAggregator eventAggregator) : base((int)TransportType.Wifi)
        {
            _cm = cm;
            this.eventAggregator = eventAggregator;
        }

        public void GetSSID()
        {
            var network = _cm.ActiveNetwork;
            // With no active network, nothing is published at all.
            if (network != null)
            {
                var cap = _cm.GetNetworkCapabilities(network);
                if (cap?.HasTransport(TransportType.Wifi) != true)
                {
                        eventAggregator.GetEvent<WiFiChangedEvent>()?.Publish(AppResources.WiFiManager_NotConnected);
                        return;
                }

                var nr = new NetworkRequest.Builder()
                             .AddTransportType(TransportType.Wifi)
                             .Build();

                // Registers this object; the system then calls OnCapabilitiesChanged, possibly
                // many times, until RequestCurrentHotspot unregisters it.
                _cm.RequestNetwork(nr, this);
            }
        }

        public override void OnCapabilitiesChanged(Network network, Android.Net.NetworkCapabilities networkCapabilities)
        {
            base.OnCapabilitiesChanged(network, networkCapabilities);
            // Capabilities without a WifiInfo publish the not-connected text instead.
            if (networkCapabilities.TransportInfo is WifiInfo wifi)
            {
                var ssid = wifi.SSID.Trim('"', '"');
                var bssid = wifi.BSSID;
                Android.Util.Log.Verbose("GO_ROAM", "Wifi changed to '{0}'", (ssid ?? "").Replace("\"", ""));

                eventAggregator.GetEvent<WiFiChangedEvent>()?.Publish((ssid ?? "").Replace("\"", ""));
            }
            else
            {
                eventAggregator.GetEvent<WiFiChangedEvent>()?.Publish(AppResources.WiFiManager_NotConnected);
            }
        }
    }

}
