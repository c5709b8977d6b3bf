/*
 * Android-specific device, app and network helpers: app version, manufacturer, clearing user data,
 * building HTTP clients, socket reachability checks, opening URLs, and Bluetooth permission
 * requests. Several helpers depend on the current foreground activity from CrossCurrentActivity,
 * so they need one to be available. Clearing app data is logged, and any failure goes through the
 * injected instrumentation.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Util;
using obbeRa.Services.Interfaces;
using Java.Lang;
using Java.Net;
using Plugin.CurrentActivity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Android.Net;
using Xamarin.Essentials;

namespace obbeRa.Droid.Services.PlatformSpecific
{
    public class PlatformSpecificImplementation : IPlatformSpecific
    {
        private readonly IInstrumentation instrumentation;

        public PlatformSpecificImplementation(IInstrumentation instrumentation)
        {
            this.instrumentation = instrumentation;
        }

        public string GetAppVersion()
        {
            var context = CrossCurrentActivity.Current.Activity;
            // Reads versionName from this package's PackageInfo. The 0 flag asks for no extra
            // info.
            return context.PackageManager.GetPackageInfo(context.PackageName, 0).VersionName;
        }

        public string GetManufacturer()
        {
            return Build.Manufacturer;
        }

        public void ClearAppData()
        {
            try
            {
                instrumentation.Info("Clearing app data");
                ActivityManager am = (ActivityManager)CrossCurrentActivity.Current.Activity.GetSystemService(Context.ActivityService);
                // Android erases this app's own data and stops the app. The Info call above is
                // part of the data that gets erased.
                am.ClearApplicationUserData();
            }
            catch (System.Exception ex)
            {
                instrumentation.Error("Error clearing app data", ex);
            }
        }

        public string GetStoreLink()
        {
            return @"https://play.google.com/store/apps/details?id=com.evvemex.bulkDelivery";
        }

        /// <summary>
        /// The timeout here is in seconds, unlike IsReachable, which takes milliseconds. The
        /// handler decompresses gzip and deflate responses, matching the Accept-Encoding headers
        /// set below.
        /// </summary>
        public System.Net.Http.HttpClient GetHttpClient(string url, int timeout)
        {
            var handler = new AndroidClientHandler();
            handler.AutomaticDecompression = System.Net.DecompressionMethods.GZip | System.Net.DecompressionMethods.Deflate;
            var httpClient = new HttpClient(handler);

            // new Uri throws for a relative or malformed url, and the exception reaches the
            // caller.
            httpClient.BaseAddress = new Uri(url);
            // For Outbound Requests
            httpClient.DefaultRequestHeaders.Accept.Clear();
            httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            httpClient.DefaultRequestHeaders.AcceptEncoding.Clear();
            httpClient.DefaultRequestHeaders.AcceptEncoding.Add(new StringWithQualityHeaderValue("gzip"));
            httpClient.DefaultRequestHeaders.AcceptEncoding.Add(new StringWithQualityHeaderValue("deflate"));
            // Overall Timeouts
            httpClient.Timeout = TimeSpan.FromSeconds(timeout);

            return httpClient;
        }

        public async Task<bool> IsReachable(string host, int port, int timeout = 5000)
        {
            try
            {
                using (var socket = new Java.Net.Socket())
                {
                    // The timeout is in milliseconds, 5000 by default. A successful TCP connect is
                    // the only test, and the socket is closed on leaving the using block.
                    await socket.ConnectAsync(new InetSocketAddress(host, port), timeout);
                    return true;
                }
            }
            catch(System.Exception e)
            {
                // Any failure counts as unreachable, including a timeout, refused connection or
                // unresolvable host.
                return false;
            }
            
        }

        public void OpenCustomUrl(string url)
        {
            Android.Net.Uri uri = Android.Net.Uri.Parse(url);
            var cs = CrossCurrentActivity.Current.Activity;
            // Android picks a handler for ACTION_VIEW. If none exists, StartActivity throws, and
            // nothing here catches it.
            cs.StartActivity(new Intent(Intent.ActionView, uri));
        }
        
        public async Task<bool> RequestBluetoothPermissions()
        {           
            // API level 31 and above treat BLUETOOTH_CONNECT as a runtime permission. Below that,
            // no check or prompt is made.
            if ((int)Build.VERSION.SdkInt >= 31)
            {
                var bluetoothStatus = await Xamarin.Essentials.Permissions.CheckStatusAsync<BluetoothConnectPermission>();            
                if(bluetoothStatus != PermissionStatus.Granted)
                {
                    bluetoothStatus = await Xamarin.Essentials.Permissions.RequestAsync<BluetoothConnectPermission>();
                }
            }            

            return true;
        }        
    }

     class BluetoothConnectPermission : Xamarin.Essentials.Permissions.BasePlatformPermission
    {
        /// <summary>
        /// Declares the single runtime permission that Xamarin.Essentials checks and requests for
        /// Bluetooth connections.
        /// </summary>
        public override (string androidPermission, bool isRuntime)[] RequiredPermissions =>
            new List<(string androidPermission, bool isRuntime)>
            {
                (Android.Manifest.Permission.BluetoothConnect, true),
            }.ToArray();
    }
}
