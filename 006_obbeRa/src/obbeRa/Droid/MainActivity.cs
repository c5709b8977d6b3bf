/*
 * Hosts the shared Xamarin.Forms app as the Android launcher activity and ties its platform
 * services to the activity lifecycle. OnCreate swaps the splash theme for the main theme,
 * initializes each UI and platform library, then builds App with an AndroidInitializer that
 * registers Android implementations in the Prism container. OnResume subscribes to orientation and
 * language events, registers a Wi-Fi broadcast receiver and sets up a hardware barcode scanner on
 * matching devices; OnPause undoes the same steps in reverse order. OnStop stops syncing and
 * leaves chat only when the activity is finishing.
 */
using System;
using System.Globalization;

using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Device.Common;
using Device.Sdk;
using FFImageLoading.Forms.Platform;
using obbeRa.Droid.Receivers;
using obbeRa.Droid.Receivers.WiFi;
using obbeRa.Droid.Services.Audio;
using obbeRa.Droid.Services.Database;
using obbeRa.Droid.Services.Files;
using obbeRa.Droid.Services.Graphics;
using obbeRa.Droid.Services.Instrumentation;
using obbeRa.Droid.Services.Printing;
using obbeRa.Droid.Services.WiFi;
using obbeRa.Models.Events;
using obbeRa.Services.Interfaces;
using obbeRa.Services.Interfaces.Settings;
using Prism;
using Prism.Events;
using Syncfusion.XForms.Android.PopupLayout;
using Unity;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Platform.Android;
using ZXing.Net.Mobile.Android;
using AndroidApp = Android.App.Application;
using AndroidEnvironment = Android.OS.Environment;
using Environment = System.Environment;
using Platform = Xamarin.Essentials.Platform;
using StringComparison = System.StringComparison;

namespace obbeRa.Droid
{
    [Activity(Label = "solneRen POD", Exported = true, Theme = "@style/splashscreen",
        MainLauncher = true, HardwareAccelerated = true,
        ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize,
        ScreenOrientation = ScreenOrientation.Portrait)]
    
    public class MainActivity : FormsAppCompatActivity, BarcodeScanning.Components.IBarcodeScanner
    {
        private static FormsAppCompatActivity mSelfRef = null;
        /// <summary>
        /// Request code handed to the Play services error dialog in IsPlayServiceAvailable, so a
        /// result from that dialog comes back tagged with 1000.
        /// </summary>
        public static readonly int InstallGooglePlayServicesId = 1000;
        /// <summary>
        /// Set in InitLaserScanning and unregistered in DisableLaserScanning; it stays null on
        /// devices whose manufacturer does not match.
        /// </summary>
        JanamBarcodeReceiver janamBarcodeReceiver;
        WifiBroadcastReceiver wifiReceiver;
        /// <summary>
        /// A null token means no active subscription: InitEventListeners subscribes only when null
        /// and DeInitEventListeners resets to null, so repeated resume and pause cycles never stack
        /// handlers.
        /// </summary>
        SubscriptionToken allowLandscapeToken;
        SubscriptionToken languageChangedToken;


        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Replaces the splash theme named in the Activity attribute, and sets the tab and
            // toolbar layouts, before base.OnCreate builds anything.
            SetTheme(Resource.Style.MainTheme);
            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;
            
            base.OnCreate(savedInstanceState);
            
            // Every library is initialized here, before the App is constructed and loaded below.
            Plugin.CurrentActivity.CrossCurrentActivity.Current.Init(this, savedInstanceState);
            Forms.Init(this, savedInstanceState);
            CachedImageRenderer.Init(false);
            FormsMaterial.Init(this, savedInstanceState);
            Xamarin.FormsMaps.Init(this, savedInstanceState);
            Platform.Init(this, savedInstanceState);
            // UserDialogs gets a factory that returns this activity whenever it needs one to show
            // a dialog.
            Acr.UserDialogs.UserDialogs.Init(() => { return this; });
            ZXing.Net.Mobile.Forms.Android.Platform.Init();
            SfPopupLayoutRenderer.Init();

            // The initializer is how the Android implementations reach the shared container; see
            // AndroidInitializer.RegisterTypes.
            var app = new App(new AndroidInitializer());
            LoadApplication(app);
            // The boolean result is not used; on failure a dialog appears only when the error is
            // one the user can resolve.
            IsPlayServiceAvailable();
        }

        protected override void OnStart()
        {
            base.OnStart();
            App.IocContainer.Resolve<IInstrumentation>().Verbose("MainActivity.OnStart");

            // check for selected culture in Appsettings,
            // if we have none in our settings, we use the already-set app culture
            var culture = App.IocContainer.Resolve<IAppSettings>().AppCulture;
            // A stored name such as "fr-FR" becomes the resource culture; a null or empty setting
            // keeps the current culture, and an unknown name makes GetCultureInfo throw.
            if (!string.IsNullOrEmpty(culture))
                obbeRa.Droid.Resources.AppResources.Culture = CultureInfo.GetCultureInfo(culture);
        }

        protected override void OnResume()
        {
            base.OnResume();
            App.IocContainer.Resolve<IInstrumentation>().Verbose("MainActivity.OnResume");
            // Listeners are set up before the scanner here, and OnPause tears them down in the
            // opposite order.
            InitEventListeners();
            InitLaserScanning();
        }

        protected override void OnPause()
        {
            App.IocContainer.Resolve<IInstrumentation>().Verbose("MainActivity.OnPause");
            DisableLaserScanning();
            DeInitEventListeners();
            base.OnPause();
        }

        protected override void OnStop()
        {
            App.IocContainer.Resolve<IInstrumentation>().Verbose("MainActivity.OnStop");

            // if the app is finishing, then disconnect from the twilio chat
            // so we can reconnect when the app starts again
            if (IsFinishing)
            {
                // IsFinishing is false when the activity only moves to the background, so syncing
                // and chat keep running then.
                App.IocContainer.Resolve<ISyncManager>().Stop();
                // Logout is called only on a connected helper; the helper is registered as a
                // singleton, so both resolves return the same instance.
                if (App.IocContainer.Resolve<ITwilioChatHelper>().IsConnected)
                {
                    App.IocContainer.Resolve<ITwilioChatHelper>().Logout();
                }
            }

            base.OnStop();
        }

        protected override void OnDestroy()
        {
            App.IocContainer.Resolve<IInstrumentation>().Verbose("MainActivity.OnDestroy");
            base.OnDestroy();
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            // The result goes to both Xamarin.Essentials and the ZXing PermissionsHandler so
            // whichever one asked can finish its request.
            Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            PermissionsHandler.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        protected bool IsPlayServiceAvailable()
        {
            int resultCode = Android.Gms.Common.GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(this);
            // Any code other than Success counts as unavailable, whether or not a dialog is shown.
            if (resultCode != Android.Gms.Common.ConnectionResult.Success)
            {
                if (Android.Gms.Common.GoogleApiAvailability.Instance.IsUserResolvableError(resultCode))
                {
                    string errString = Android.Gms.Common.GoogleApiAvailability.Instance.GetErrorString(resultCode);
                    Dialog errorDialog = Android.Gms.Common.GoogleApiAvailability.Instance.GetErrorDialog(this, resultCode, InstallGooglePlayServicesId);
                    errorDialog.Show();
                }
                return false;

            }
            return true;
        }

        private void InitEventListeners()
        {
            var eventAggregator = App.IocContainer.Resolve<IEventAggregator>();
            // The event carries a bool: true allows landscape, false restores the portrait lock
            // set in the Activity attribute.
            if(allowLandscapeToken == null)
                allowLandscapeToken = eventAggregator.GetEvent<AllowLandscapeEvent>().Subscribe((obj) =>
                {
                    if(obj)
                    {
                        RequestedOrientation = Android.Content.PM.ScreenOrientation.Landscape; // landscape mode
                    }
                    else
                    {
                        RequestedOrientation = Android.Content.PM.ScreenOrientation.Portrait; // only portrait
                    }
                });

            if (languageChangedToken == null)
                languageChangedToken = eventAggregator.GetEvent<LanguageChangedEvent>().Subscribe((obj) =>
                {
                    // This event carries a CultureInfo object, unlike OnStart, which builds one
                    // from the stored name.
                    obbeRa.Droid.Resources.AppResources.Culture = obj;
                });

            // setup wifi event listeners
            wifiReceiver = App.IocContainer?.Resolve<WifiBroadcastReceiver>();
            // The receiver is resolved on every resume and registered once per action; Android's
            // UnregisterReceiver removes all four registrations in one call.
            RegisterReceiver(wifiReceiver, new Android.Content.IntentFilter("android.net.wifi.STATE_CHANGE"));
            RegisterReceiver(wifiReceiver, new Android.Content.IntentFilter("android.net.wifi.RSSI_CHANGED"));
            RegisterReceiver(wifiReceiver, new Android.Content.IntentFilter("android.net.wifi.SCAN_RESULTS"));
            RegisterReceiver(wifiReceiver, new Android.Content.IntentFilter("android.net.wifi.action.WIFI_NETWORK_SUGGESTION_POST_CONNECTION"));

        }

        private void DeInitEventListeners()
        {
            var eventAggregator = App.IocContainer.Resolve<IEventAggregator>();
            if (allowLandscapeToken != null)
            {
                eventAggregator.GetEvent<AllowLandscapeEvent>().Unsubscribe(allowLandscapeToken);
                allowLandscapeToken = null;
            }

            if (languageChangedToken != null)
            {
                eventAggregator.GetEvent<LanguageChangedEvent>().Unsubscribe(languageChangedToken);
                languageChangedToken = null;
            }

            try
            {
                UnregisterReceiver(wifiReceiver);
            }
            catch (Java.Lang.IllegalArgumentException)
            {
                // we may get this if we tried to unregister and the event was never registered
            }
        }

        #region Janam laser event

        private void DisableLaserScanning()
        {
            // The manufacturer prefix test ignores case; on other devices this method and
            // InitLaserScanning do nothing.
            if (Build.Manufacturer.StartsWith("Janam", StringComparison.InvariantCultureIgnoreCase))
            {
                if (JanamBarcodeReceiver.mScanner != null)
                {
                    // Restores the result type saved in InitLaserScanning before the static
                    // scanner reference is dropped.
                    JanamBarcodeReceiver.mScanner.ADecodeSetResultType(JanamBarcodeReceiver.mBackupResultType);
                }
                JanamBarcodeReceiver.mScanner = null;
                
                UnregisterReceiver(janamBarcodeReceiver);
            }
        }

        private void InitLaserScanning()
        {
            try
            {
                if (Build.Manufacturer.StartsWith("Janam", StringComparison.InvariantCultureIgnoreCase))
                {
                    Android.Util.Log.Verbose("GO_ROAM", "Initializing janam scanner");
                    // Scanner state lives in static fields on the receiver class, where the
                    // receiver reads it when broadcasts arrive.
                    JanamBarcodeReceiver.mScanner = new ScanManager();
                    JanamBarcodeReceiver.mDecodeResult = new DecodeResult();
                    // The previous result type is saved so DisableLaserScanning can put it back on
                    // pause.
                    JanamBarcodeReceiver.mBackupResultType = JanamBarcodeReceiver.mScanner.ADecodeGetResultType();
                    JanamBarcodeReceiver.mScanner.ADecodeSetResultType(0);
                    JanamBarcodeReceiver.mScanner.ADecodeSetTriggerMode(0);
                    JanamBarcodeReceiver.mScanner.ADecodeSetBeepEnable(1);
                    // Symbologies are enabled by numeric id, one per call, as the inline labels
                    // name them.
                    JanamBarcodeReceiver.mScanner.ADecodeSymSetEnable(16, 1); //MAXICODE
                    JanamBarcodeReceiver.mScanner.ADecodeSymSetEnable(33, 1); //QRCODE
                    JanamBarcodeReceiver.mScanner.ADecodeSymSetEnable(45, 1); //PDF417
                    JanamBarcodeReceiver.mScanner.ADecodeSymSetEnable(49, 1); //UPC - neccesary
                    JanamBarcodeReceiver.mScanner.ADecodeSymSetEnable(21, 1); //Code-128

                    janamBarcodeReceiver = App.IocContainer.Resolve<JanamBarcodeReceiver>();

                    // Any exception during setup is logged and swallowed, so a device without a
                    // working scanner still resumes normally.
                    RegisterReceiver(janamBarcodeReceiver, new Android.Content.IntentFilter("device.common.USERMSG"));
                }
            }
            catch(Exception ex)
            {
                Android.Util.Log.Error("GO_ROAM", $"Could not load barcode scanner: {ex}");
            }
        }

        #endregion

    }

    /// <summary>
    /// Supplies the Android side of the shared service interfaces to the Prism container when App
    /// starts.
    /// </summary>
    public class AndroidInitializer : IPlatformInitializer
    {
        public void RegisterTypes(Prism.Ioc.IContainerRegistry containerRegistry)
        {
            // Register any platform specific implementations
            containerRegistry.RegisterSingleton<IInstrumentation, Instrumentation>();
            containerRegistry.Register<IWiFiManager, WiFiManager>();
            containerRegistry.Register<IFileManager, FileManager>();
            containerRegistry.Register<ISQLite, SQLite_Android>();
            containerRegistry.Register<IImageUtils, DroidImageUtils>();
            containerRegistry.Register<INotificationSoundPlayer,NotificationSoundPlayer>();
            containerRegistry.Register<IPlatformSpecific, obbeRa.Droid.Services.PlatformSpecific.PlatformSpecificImplementation>();
            containerRegistry.Register<IPrinterDiscovery, PrinterDiscovery>();
            // A named registration, so this printer resolves only when the name "HardwarePrinter"
            // is requested.
            containerRegistry.Register<IBluetoothPrinter, ZebraBluetoothPrinter>("HardwarePrinter");
            containerRegistry.Register<IAppLifecycle, obbeRa.Droid.Services.AppLifecycle>();
            containerRegistry.RegisterSingleton<ITwilioChatHelper, Services.TwilioChatHelper>();
            containerRegistry.Register<IAppTrackingTransparency, obbeRa.Droid.Services.AppTrackingRequestor>();
        }
    }
}
