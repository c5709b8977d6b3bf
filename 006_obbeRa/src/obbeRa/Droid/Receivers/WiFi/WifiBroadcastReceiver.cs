/*
 * Turns system Wi-Fi broadcasts into app events. Connection and Wi-Fi state changes make the
 * IWiFiManager from the app container re-read the current hotspot. Signal changes are reduced to a
 * four-step WiFiSignalStrength and published only when the step changes. Scan results are reduced
 * to a list of distinct, non-blank SSIDs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net.Wifi;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using obbeRa.Extensions;
using obbeRa.Models;
using obbeRa.Models.Events;
using obbeRa.Services.Interfaces;
using Java.Net;
using Plugin.CurrentActivity;
using Prism.Common;
using Prism.Events;
using Unity;
using Context = Android.Content.Context;

namespace obbeRa.Droid.Receivers.WiFi
{
    public class WifiBroadcastReceiver : BroadcastReceiver, IWifiReceiver
    {
        /// <summary>
        /// Static, so the last published strength is shared across receiver instances and survives
        /// re-registration.
        /// </summary>
        private static WiFiSignalStrength lastRssi = WiFiSignalStrength.None;

        public override void OnReceive(Context context, Intent intent)
        {
            var action = intent.Action;
            if ("android.net.wifi.STATE_CHANGE".Equals(action) || WifiManager.WifiStateChangedAction.Equals(action))
            {
                var wifiManager = App.IocContainer.Resolve<IWiFiManager>();
                wifiManager.RequestCurrentHotspot();
            }
            else if (WifiManager.RssiChangedAction.Equals(action))
            {
                var newRssi = intent.GetIntExtra(WifiManager.ExtraNewRssi, 0);
                WiFiSignalStrength rssi;
                // On API 30 and above, the level comes from the instance method, whose top value
                // is MaxSignalLevel, and is rescaled to 0..3; older versions ask the static method
                // for exactly four levels, 0 to 3.
                if ((int)Android.OS.Build.VERSION.SdkInt >= 30)
                {
                    var wifi = (WifiManager)CrossCurrentActivity.Current.Activity.GetSystemService(Context.WifiService);
                    var curRssi = wifi.CalculateSignalLevel(newRssi);
                    var maxRssi = wifi.MaxSignalLevel;
                    rssi = (WiFiSignalStrength)curRssi.MapValueFromRangeToRange(0, maxRssi, 0, 3);
                }
                else
                {
                    rssi = (WiFiSignalStrength)WifiManager.CalculateSignalLevel(newRssi, 4);
                }
                // A None reading is republished every time; any other value is published only when
                // it differs from the previous one.
                if (rssi != lastRssi || rssi == WiFiSignalStrength.None)
                {
                    lastRssi = rssi;
                    Android.Util.Log.Verbose("GO_ROAM", string.Format("RSSI Changed to '{0}'", rssi));
                    App.IocContainer?.Resolve<IEventAggregator>()
                        ?.GetEvent<WifiSignalStrengthChangedEvent>()
                        ?.Publish(rssi);
                }
            }
            else if ("android.net.wifi.SCAN_RESULTS".Equals(action)) 
            {
                var wifiManager = (WifiManager)context.GetSystemService("wifi");
                var wifiList = wifiManager.ScanResults ?? new List<ScanResult>();
                // Blank SSIDs are dropped, and an SSID reported by several access points appears
                // once.
                var networks = wifiList.Select(n => n.Ssid).Where(n=> !string.IsNullOrWhiteSpace(n)).Distinct().ToList();
                
                App.IocContainer?.Resolve<IEventAggregator>()?.GetEvent<WiFiNetworkScanCompleteEvent>().Publish(networks);
            }
        }
    }
}
