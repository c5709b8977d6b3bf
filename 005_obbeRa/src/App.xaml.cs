/*
 * Configures and starts the Prism/Unity mobile app. RegisterTypes fills the container with
 * services, named inventory managers, pages and popups, and stores the raw Unity container in a
 * static property so the static rebind helpers can swap the meter and printer registrations later.
 * OnInitialized then loads settings, GPS interval and culture and navigates to the init page, and
 * shows an error page if navigation fails. OnStart subscribes to setting, Wi-Fi and chat events so
 * a changed meter URL or printer address rebinds its service at run time.
 */
using System;
using System.Globalization;
using Acr.UserDialogs;
using solneRen.MobileForms;
using obbeRa.Interfaces;
using obbeRa.Locator.Extensions;
using obbeRa.Models.Events;
using obbeRa.Services;
using obbeRa.Services.Interfaces;
using obbeRa.Services.Interfaces.Activities;
using obbeRa.Services.Interfaces.Loads;
using obbeRa.Services.Interfaces.Orders;
using obbeRa.ViewModels;
using Plugin.DeviceInfo;
using Plugin.Geolocator;
using Prism;
using Prism.Events;
using Prism.Ioc;
using Prism.Navigation;
using Prism.Unity;
using Syncfusion.Licensing;
using Unity;
using Unity.Injection;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using obbeRa.Resources;
using Xamarin.Essentials;
using Xamarin.CommunityToolkit.Behaviors;
using Xamarin.CommunityToolkit.Helpers;
using XCT.Popups.Prism;
using Microsoft.AppCenter.Crashes;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter;
using obbeRa.Controls;
using Xamarin.Forms.Internals;

namespace obbeRa
{
    public partial class App : PrismApplication
    {
        /// <summary>
        /// Set at the start of RegisterTypes; RebindPrinter, RebindMeter and SetAllowLandscape all
        /// resolve through it, so they only work once RegisterTypes has run.
        /// </summary>
        public static IUnityContainer IocContainer { get; private set; }
        /// <summary>
        /// Cached copy of the last value passed to SetAllowLandscape, for code that reads it
        /// instead of listening for AllowLandscapeEvent.
        /// </summary>
        public static bool AllowLandscape { get; private set; }
        /// <summary>
        /// Each read builds a new Color from the hex string; nothing is cached.
        /// </summary>
        public static Color EvvemexBlue => Color.FromHex("475770");
        public static Color EvvemexRed => Color.FromHex("B13B18");

        public App( IPlatformInitializer initializer = null )
            : base( initializer )
        {
            // When the localization culture changes, the generated resource class is pointed at
            // the same culture and LanguageChangedEvent is published with it. The container is
            // resolved inside the handler, at the time the event fires.
            LocalizationResourceManager.Current.PropertyChanged += ( sender, args ) => {
                AppResources.Culture = LocalizationResourceManager.Current.CurrentCulture;
                Container.Resolve<IEventAggregator>().GetEvent<LanguageChangedEvent>().Publish(LocalizationResourceManager.Current.CurrentCulture);
            };
            LocalizationResourceManager.Current.Init(AppResources.ResourceManager);
            new MultiValidationBehavior();
            new TextValidationBehavior();
            new EmailValidationBehavior();
            new NumericValidationBehavior();
            new UriValidationBehavior();
        }

        /// <summary>
        /// Singletons share one instance for the app's lifetime, while plain Register gives a new
        /// instance on every resolve. The order matters only at the end: the rebind helpers need
        /// IocContainer and the IAppSettings registration above them.
        /// </summary>
        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // Captured first because RebindMeter and RebindPrinter call IocContainer directly
            // rather than going through the registry.
            IocContainer = containerRegistry.GetContainer();

            containerRegistry.RegisterInstance<IUserDialogs>(UserDialogs.Instance);
            containerRegistry.RegisterSingleton<IAppSettings, AppSettings>();
            containerRegistry.RegisterSingleton<IDeliveryDb, bulkDelivery.Data.DeliveryDb>();
            containerRegistry.RegisterSingleton<ISolneRenAPI, solneRenAPI>();
            containerRegistry.RegisterSingleton<ISyncManager, SyncManager>();
            containerRegistry.RegisterSingleton<IGpsManager, GpsManager>();
            containerRegistry.Register<ISyncWorker, SyncWorker>();
            containerRegistry.Register<IAuthentication, Authentication>();
            containerRegistry.Register<IPODHelpers, PODHelpers>();
            containerRegistry.Register<IOrderValidator, Services.Orders.OrderValidator>();
            containerRegistry.Register<ILoadValidator, Services.Loads.LoadValidator>();
            containerRegistry.Register<IOrderManager, Services.Orders.OrderManager>();
            containerRegistry.Register<ILoadManager, Services.Loads.LoadManager>();
            containerRegistry.Register<IActivityManager, Services.Activities.ActivityManager>();
            containerRegistry.Register<IMeterHelpers, MeterHelpers>();
            containerRegistry.Register<IPrintingHelpers, PrintingHelpers>();
            containerRegistry.Register<EvveMex.CPLTemplates.ICPLTranslator, EvveMex.CPLTemplates.CPLTranslator>();
            containerRegistry.Register<IHandlebarsHelper, HandlebarsHelper>();
            containerRegistry.Register<IReceiptContextBuilder, ReceiptContextBuilder>();
            containerRegistry.Register<IMobileFormsHelpers, MobileFormsHelpers>();
            containerRegistry.Register<IStatusColorGenerator, StatusColorGenerator>();
            containerRegistry.Register<IProductBlender, ProductBlender>();
            containerRegistry.Register<IBlenderUIHelper, BlenderUIHelper>();
            containerRegistry.RegisterSingleton<IDeliveryDataPreserver, DeliveryDataPreserver>();
            containerRegistry.Register<IPhotoCaptureHelpers, PhotoCaptureHelpers>();
            containerRegistry.Register<IFileHelpers, FileHelpers>();
            containerRegistry.Register<IEncryptDecrypt, StringEncryptor>();
            containerRegistry.Register<IStreamUtils, StreamUtils>();
            containerRegistry.Register<IInventoryManagementHelpers, InventoryManagementHelpers>();
            containerRegistry.Register<ITokenProvider, Helpers.TokenProvider>();
            containerRegistry.Register<IUserPrompts, UserPrompts>();

            // Named registrations: a caller resolves IInventoryManager with an operation name to
            // get the manager for that inventory operation. Unload and bulk unload both map to
            // UnloadInventoryManager under different names.
            containerRegistry.Register<IInventoryManager, Services.InventoryManagement.ClearLineInventoryManager>(Models.DataModel.Inventory.INV_OP_CLEAR.OperationName);
            containerRegistry.Register<IInventoryManager, Services.InventoryManagement.FlushInventoryManager>(Models.DataModel.Inventory.INV_OP_FLUSH.OperationName);
            containerRegistry.Register<IInventoryManager, Services.InventoryManagement.PumpoutInventoryManager>(Models.DataModel.Inventory.INV_OP_PUMPOUT.OperationName);
            containerRegistry.Register<IInventoryManager, Services.InventoryManagement.SelfFuelInventoryManager>(Models.DataModel.Inventory.INV_OP_SELF_FUEL.OperationName);
            containerRegistry.Register<IInventoryManager, Services.InventoryManagement.UnloadInventoryManager>(Models.DataModel.Inventory.INV_OP_UNLOAD.OperationName);
            containerRegistry.Register<IInventoryManager, Services.InventoryManagement.UnloadInventoryManager>(Models.DataModel.Inventory.INV_OP_BULK_UNLOAD.OperationName);
            containerRegistry.Register<IInventoryManager, Services.InventoryManagement.OffloadInventoryManager>(Models.DataModel.Inventory.INV_OP_OFFLOAD.OperationName);
            containerRegistry.Register<IInventoryManager, Services.InventoryManagement.PumpFromDrumInventoryManager>(Models.DataModel.Inventory.INV_OP_PFD.OperationName);

            // Registering a page lets the navigation service build it from its type name in a URI,
            // as in the "/NavigationPage/AppInitPage" path used by OnInitialized.
            containerRegistry.RegisterForNavigation<NavigationPage>();
            containerRegistry.RegisterForNavigation<Views.AboutPage>();
            containerRegistry.RegisterForNavigation<Views.ActivityPage>();
            containerRegistry.RegisterForNavigation<Views.AdjustInventoryPage>();
            containerRegistry.RegisterForNavigation<Views.AppInitPage>();
            containerRegistry.RegisterForNavigation<Views.BulkMeteredManualOrderDeliveryPage>();
            containerRegistry.RegisterForNavigation<Views.BulkMeteredOrderDeliveryPage>();
            containerRegistry.RegisterForNavigation<Views.BulkNonMeteredOrderDeliveryPage>();
            containerRegistry.RegisterForNavigation<Views.CompleteOrderPage>();
            containerRegistry.RegisterForNavigation<Views.CustomerSearchPage>();
            containerRegistry.RegisterForNavigation<Views.DiagnosticsPage>();
            containerRegistry.RegisterForNavigation<Views.DispatcherChatPage>();
            containerRegistry.RegisterForNavigation<Views.EditLoadDetailPage>();
            containerRegistry.RegisterForNavigation<Views.EntityFilesPage>();
            containerRegistry.RegisterForNavigation<Views.EventLogPage>();
            containerRegistry.RegisterForNavigation<Views.FindTripDetailsPage>();
            containerRegistry.RegisterForNavigation<Views.FindTripPage>();
            containerRegistry.RegisterForNavigation<Views.InvMgmtMainMenuPage>();
            containerRegistry.RegisterForNavigation<Views.InvMgmtOperationsPage>();
            containerRegistry.RegisterForNavigation<Views.InventorySummaryPage>();
            containerRegistry.RegisterForNavigation<Views.LoadPage>();
            containerRegistry.RegisterForNavigation<Views.LoginPage>();
            containerRegistry.RegisterForNavigation<Views.MainPage>();
            containerRegistry.RegisterForNavigation<Views.ManualOffloadPage>();
            containerRegistry.RegisterForNavigation<Views.MeteredOffloadPage>();
            containerRegistry.RegisterForNavigation<Views.NewAssetPage>();
            containerRegistry.RegisterForNavigation<Views.OrderPage>();
            containerRegistry.RegisterForNavigation<Views.OrderSearchPage>();
            containerRegistry.RegisterForNavigation<Views.OrderSummaryPage>();
            containerRegistry.RegisterForNavigation<Views.PackagedOrderDeliveryPage>();
            containerRegistry.RegisterForNavigation<Views.PaymentPage>();
            containerRegistry.RegisterForNavigation<Views.PhotoPage>();
            containerRegistry.RegisterForNavigation<Views.PointOfInterestSearchPage>();
            containerRegistry.RegisterForNavigation<Views.PostTripLoadSummaryPage>();
            containerRegistry.RegisterForNavigation<Views.PostTripOffloadSummaryPage>();
            containerRegistry.RegisterForNavigation<Views.PostTripOrderSummaryPage>();
            containerRegistry.RegisterForNavigation<Views.PostTripTransferSummaryPage>();
            containerRegistry.RegisterForNavigation<Views.PosttripOffloadPage>();
            containerRegistry.RegisterForNavigation<Views.PosttripReconciliationPage>();
            containerRegistry.RegisterForNavigation<Views.PosttripSummaryPage>();
            containerRegistry.RegisterForNavigation<Views.PosttripTotalizersPage>();
            containerRegistry.RegisterForNavigation<Views.PosttripWeightReconciliationPage>();
            containerRegistry.RegisterForNavigation<Views.PretripInventoryAdjustmentPage>();
            containerRegistry.RegisterForNavigation<Views.PretripSummaryPage>();
            containerRegistry.RegisterForNavigation<Views.PretripTotalizersPage>();
            containerRegistry.RegisterForNavigation<Views.PriorCargoPage>();
            containerRegistry.RegisterForNavigation<Views.ProductSearchPage>();
            containerRegistry.RegisterForNavigation<Views.SerializedPackagedOrderDeliveryPage>();
            containerRegistry.RegisterForNavigation<Views.SettingsPage>();
            containerRegistry.RegisterForNavigation<Views.SignatureCapture>();
            containerRegistry.RegisterForNavigation<Views.StickReadingListPage>();
            containerRegistry.RegisterForNavigation<Views.StickReadingPage>();
            containerRegistry.RegisterForNavigation<Views.StopListMapPage>();
            containerRegistry.RegisterForNavigation<Views.StopListPage>();
            containerRegistry.RegisterForNavigation<Views.TermsOfServicePage>();
            containerRegistry.RegisterForNavigation<Views.TripInstructionsPage>();
            containerRegistry.RegisterForNavigation<Views.TransportOrderDeliveryPage>();
            containerRegistry.RegisterForNavigation<Views.TripSummaryPage>();
            containerRegistry.RegisterForNavigation<Views.UndeliveredAssetsPage>();
            containerRegistry.RegisterForNavigation<Views.ViewLogsPage>();
            containerRegistry.RegisterForNavigation<Views.WetHosingSummaryPage>();
            containerRegistry.RegisterForNavigation<Views.Misc.CompletedFormsPage>();

            // The popup service has to be registered before the view and view-model pairs it will
            // show.
            containerRegistry.RegisterPopupService();
            containerRegistry.RegisterPopup<Views.Popups.CompartmentLoadItemPopup, ViewModels.Popups.CompartmentLoadItemPopupViewModel>();
            containerRegistry.RegisterPopup<Views.Popups.CompartmentSummaryPopup, ViewModels.Popups.CompartmentSummaryPopupViewModel>();
            containerRegistry.RegisterPopup<Views.Popups.FilterCustomerAssetListPopup, ViewModels.Popups.FilterCustomerAssetListPopupViewModel>();
            containerRegistry.RegisterPopup<Views.Popups.MobileFormViewerPopup, ViewModels.Popups.MobileFormViewerPageViewModel>();
            containerRegistry.RegisterPopup<Views.Popups.OnBoardingPopup, ViewModels.Popups.OnBoardingPopupViewModel>();
            containerRegistry.RegisterPopup<Views.Popups.PriorCargoAddCompartmentPopup, ViewModels.Popups.PriorCargoAddCompartmentPopupViewModel>();
            containerRegistry.RegisterPopup<Views.Popups.RegisterSelectorPopup, ViewModels.Popups.RegisterSelectorPopupViewModel>();
            containerRegistry.RegisterPopup<Views.Popups.TransientAssetIdPopup, ViewModels.Popups.TransientAssetIdPopupViewModel>();

            // Binds IMeterService and IBluetoothPrinter from the current saved settings; OnStart
            // calls these again whenever the matching setting changes.
            RebindMeter();
            RebindPrinter();
        }

        /// <summary>
        /// async void, so an exception thrown after the first await is not returned to a caller.
        /// Steps run in order: license, XAML, styles, settings, culture, then navigation.
        /// </summary>
        protected override async void OnInitialized()
        {
            SyncfusionLicenseProvider.RegisterLicense("YOUR_SYNCFUSION_LICENSE_KEY");
            InitializeComponent();
            InitStyles();
            // The stored GPS listener interval, or the default constant when no preference is
            // saved, is copied into the app settings.
            var interval = Container.Resolve<IDeliveryDb>().GetPreferenceValue<int>(AppConstants.g_GPS_LISTENER_INTERVAL_PREFERENCE_KEY, AppConstants.g_GPS_LISTENER_INTERVAL_DEFAULT_VALUE);
            var appSettings = Container.Resolve<IAppSettings>();
            appSettings.GpsListenerInterval = interval;

            // Track must run before IsFirstLaunchEver is read, because it records this launch and
            // sets the first-launch flag.
            VersionTracking.Track();
            // Only on the very first launch after install is the default server URL enabled and
            // the device id stored.
            if (VersionTracking.IsFirstLaunchEver)
            {
                appSettings.UseDefaultURL = true;
                appSettings.DeviceInfoId = CrossDeviceInfo.Current.Id;
            }

            // Both variables start as the device culture, so an empty AppCulture keeps it. For
            // example, AppCulture "es-MX" switches to Spanish (Mexico), and an unknown name throws
            // in GetCultureInfo, which the catch turns back into the old culture.
            CultureInfo oldCulture = CultureInfo.CurrentCulture;
            CultureInfo newCulture = oldCulture;
            try
            {
                if (!string.IsNullOrEmpty(appSettings.AppCulture))
                {
                    newCulture = CultureInfo.GetCultureInfo(appSettings.AppCulture);
                }
                LocalizationResourceManager.Current.CurrentCulture = newCulture;
            }
            catch // Invalid Culture
            {
                LocalizationResourceManager.Current.CurrentCulture = oldCulture;
            }
            // Set directly so resource lookups follow the chosen culture even if the change event
            // does not reach its handler.
            AppResources.Culture = LocalizationResourceManager.Current.CurrentCulture;

            appSettings.TbTActivationCode = "YOUR_TBT_ACTIVATION_CODE";

            INavigationResult result = null;

            if (string.IsNullOrEmpty(appSettings.ServerURL) || string.IsNullOrEmpty(appSettings.CompanyCode))
            {
                // The leading slash makes this an absolute navigation that replaces the whole page
                // stack with a NavigationPage holding AppInitPage.
                result = await NavigationService.NavigateAsync("/NavigationPage/AppInitPage");
            }
            else
            {
                result = await NavigationService.NavigateAsync("/NavigationPage/AppInitPage");
            }

            // A failed navigation does not throw here; it is reported in the result, and
            // SetMainPageFromException then replaces the main page.
            if (!result.Success)
            {
                SetMainPageFromException(result.Exception);
            }
        }

        protected override void OnStart()
        {
            // Starts the analytics and crash reporting service with a separate secret for each
            // platform, given as one semicolon-separated string.
            AppCenter.Start("ios=YOUR_IOS_APP_SECRET;" +
                  "android=YOUR_ANDROID_APP_SECRET;",
                  typeof(Analytics), typeof(Crashes));

            var eventAggregator = Container.Resolve<IEventAggregator>();
            // Only the two listed setting keys trigger a rebind; changes to any other key are
            // ignored by this handler.
            eventAggregator.GetEvent<SettingChangedEvent>().Subscribe(
                e =>
                {
                    var settingKey = e.SettingKey;
                    switch (settingKey)
                    {
                        case "meter_url_key":
                            RebindMeter();
                            break;
                        case "printer_address_key":
                            RebindPrinter();
                            break;
                    }
                });

            // Stores the SSID carried by each WiFiChangedEvent in the settings.
            eventAggregator.GetEvent<WiFiChangedEvent>().Subscribe(
                ssid =>
                {
                    Container.Resolve<IAppSettings>().CurrentSSID = ssid;
                });

            // Stores the channel from each ChatChannelJoinedEvent as the dispatcher chat channel
            // id.
            eventAggregator.GetEvent<ChatChannelJoinedEvent>().Subscribe(
                channel =>
                {
                    Container.Resolve<IAppSettings>().DispatcherChannelId = channel;
                });

            // Locks the app to portrait at start; the static flag is updated and
            // AllowLandscapeEvent is published.
            SetAllowLandscape(false);
            // The Wi-Fi handler is subscribed first, so an SSID published in reply to this request
            // is stored in the settings.
            Container.Resolve<IWiFiManager>().RequestCurrentHotspot();
        }
        
        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }

        /// <summary>
        /// Builds a plain page in code without navigation, so the error can be shown even when the
        /// navigation stack could not be built. A null exception gives the title "Unknown Error
        /// encountered" and an empty detail label, because interpolating null yields an empty
        /// string.
        /// </summary>
        private void SetMainPageFromException(Exception ex)
        {
            MainPage = new ContentPage
            {
                Content = new StackLayout
                {
                    Padding = new Thickness(40),
                    Children = {
                        new Label {
                            // Shows only the exception type name as the bold title; the full
                            // ToString text, including the stack trace, goes in the scrollable
                            // label below.
                            Text = ex?.GetType()?.Name ?? "Unknown Error encountered",
                            FontAttributes = FontAttributes.Bold,
                            HorizontalOptions = LayoutOptions.Center
                        },
                        new ScrollView { Content = new Label { Text = $"{ex}", LineBreakMode = LineBreakMode.WordWrap } }
                    }
                }
            };
        }

        /// <summary>
        /// Chooses the printer implementation from the saved address. "MOCK" and "No Printer" are
        /// matched exactly and are case-sensitive, so any other text, including an empty address,
        /// falls through to the platform implementation. Changing the registration affects later
        /// resolves only; instances already resolved keep the old binding.
        /// </summary>
        public static void RebindPrinter()
        {
            var appSettings = IocContainer.Resolve<IAppSettings>();
            if (appSettings.PrinterAddress == "MOCK")
            {
                // Registered with RegisterType, so each resolve of IBluetoothPrinter creates a new
                // mock printer.
                IocContainer.RegisterType<IBluetoothPrinter, MockBluetoothPrinter>();
            }
            else if (appSettings.PrinterAddress == "No Printer")
            {
                IocContainer.RegisterType<IBluetoothPrinter, NullBluetoothPrinter>();
            }
            else
            {
                // The factory runs on each resolve and asks DependencyService for its global
                // instance, so every resolve returns the same platform printer object.
                IocContainer.RegisterFactory<IBluetoothPrinter>( c => DependencyService.Get<IBluetoothPrinter>(DependencyFetchTarget.GlobalInstance) );
            }
        }

        /// <summary>
        /// Picks the meter service from the saved meter URL: blank or whitespace gives
        /// NullMeterService, a URL starting with "MOCK" in any letter case gives the mock, and
        /// anything else gives the HTTP service. Each choice is registered as a singleton,
        /// replacing the previous mapping.
        /// </summary>
        public static void RebindMeter()
        {
            var appSettings = IocContainer.Resolve<IAppSettings>();

            if (!(string.IsNullOrWhiteSpace(appSettings.MeterURL)))
            {
                if (appSettings.MeterURL.StartsWith("MOCK", StringComparison.CurrentCultureIgnoreCase))
                {
                    // The mock may take a delay multiplier after a pipe. For example, "MOCK|3"
                    // splits to ["MOCK","3"] and gives 3, while plain "MOCK" leaves the default 0.
                    // A value that does not parse, such as "MOCK|x", also gives 0, because
                    // TryParse writes 0 when it fails.
                    var mockParams = appSettings.MeterURL.Split('|');
                    var delayMultiplier = 0;
                    if (mockParams.Length > 1)
                    {
                        int.TryParse(mockParams[1], out delayMultiplier);
                    }

                    // InjectionConstructor selects the constructor taking (IEventAggregator,
                    // IAppSettings, int). The two types are resolved from the container, and the
                    // parsed multiplier is passed as the literal int.
                    IocContainer.RegisterSingleton<MeterService.IMeterService, solneRen.Mobile.LCMeterService.Mock.MeterService>(
                        new InjectionConstructor(typeof(IEventAggregator), typeof(IAppSettings), delayMultiplier));
                }
                else
                {
                    IocContainer.RegisterSingleton<MeterService.IMeterService, solneRen.Mobile.LCMeterService.Http.MeterService>();
                }
            }
            else
            {
                IocContainer.RegisterSingleton<MeterService.IMeterService, obbeRa.Services.NullMeterService>();
            }
        }

        public void InitStyles()
        {
            // Styles are applied after InitializeComponent, as OnInitialized orders them.
            StyleInitializer.InitializeStyles();
        }

        /// <summary>
        /// Updates the static flag before publishing, so subscribers that read App.AllowLandscape
        /// while handling the event see the new value.
        /// </summary>
        public static void SetAllowLandscape(bool allowLandscape)
        {
            AllowLandscape = allowLandscape;
            var eventAggregator = IocContainer.Resolve<IEventAggregator>();
            eventAggregator.GetEvent<AllowLandscapeEvent>().Publish(allowLandscape);
        }
    }
}
