/*
 * Backs the settings page. It loads stored app settings into bindable properties and lets the user
 * edit them by hand, from a configuration barcode or from pickers. It runs connection tests for
 * the server, the meter and the printer, and writes the values back on save. InitializeAsync fills
 * the properties once and records original values that SaveSettings and the manual-mode toggle
 * later compare against. Several setters have side effects, such as raising TestReset or choosing
 * a meter address, and the _isIniting flag suppresses their prompts while code fills values in.
 * Saving can purge local data and restart the app when the server or company code changes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

using Acr.UserDialogs;

using BarcodeScanning.Components;
using Humanizer;
using Humanizer.Localisation;
using MeterService.Models;
using MeterService.Models.Exceptions;
using MvvmHelpers;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.CommunityToolkit.Sample.Models;
using Xamarin.Essentials;
using XCT.Popups;

using obbeRa.Components.Extensions;
using obbeRa.EventHandlers;
using obbeRa.Models;
using obbeRa.Models.DataModel;
using obbeRa.Models.Events;
using obbeRa.Models.Printing;
using obbeRa.Resources;
using obbeRa.Services.Interfaces;

using Unity;

using DataAnnotations = System.ComponentModel.DataAnnotations;

#pragma warning disable AsyncFixer02
#pragma warning disable AsyncFixer03

namespace obbeRa.ViewModels
{
    /// <summary>
    /// Holds unsaved edits in its own fields until SaveSettings copies them to IAppSettings.
    /// Printer selection and the meter test are exceptions: they write some settings to
    /// IAppSettings at once.
    /// </summary>
    public class SettingsPageViewModel : ViewModelBase
    {
        #region Private Fields

        /// <summary>
        /// True when the stored server URL or company code was blank at initialization. In that
        /// case the toolbar's Close option does nothing and the turn-by-turn manager is not
        /// resolved.
        /// </summary>
        private bool _firstLaunch;
        /// <summary>
        /// Starts true and is set again while code fills properties, during initialization and
        /// barcode processing. While it is set, the SelectedObcOption setter and the manual-mode
        /// handler skip their prompts.
        /// </summary>
        private bool _isIniting = true;
        /// <summary>
        /// Makes the body of InitializeAsync run only once per instance.
        /// </summary>
        private bool _isInited;
        /// <summary>
        /// GlobalManual as loaded. The authorization check in GlobalManualToggledHandler runs only
        /// when this was false.
        /// </summary>
        private bool _globalManualOrig;
        /// <summary>
        /// Subscribed in the constructor and removed both in OnNavigatedFrom and in Dispose.
        /// </summary>
        private readonly SubscriptionToken barcodeToken;
        private SubscriptionToken wifiChangedToken;
        /// <summary>
        /// Replaced on each scan request and unsubscribed when that scan's results arrive.
        /// </summary>
        private SubscriptionToken wifiScanToken;
        private SubscriptionToken settingsToken;
        private SubscriptionToken downloadToken;
        /// <summary>
        /// Meter address as loaded. SaveSettings compares against it to detect a cleared meter
        /// address, and restores it when clearing is not authorized.
        /// </summary>
        private string _meterIpOrig = "";

        /// <summary>
        /// Time of the last counted tap on the server URL field; this one and the company code one
        /// are null before the first tap.
        /// </summary>
        private DateTime? lastServerTap;
        private DateTime? lastCompanyTap;
        /// <summary>
        /// Taps counted in the current burst. A burst is a run of taps, each closer than
        /// tapTolerance to the one before, and its third tap opens the unlock prompt.
        /// </summary>
        private int serverTapCount;
        private int companyTapCount;
        private const int tapsRequired = 3;
        /// <summary>
        /// Gap in milliseconds that ends a burst: a gap of 500 ms or more starts counting again
        /// from one.
        /// </summary>
        private const int tapTolerance = 500;

        // Variables
        private string _ssid;
        private string _currentHotspot;
        private string _wpaKey;
        private string _truckName;
        private string _syncUrl;
        private string _chatUrl;
        private string _companyCode;
        private string _meterUrl;
        private string _obcMacAddress;
        private decimal? _noFlowTimer;
        private string _printerName;
        private string _printerAddress;
        private string _meterTestResults;
        private string _serverUrlHelperText;
        private string _companyCodeHelperText;
        private bool _globalManual;
        private bool _canSeeServerUrl;
        private bool _canChangeCompanyCode;
        private bool _canChangeServerUrl;
        /// <summary>
        /// Names offered in the printer action sheet. GetPrinterList always ends this list with the
        /// no-printer entry.
        /// </summary>
        private List<string> _printerList;
        /// <summary>
        /// Printers from the last discovery that did not throw. OnPrinterSelected maps a chosen
        /// name back to its address through this list.
        /// </summary>
        private IReadOnlyList<BluetoothPrinter> _printers;
        /// <summary>
        /// Result of the last meter test that completed.
        /// </summary>
        private MeterConnectionResults meterResults;
        /// <summary>
        /// Starts as an empty list so ChangeLanguage has something to read before LoadLanguages
        /// runs.
        /// </summary>
        private IList<Language> _supportedLanguages = Enumerable.Empty<Language>().ToList();
        private readonly INavigationService navigationService;
        private readonly IEventAggregator eventAggregator;
        private readonly IAppSettings appSettings;
        private readonly IDeliveryDb database;
        private readonly IWiFiManager wiFi;
        private readonly IPrinterDiscovery printerDiscovery;
        private readonly IUserDialogs userDialogs;
        private readonly ISolneRenAPI solneRenApi;
        private readonly IGpsManager gpsManager;
        private readonly IInstrumentation instrumentation;
        private readonly IPODHelpers podHelpers;
        private readonly IDeviceService deviceService;
        private readonly ISyncManager syncManager;
        private readonly IDeliveryDataPreserver dataPreserver;
        /// <summary>
        /// Resolved in InitializeAsync only when settings already exist, and disposed in Dispose
        /// when present.
        /// </summary>
        private ITurnByTurnManager mapDataDownloader;
        private bool _useDefaultUrls;
        private string _obcServiceVersion;
        /// <summary>
        /// Meter controller choices built in the constructor; SetMeterControllerAddress and the
        /// SelectedObcOption setter search this collection.
        /// </summary>
        private MvvmHelpers.ObservableRangeCollection<ObcIpAddress> _obcOptions;
        private ObcIpAddress _selectedObcOption;
        /// <summary>
        /// Helper text shown before any meter address is set; the MeterAddress setter replaces it
        /// with the formatted text.
        /// </summary>
        private string _obcIpAddressHelperText = AppResources.SettingsPage_Meter_DefaultObcIpHelper;
        private string _selectedPrinter;

#pragma warning restore IDE0044 // Add readonly modifier
        #endregion

        #region Private Methods

        /// <summary>
        /// Stores the services, subscribes to barcode, setting-change and Wi-Fi-change events,
        /// builds the commands and fills the meter controller options. Each command with a
        /// can-execute rule observes the properties that rule reads, so the view re-queries it
        /// whenever one of them raises a change.
        /// </summary>
        public SettingsPageViewModel(INavigationService navigationService, IEventAggregator eventAggregator, IAppSettings appSettings,
            IDeliveryDb database, IPODHelpers podHelpers, IWiFiManager wiFi, IPrinterDiscovery printerDiscovery, IUserDialogs userDialogs, IUserPrompts userPrompts,
            ISolneRenAPI solneRenAPI, IGpsManager gpsManager, IInstrumentation instrumentation, IDeviceService deviceService, ISyncManager syncManager, IDeliveryDataPreserver dataPreserver)
        {
            this.userPrompts = userPrompts;
            solneRenApi = solneRenAPI;
            this.userDialogs = userDialogs;
            this.printerDiscovery = printerDiscovery;
            this.wiFi = wiFi;
            this.database = database;
            this.appSettings = appSettings;
            this.eventAggregator = eventAggregator;
            this.navigationService = navigationService;
            this.gpsManager = gpsManager;
            this.instrumentation = instrumentation;
            this.podHelpers = podHelpers;
            this.deviceService = deviceService;
            this.syncManager = syncManager;
            this.dataPreserver = dataPreserver;

            // Every scanned barcode is treated as a configuration barcode while this subscription
            // exists.
            barcodeToken = eventAggregator.GetEvent<BarcodeEvent>()
                .Subscribe(e =>
                {
                    ProcessBarcode(e.Barcode);
                });

            ToolbarCommand = new DelegateCommand(async () =>
            {
                await ToolbarCommandHandler();
            });

            // register other commands
            RefreshPrinterListCommand = new DelegateCommand(async () =>
            {
                await RefreshPrinterListCommandHandler();
            });

            ShowWiFiNetworksComand = new DelegateCommand(WiFiScanCommandHandler);

            // The printer test needs both a name and an address. Like the meter and server tests,
            // it cannot start while IsBusy is set by another test.
            TestPrinterCommand = new DelegateCommand(async () =>
            {
                await TestPrinterCommandHandler();
            }, () =>
                !String.IsNullOrWhiteSpace(PrinterAddress) &&
                !String.IsNullOrWhiteSpace(PrinterName) &&
                !IsBusy).ObservesProperty(() => PrinterAddress)
                .ObservesProperty(() => PrinterName)
                .ObservesProperty(() => IsBusy);

            TestMeterCommand = new DelegateCommand(async () =>
            {
                await TestMeterCommandHandler();
            }, () =>
            {
                // Allows the meter test only when there is an address, manual mode is off and no
                // test is running. A NullReferenceException during the check yields false instead
                // of propagating.
                try
                {
                    return !String.IsNullOrWhiteSpace(MeterAddress)
                        && !GlobalManual
                        && (!IsBusy);

                }
                catch (NullReferenceException)
                {
                    return false;
                }
            }).ObservesProperty(() => MeterAddress)
                .ObservesProperty(() => GlobalManual)
                .ObservesProperty(() => IsBusy);

            // Diagnostics need an address that does not start with MOCK, in any letter case, and
            // need manual mode off.
            ShowMeterDiagsCommand = new DelegateCommand(async () =>
            {
                await ShowMeterDiagsCommandHandler();
            }, () =>
                !String.IsNullOrWhiteSpace(MeterAddress) &&
                !((MeterAddress ?? "").StartsWith("MOCK", StringComparison.CurrentCultureIgnoreCase)) &&
                (!GlobalManual)
                ).ObservesProperty(() => MeterAddress)
                .ObservesProperty(() => GlobalManual);

            // Shows the text of the last meter test; enabled only once a test has produced some
            // text.
            ShowMeterTestResultsCommand = new DelegateCommand(async () =>
            {
                await userPrompts.AlertAsync(MeterTestResults ?? "", AppResources.SettingsPage_MeterTestResults);
            }, () =>
                !String.IsNullOrWhiteSpace(MeterTestResults) &&
                (!GlobalManual)
                ).ObservesProperty(() => MeterTestResults)
                .ObservesProperty(() => GlobalManual);

            TestServerCommand = new DelegateCommand(async () =>
            {
                await TestServerCommandHandler();
            }, () =>
                !String.IsNullOrWhiteSpace(ServerURL) &&
                (!IsBusy))
                .ObservesProperty(() => ServerURL)
                .ObservesProperty(() => IsBusy);

            // The toggle passes its new state. Only switching manual mode on runs the
            // authorization check; switching it off needs none.
            GlobalManualToggledCommand = new DelegateCommand<bool?>(async (obj) =>
            {
                if (obj == true) await GlobalManualToggledHandler();
            });
            ActivateCompanyCodeCommand = new DelegateCommand(async () => await ActivateCompanyCodeCommandHandler());
            ActivateServerUrlCommand = new DelegateCommand(async () => await ActivateServerUrlCommandHandler());

            // Keeps three displayed values in step with settings published elsewhere; other
            // setting keys are ignored.
            settingsToken = this.eventAggregator.GetEvent<SettingChangedEvent>().Subscribe(args =>
            {
                if (args.SettingKey == "obc_mac_address")
                {
                    ObcMacAddress = args.NewSettingValue.ToString();
                }
                else if (args.SettingKey == "obc_service_version")
                {
                    ObcServiceVersion = args.NewSettingValue.ToString();
                }
                else if (args.SettingKey == "current_ssid_key")
                {
                    CurrentHotspot = args.NewSettingValue.ToString();
                }
            });

            // Whenever a Wi-Fi change is published, the connected hotspot is read again and
            // assigned on the main thread.
            wifiChangedToken = eventAggregator.GetEvent<WiFiChangedEvent>()
                .Subscribe(_ => MainThread.BeginInvokeOnMainThread(() =>
                    CurrentHotspot = this.wiFi.ConnectedToWhichHotspot()));

            // Two fixed controller addresses plus two sentinels. The entry whose address is Other
            // prompts for a custom address, and the entry whose address is None maps to an empty
            // meter address. SetMeterControllerAddress and the SelectedObcOption setter depend on
            // these sentinel values.
            ObcOptions = new MvvmHelpers.ObservableRangeCollection<ObcIpAddress>
            {
                new ObcIpAddress
                {
                    Description = LocalizationResourceManager.Current["Global_Primary"],
                    IpAdress = "192.168.50.2"
                },
                new ObcIpAddress
                {
                    Description = LocalizationResourceManager.Current["Global_Secondary"],
                    IpAdress = "192.168.50.3"
                },
                new ObcIpAddress
                {
                    Description = LocalizationResourceManager.Current["Global_Other"],
                    IpAdress = "Other"
                },
                new ObcIpAddress
                {
                    Description = LocalizationResourceManager.Current["Global_None"],
                    IpAdress = "None"
                }
            };
        }

        /// <summary>
        /// Unlocks server URL editing after three quick taps. From a fresh page: tap 1 finds no
        /// earlier tap and raises the count from 0 to 1; tap 2 within 500 ms raises it to 2; tap 3
        /// within 500 ms of tap 2 sees 2 and asks for confirmation. A gap of 500 ms or more at any
        /// point restarts the count at 1 with that tap. The prompt path changes neither the count
        /// nor the stored tap time.
        /// </summary>
        private async Task ActivateServerUrlCommandHandler()
        {
            var now = DateTime.Now;
            if (lastServerTap.HasValue && (DateTime.Now - lastServerTap.Value).TotalMilliseconds >= tapTolerance)
            {
                // reset the count
                this.serverTapCount = 1;
                this.lastServerTap = now;
            }
            else
            {
                // A count of 2 means the current tap is the third one of the burst.
                if (this.serverTapCount == 2)
                {
                    var confirm = await userPrompts.ConfirmAsync(AppResources.SettingsPage_EnableServerUrlPrompt + "?");
                    if (confirm) this.CanChangeServerUrl = true;
                }
                else
                {
                    this.serverTapCount++;
                    this.lastServerTap = now;
                }
            }
        }

        /// <summary>
        /// Applies the same three-tap unlock as ActivateServerUrlCommandHandler to the company code
        /// field, with its own counter and timestamp.
        /// </summary>
        private async Task ActivateCompanyCodeCommandHandler()
        {
            var now = DateTime.Now;
            if (lastCompanyTap.HasValue && (DateTime.Now - lastCompanyTap.Value).TotalMilliseconds >= tapTolerance)
            {
                // reset the count
                this.companyTapCount = 1;
                this.lastCompanyTap = now;
            }
            else
            {
                if (this.companyTapCount == 2)
                {
                    var confirm = await userPrompts.ConfirmAsync(AppResources.SettingsPage_EnableCompanyCodePrompt + "?");
                    if (confirm) this.CanChangeCompanyCode = true;
                }
                else
                {
                    this.companyTapCount++;
                    this.lastCompanyTap = now;
                }
            }
        }

        /// <summary>
        /// Subscribes for the scan result before starting the scan, and shows a loading dialog that
        /// the result handler hides. Each request stores a new token in wifiScanToken.
        /// </summary>
        private void WiFiScanCommandHandler()
        {
            wifiScanToken = eventAggregator.GetEvent<WiFiNetworkScanCompleteEvent>()
            .Subscribe(async (List<string> obj) =>
            {
                await HandleWiFiScanCompleteEvent(obj);
            });

            userDialogs.ShowLoading(AppResources.SettingsPage_ScanningForNetworksPrompt + "...");
            wiFi.GetWiFiNetworks();
        }

        /// <summary>
        /// Handles one scan result. It hides the loading dialog and drops the subscription, so each
        /// later scan needs a new request.
        /// </summary>
        private async Task HandleWiFiScanCompleteEvent(List<string> discoveredWiFiNetworks)
        {
            userDialogs.HideLoading();
            eventAggregator.GetEvent<WiFiNetworkScanCompleteEvent>().Unsubscribe(wifiScanToken);

            // An empty result only shows a message, and SSID keeps its value.
            if (!discoveredWiFiNetworks.Any())
            {
                await userDialogs.AlertAsync(AppResources.SettingsPage_NoNetworksFoundMessage, AppResources.SettingsPage_NoNetworksFoundTitle);
                return;
            }

            var selectedWiFiNetwork = await userDialogs.ActionSheetAsync(AppResources.SettingsPage_SelectWiFiNetworkActionSheetTitle,
                AppResources.Global_Cancel, null, null, discoveredWiFiNetworks.ToArray());

            // The chosen network only fills SSID. No connection is made until SaveSettings runs.
            if (selectedWiFiNetwork != AppResources.Global_Cancel)
                SSID = selectedWiFiNetwork;
        }

        /// <summary>
        /// Clears the initialization flag after navigation, so setter prompts and the manual-mode
        /// check apply to later changes.
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            _isIniting = false;
        }

        /// <summary>
        /// Loads the stored settings into the properties while _isIniting is set. It also records
        /// the original values used by SaveSettings and GlobalManualToggledHandler, and decides
        /// which fields can be edited.
        /// </summary>
        public async override Task InitializeAsync(INavigationParameters parameters)
        {
            if (!_isInited)
            {
                _isIniting = true;
                await base.InitializeAsync(parameters);

                // A missing server URL or company code marks a first launch.
                _firstLaunch = String.IsNullOrWhiteSpace(appSettings.ServerURL) || String.IsNullOrWhiteSpace(appSettings.CompanyCode);
                if (!_firstLaunch)
                {
                    // A resolution failure is tolerated and leaves the downloader null, which
                    // Dispose allows for.
                    try { mapDataDownloader = obbeRa.App.IocContainer.Resolve<ITurnByTurnManager>(); }
                    catch { mapDataDownloader = null; }
                }

                #region fields
                CompanyCode = appSettings.CompanyCode;
                ServerURL = appSettings.ServerURL;
                ChatTokenURL = appSettings.ChatTokenURL;
                // A missing meter URL selects the None option, which leaves MeterAddress empty.
                SetMeterControllerAddress(appSettings.MeterURL ?? "None");
                NoFlowTimer = appSettings.NoFlowTimer;
                SSID = appSettings.SSID;
                CurrentHotspot = wiFi.ConnectedToWhichHotspot();
                WiFiKey = appSettings.WPAKey;
                TruckName = appSettings.TruckName;
                PrinterAddress = appSettings.PrinterAddress ?? "";
                PrinterName = appSettings.PrinterName ?? AppConstants.g_NO_PRINTER;
                GlobalManual = appSettings.GlobalManualMode;
                ObcMacAddress = appSettings.ObcMacAddress;
                ObcServiceVersion = appSettings.ObcServiceVersion;
                // Captured after all fields are filled, so the originals reflect the stored
                // values.
                _globalManualOrig = GlobalManual;
                _meterIpOrig = MeterAddress;
                #endregion

                var hasTrip = database.HasTrip();
                // The server URL and company code stay locked while a trip exists; the triple-tap
                // handlers can still unlock them after confirmation.
                CanChangeCompanyCode = CanChangeServerUrl = !hasTrip;

                // Assigned after ServerURL. When its setter runs with true, it replaces ServerURL
                // and the chat URL with defaults and locks the server field, so CanSeeServerUrl is
                // derived only afterwards.
                UseDefaultUrls = appSettings.UseDefaultURL;
                CanSeeServerUrl = !UseDefaultUrls;

                LoadLanguages();

                // Raised so the view reads the helper text that matches the loaded meter address.
                RaisePropertyChanged(nameof(ObcIpAddressHelperText));
                _isInited = true;
                _isIniting = false;
            }
        }

        /// <summary>
        /// Rebuilds the language list from AppResources, so the display names follow the current UI
        /// culture. ChangeLanguage calls it again after switching culture.
        /// </summary>
        private void LoadLanguages()
        {
            SupportedLanguages = new List<Language>
            {
                new Language(AppResources.Global_English_US, "en-US"),
                new Language(AppResources.Global_French, "fr"),
                new Language(AppResources.Global_Spanish, "es")
            };
        }

        /// <summary>
        /// Selects the option whose address equals meterUrl, treating null or empty as None. Any
        /// other value selects the Other option and is also written straight into MeterAddress.
        /// Example: a stored URL that matches neither fixed address nor a sentinel selects Other,
        /// and the direct assignment then sets MeterAddress to that URL. Both callers set
        /// _isIniting first, so selecting Other does not prompt.
        /// </summary>
        private void SetMeterControllerAddress(string meterUrl)
        {
            if (String.IsNullOrEmpty(meterUrl)) meterUrl = "None";
            SelectedObcOption = ObcOptions.FirstOrDefault(o => o.IpAdress == meterUrl);
            if (SelectedObcOption == null)
            {
                SelectedObcOption = ObcOptions.FirstOrDefault(o => o.Description.StartsWith(AppResources.Global_Other));
                MeterAddress = meterUrl;
            }
        }

        /// <summary>
        /// Stops barcode handling when leaving the page, so scans made elsewhere no longer change
        /// these settings. Other subscriptions are not touched here.
        /// </summary>
        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            eventAggregator.GetEvent<BarcodeEvent>()
                .Unsubscribe(barcodeToken);

            base.OnNavigatedFrom(parameters);
        }

        public ICommand ActivateServerUrlCommand { get; private set; }
        public ICommand ActivateCompanyCodeCommand { get; private set; }
        public ICommand GlobalManualToggledCommand { get; private set; }

        #endregion
        #region Public Properties

        public IList<Language> SupportedLanguages
        {
            get { return _supportedLanguages; }
            private set { SetProperty(ref _supportedLanguages, value); }
        }

        public ICommand ToolbarCommand { get; private set; }
        public ICommand RefreshPrinterListCommand { get; private set; }
        public ICommand ShowWiFiNetworksComand { get; private set; }
        public ICommand TestPrinterCommand { get; private set; }
        public ICommand ShowMeterDiagsCommand { get; private set; }
        public ICommand ShowMeterTestResultsCommand { get; private set; }
        public ICommand TestMeterCommand { get; private set; }
        public ICommand TestServerCommand { get; private set; }

        /// <summary>
        /// Turning this on picks a server by the local zone's standard UTC offset in whole hours.
        /// Offsets of -5, -6, -7, -8 and -9 each have an entry, and any other offset uses the -5
        /// entry. BaseUtcOffset ignores daylight saving and Hours truncates, so an offset of -3:30
        /// gives -3 and takes the fallback. Turning it off shows the server field, lets it be
        /// edited only when no trip exists, and restores the stored URLs.
        /// </summary>
        public bool UseDefaultUrls
        {
            get => _useDefaultUrls;
            set => SetProperty(ref _useDefaultUrls, value, () =>
            {
                if (_useDefaultUrls)
                {
                    var offset = TimeZoneInfo.Local.BaseUtcOffset;
                    if (offset.Hours == -5) ServerURL = "https://mh-est.example";
                    else if (offset.Hours == -6) ServerURL = "https://mh-cst.example";
                    else if (offset.Hours == -7) ServerURL = "https://mh-mst.example";
                    else if (offset.Hours == -8) ServerURL = "https://mh-pst.example";
                    else if (offset.Hours == -9) ServerURL = "https://mh-akst.example";
                    else ServerURL = "https://mh-est.example";

                    ChatTokenURL = "https://dispatch.example";
                    // Default URLs are hidden and cannot be edited by hand.
                    CanSeeServerUrl = false;
                    CanChangeServerUrl = false;
                }
                else
                {
                    CanSeeServerUrl = true;
                    CanChangeServerUrl = !database.HasTrip();
                    ServerURL = appSettings.ServerURL;
                    ChatTokenURL = appSettings.ChatTokenURL;
                }
            });
        }

        public bool CanSeeServerUrl
        {
            get => _canSeeServerUrl;
            set => SetProperty(ref _canSeeServerUrl, value);
        }

        public bool CanChangeServerUrl
        {
            get => _canChangeServerUrl;
            set => SetProperty(ref _canChangeServerUrl, value, () => RaisePropertyChanged(nameof(ServerUrlHelperText)));
        }

        /// <summary>
        /// Every change raises TestReset for SERVER so listeners can clear an earlier test result.
        /// </summary>
        public string ServerURL
        {
            get { return _syncUrl; }
            set => SetProperty(ref _syncUrl, value, () => TestReset?.Invoke(this, new DataEventArgs<string>("SERVER")));
        }

        /// <summary>
        /// The text is chosen from CanChangeServerUrl each time it is read; the CanChangeServerUrl
        /// setter raises the change so bindings read it again.
        /// </summary>
        public LocalizedString ServerUrlHelperText
            => new LocalizedString(() => CanChangeServerUrl ? AppResources.SettingsPage_DefaultMobileHubServerHelperText + " *" : AppResources.SettingsPage_CannotChangeServerHelperText);

        public bool CanChangeCompanyCode
        {
            get => _canChangeCompanyCode;
            set => SetProperty(ref _canChangeCompanyCode, value, () => RaisePropertyChanged(nameof(CompanyCodeHelperText)));
        }

        public string CompanyCode
        {
            get => _companyCode;
            set => SetProperty(ref _companyCode, value);
        }

        /// <summary>
        /// Chosen from CanChangeCompanyCode each time it is read, in the same way as
        /// ServerUrlHelperText.
        /// </summary>
        public LocalizedString CompanyCodeHelperText
            => new LocalizedString(() => CanChangeCompanyCode ? AppResources.SettingsPage_DefaultCompanyCodeHelperText + " *" : AppResources.SettingsPage_CannotChangeCompanyCodeHelperText);

        public string ChatTokenURL
        {
            get { return _chatUrl; }
            set => SetProperty(ref _chatUrl, value);
        }

        public MvvmHelpers.ObservableRangeCollection<ObcIpAddress> ObcOptions
        {
            get => _obcOptions;
            set => SetProperty(ref _obcOptions, value);
        }

        /// <summary>
        /// Turns the chosen option into MeterAddress. A fixed option uses its own address and None
        /// yields an empty address. When the user picks Other, a prompt asks for the address; if
        /// the prompt is cancelled, the address stays the option's own address value. The callback
        /// is async, so after the prompt MeterAddress is set later than the selection itself.
        /// </summary>
        public ObcIpAddress SelectedObcOption
        {
            get => _selectedObcOption;
            set => SetProperty(ref _selectedObcOption, value, async () =>
            {
                if (_selectedObcOption != null)
                {
                    var address = _selectedObcOption.IpAdress;
                    if (_selectedObcOption.Description.StartsWith(AppResources.Global_Other))
                    {
                        if (!_isIniting)
                        {
                            var result = await userDialogs.PromptAsync($"{AppResources.SettingsPage_ObcAddressPromptText}?", AppResources.SettingsPage_OtherObcAddressTitle, AppResources.Global_Enter, AppResources.Global_Cancel, "");
                            if (result.Ok) address = result.Text ?? "";
                        }
                        else
                        {
                            // During initialization the stored meter URL is used, and
                            // SetMeterControllerAddress then assigns MeterAddress itself.
                            address = appSettings.MeterURL;
                        }
                    }
                    else if (_selectedObcOption.IpAdress == "None") address = "";

                    MeterAddress = address ?? "";
                }
            });
        }

        /// <summary>
        /// Stores the trimmed value, raises TestReset for METER and rewrites the helper text,
        /// showing None for an empty address. Example: a value with surrounding spaces is stored
        /// without them.
        /// </summary>
        public string MeterAddress
        {
            get { return _meterUrl; }
            set => SetProperty(ref _meterUrl, value?.Trim(), () =>
            {
                TestReset?.Invoke(this, new DataEventArgs<string>("METER"));
                var address = String.IsNullOrEmpty(_meterUrl) ? "None" : _meterUrl;
                ObcIpAddressHelperText = String.Format(AppResources.SettingsPage_Meter_ObcIpHelper, address);
            });
        }

        public string ObcMacAddress
        {
            get { return _obcMacAddress; }
            // Stored trimmed, with null kept as null.
            set => SetProperty(ref _obcMacAddress, value?.Trim());
        }

        public string ObcServiceVersion
        {
            get { return _obcServiceVersion; }
            set => SetProperty(ref _obcServiceVersion, value);
        }

        public string ObcIpAddressHelperText
        {
            get => _obcIpAddressHelperText;
            set => SetProperty(ref _obcIpAddressHelperText, value);
        }

        public decimal? NoFlowTimer
        {
            get { return _noFlowTimer; }
            set => SetProperty(ref _noFlowTimer, value);
        }

        public bool GlobalManual
        {
            get { return _globalManual; }
            set => SetProperty(ref _globalManual, value);
        }

        public string MeterTestResults
        {
            get { return _meterTestResults; }
            set => SetProperty(ref _meterTestResults, value);
        }

        public string PrinterName
        {
            get { return _printerName; }
            // A name change raises TestReset for PRINTER; PrinterAddress changes raise no reset.
            set => SetProperty(ref _printerName, value, () => TestReset?.Invoke(this, new DataEventArgs<string>("PRINTER")));
        }

        public string PrinterAddress
        {
            get { return _printerAddress; }
            set => SetProperty(ref _printerAddress, value);
        }

        public List<string> PrinterList
        {
            get { return _printerList; }
            set => SetProperty(ref _printerList, value);
        }

        /// <summary>
        /// A selection from the picker is handed to OnPrinterSelected, which then resets this
        /// property to null.
        /// </summary>
        public string SelectedPrinter
        {
            get { return _selectedPrinter; }
            set
            {
                SetProperty(ref _selectedPrinter, value, () =>
                {
                    OnPrinterSelected(value);
                });
            }
        }

        public string SSID
        {
            get { return _ssid; }
            set => SetProperty(ref _ssid, value);
        }

        public string WiFiKey
        {
            get { return _wpaKey; }
            set => SetProperty(ref _wpaKey, value);
        }

        public string TruckName
        {
            get { return _truckName; }
            set => SetProperty(ref _truckName, value);
        }

        public string CurrentHotspot
        {
            get { return _currentHotspot; }
            set => SetProperty(ref _currentHotspot, value);
        }

        /// <summary>
        /// Converts the stored UTC time to local time and formats it with the current culture's
        /// default pattern.
        /// </summary>
        public string LastSync
        {
            get
            {
                var utc = appSettings.LastSync;
                var local = utc.ToLocalTime();
                return local.ToString();
            }
        }

        /// <summary>
        /// True only on a physical device whose camera is available and can take photos. This gates
        /// the toolbar's scan option.
        /// </summary>
        public bool CanUseCamera => (DeviceInfo.DeviceType == DeviceType.Physical) &&
                Plugin.Media.CrossMedia.Current.IsCameraAvailable &&
                Plugin.Media.CrossMedia.Current.IsTakePhotoSupported;
        public event EventHandler CameraScanRequested;
        public event TestFailedEventHandler TestFailed;
        public event EventHandler<DataEventArgs<string>> TestPassed;
        public event EventHandler<DataEventArgs<string>> TestReset;

        /// <summary>
        /// Raises CameraScanRequested for its subscribers; does nothing when the camera cannot be
        /// used.
        /// </summary>
        public void ScanConfigBarcode()
        {
            if (CanUseCamera)
            {
                CameraScanRequested?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Queries the paired printers under a loading dialog and returns their names, with the
        /// no-printer entry appended in finally. Example: two paired printers give three entries. A
        /// discovery that throws is swallowed, returns just the no-printer entry and leaves
        /// _printers as it was.
        /// </summary>
        private async Task<List<string>> GetPrinterList()
        {
            using (var d = userDialogs.Loading($"{AppResources.SettingsPage_FindingPrintersPrompt}..."))
            {
                var list = new List<string>();
                try
                {
                    _printers = await printerDiscovery.GetPairedPrinters();
                    list = (from s in _printers select s.Name).ToList();
                    if (list.Count == 0)
                    {
                        d.Hide();
                        await userPrompts.AlertAsync(AppResources.SettingsPage_NoPrintersFoundAlertMessage, AppResources.SettingsPage_NoPrintersFoundAlertTitle);
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    list.Add(AppConstants.g_NO_PRINTER);
                }
                return list;
            }
        }

        /// <summary>
        /// Returns false after an alert when no printer address is set or when printing throws. The
        /// printing helper is resolved from the container on each call.
        /// </summary>
        public async Task<bool> PrintTestPage()
        {
            if (String.IsNullOrEmpty(_printerAddress))
            {
                await userPrompts.AlertAsync(AppResources.SettingsPage_NoPrinterTestPageMessage, AppResources.SettingsPage_NoPrinterTestPageTitle);
                return false;
            }

            try
            {
                await obbeRa.App.IocContainer.Resolve<IPrintingHelpers>().PrintTestPage();
                return true;
            }
            catch (Exception)
            {
                await userPrompts.AlertAsync(AppResources.SettingsPage_TestPageErrorAlertMessage, AppResources.SettingsPage_TestPageErrorAlertTitle);
                return false;
            }
        }

        /// <summary>
        /// Applies a configuration barcode. Each field missing from the barcode keeps its current
        /// value, except the Wi-Fi key, which is replaced whenever it differs, even by an empty
        /// value. _isIniting stays set for the whole method so the meter option change does not
        /// prompt. Parse or apply errors are shown as an alert.
        /// </summary>
        public void ProcessBarcode(string barcode)
        {
            if (String.IsNullOrWhiteSpace(barcode)) return;

            try
            {
                _isIniting = true;

                var cfgBarcode = new AppSetupInformation(barcode);
                var serverUrl = String.IsNullOrEmpty(cfgBarcode.ServerUrl) ? ServerURL : cfgBarcode.ServerUrl;
                var isSaasUrl = serverUrl.IsSaasUrl();
                // Set before ServerURL. Turning default URLs off restores the stored URLs, which
                // the barcode values then overwrite; a SaaS URL instead relies on the defaults
                // chosen by the UseDefaultUrls setter.
                UseDefaultUrls = isSaasUrl;
                if (!isSaasUrl)
                {
                    ServerURL = serverUrl;
                    ChatTokenURL = String.IsNullOrEmpty(cfgBarcode.ChatUrl) ? ChatTokenURL : cfgBarcode.ChatUrl;
                }

                CompanyCode = String.IsNullOrEmpty(cfgBarcode.CompanyCode) ? CompanyCode : cfgBarcode.CompanyCode;

                // MeterControllerName supplies the meter address; when it is empty, the current
                // address is applied again.
                var meterUrl = String.IsNullOrEmpty(cfgBarcode.MeterControllerName) ? MeterAddress : cfgBarcode.MeterControllerName;
                SetMeterControllerAddress(meterUrl);

                SSID = String.IsNullOrEmpty(cfgBarcode.SSID) ? SSID : cfgBarcode.SSID;
                if (!String.Equals(WiFiKey, cfgBarcode.WiFiKey)) WiFiKey = cfgBarcode.WiFiKey;
                TruckName = String.IsNullOrEmpty(cfgBarcode.TruckNumber) ? TruckName : cfgBarcode.TruckNumber;
            }
            catch (Exception ex)
            {
                userPrompts.Alert(ex.Message, "Could not configure app");
            }
            finally
            {
                _isIniting = false;
            }
        }

        /// <summary>
        /// Validates the input and, if the meter address was cleared, asks for authorization. It
        /// then decides whether a server or company change needs a reset, and copies the edited
        /// values into appSettings. Each early return leaves appSettings untouched and keeps the
        /// page open.
        /// </summary>
        private async Task SaveSettings()
        {
            var proceed = true;
            var resetTrip = false;
            var purgeData = false;
            Uri newUri;

            if (String.IsNullOrEmpty(ServerURL))
            {
                await userPrompts.AlertAsync(AppResources.SettingsPage_MissingServerValidationMessage, AppResources.SettingsPage_MissingServerValidationTitle);
                return;
            }

            if (String.IsNullOrEmpty(CompanyCode))
            {
                await userPrompts.AlertAsync(AppResources.SettingsPage_MissingCompanyCodeValidationMessage, AppResources.SettingsPage_MissingCompanyCodeValidationTitle);
                return;
            }

            #region Check if Global Manual should be turned off
            // Clearing the meter address on a metered vehicle that had one needs the same
            // manual-delivery authorization as switching global manual mode on.
            if (appSettings.IsVehicleMetered && String.IsNullOrEmpty(MeterAddress) && !String.IsNullOrEmpty(_meterIpOrig))
            {
                var manPin = podHelpers.ManualDeliveryAuthIsRequired(appSettings.UserRefId);

                bool clear = false;

                // No needs no check, Yes needs a valid PIN and Unauthorized refuses. Any other
                // value also leaves clear false.
                switch (manPin)
                {
                    case TriStateSettingsPreferences.No:
                        clear = true;
                        break;

                    case TriStateSettingsPreferences.Yes:
                        var result = await userPrompts.PromptAsync(AppResources.Global_ManualModePromptMessage,
                            AppResources.Global_EnterPIN, AppResources.Global_ManualModePromptTitle,
                            AppResources.Global_Cancel, AppResources.Global_PinNumber, 3);

                        if (result.Ok)
                        {
                            var username = appSettings.UserName;
                            var password = appSettings.Password;

                            // When nobody is logged in, credentials are asked for and passed along
                            // with the PIN. Cancelling either prompt sends null credentials.
                            if (!appSettings.IsLoggedIn)
                            {
                                // prompt for username
                                var usernamePrompt = await userPrompts.PromptAsync(AppResources.Global_EnterUserNamePromptText,
                                    AppResources.Global_Username, AppResources.Global_Ok, AppResources.Global_Cancel, AppResources.Global_Username, 0);

                                if (usernamePrompt.Ok)
                                {
                                    username = usernamePrompt.Text;

                                    var passwordPrompt = await userPrompts.PromptAsync(AppResources.Global_EnterPasswordPromptText,
                                        AppResources.Global_Password, AppResources.Global_Ok, AppResources.Global_Cancel, AppResources.Global_Password, 5);

                                    if (passwordPrompt.Ok)
                                    {
                                        password = passwordPrompt.Text;
                                    }
                                    else
                                    {
                                        username = password = null;
                                    }
                                }
                                else
                                {
                                    username = password = null;
                                }
                            }

                            var key = result.Text.Trim();

                            using (var d = userDialogs.Loading($"{AppResources.Global_CheckingPinPrompt}..."))
                            {
                                // An empty PIN fails without calling the PIN check.
                                var isValidPin = !String.IsNullOrEmpty(key) && await podHelpers.IsResetPINValid(key, "manual", username, password);

                                if (!isValidPin)
                                {
                                    d.Hide();
                                    await userPrompts.AlertAsync(AppResources.Global_InvalidPinMessage, AppResources.Global_InvalidPIN);
                                }
                                else
                                {
                                    clear = true;
                                }
                            }
                            // The credentials are dropped from the locals once the check finishes.
                            username = null;
                            password = null;
                        }
                        break;

                    case TriStateSettingsPreferences.Unauthorized:
                        await userPrompts.AlertAsync(AppResources.Global_ManualModeUnauthorizedMessage, AppResources.Global_Unauthorized);
                        clear = false;
                        break;
                }

                if (!clear)
                {
                    // When authorization is refused, the original meter address is put back and
                    // nothing is saved.
                    MeterAddress = _meterIpOrig;
                    return;
                }
            }
            #endregion
            try
            {
                var serverUrl = _syncUrl;
                if (!serverUrl.StartsWith("http", StringComparison.CurrentCultureIgnoreCase)) serverUrl = $"https://{serverUrl}";
                newUri = new Uri(serverUrl);
            }
            catch (FormatException)
            {
                await userPrompts.AlertAsync(AppResources.SettingsPage_InvalidUrlAlertMessage, AppResources.SettingsPage_InvalidUrlAlertTitle);
                return;
            }

            try
            {
                // Compares against the stored server URL, normalized the same way. An empty stored
                // URL leaves nothing to reset.
                var serverUrl = appSettings.ServerURL;
                if (String.IsNullOrEmpty(serverUrl))
                    resetTrip = false;
                else
                {
                    if (!serverUrl.StartsWith("http", StringComparison.CurrentCultureIgnoreCase))
                        serverUrl = $"https://{serverUrl}";
                    var uri = new Uri(serverUrl);

                    var newServer = $"{newUri.Scheme}://{newUri.Host}";
                    // Two SaaS URLs never count as a change, even when the hosts differ. The new
                    // side is checked as scheme plus host only.
                    if ((serverUrl.IsSaasUrl() && newServer.IsSaasUrl()))
                    {
                        // do nothing because they are both checked in as SaaS urls
                        resetTrip = false;

                    }
                    else
                    {
                        // Otherwise host plus path decide, ignoring letter case, scheme, port and
                        // query. Example: the same host with only the scheme changed from http to
                        // https does not reset, but a different path on the same host does.
                        resetTrip = !$"{newUri.Host}{newUri.AbsolutePath}".Equals($"{uri.Host}{uri.AbsolutePath}",
                            StringComparison.InvariantCultureIgnoreCase);
                    }
                }
            }
            catch (Exception ex)
            {
                instrumentation.Error($"Error evaluating changes to server URL: {ex}");
                await userPrompts.AlertAsync(String.Format(AppResources.SettingsPage_SaveServerUrlErrorAlertMessage.UnescapeFormattingCharacters(), ex.Message), AppResources.Global_Error);
                return;
            }

            var resetForCompanyCode = false;
            // A company code change counts only when a code was stored before, and the comparison
            // ignores letter case.
            if (!String.IsNullOrEmpty(appSettings.CompanyCode))
            {
                resetForCompanyCode = !CompanyCode.Equals(appSettings.CompanyCode, StringComparison.InvariantCultureIgnoreCase);
            }

            if (resetTrip || resetForCompanyCode)
            {
                // The single answer sets three flags. Declining cancels the whole save; accepting
                // purges data. So a company code change on its own also leads to a purge and a
                // reset.
                proceed = resetTrip = purgeData = await userPrompts.ConfirmAsync(AppResources.SettingsPage_PurgeDataPromptMessage
                    .UnescapeFormattingCharacters(),
                    AppResources.SettingsPage_PurgeDataPromptTitle);

                // The driver's answer is written to the audit log before any purge.
                database.CreateAuditRecord($"Driver answered '{(resetTrip ? "Yes" : "No")}' when asked to confirm changing company code or server URL", AppConstants.g_AUDITTYPE_DRIVER_RESPONSE, Models.DataModel.Audit.LogLevel.Info, null);

                if (resetTrip)
                {
                    // After the purge, the stored identity, license, login and terms state are
                    // cleared, LastSync goes back to a fixed past date, and preserved delivery
                    // data is cleared.
                    database.PurgeDatabase();
                    // reset the current settings
                    appSettings.DeviceAssetRefId = Guid.Empty;
                    appSettings.UserName = null;
                    appSettings.UserSignature = string.Empty;
                    appSettings.UserLastName = null;
                    appSettings.UserFirstName = null;
                    appSettings.UserEmail = null;
                    appSettings.DeviceLicense = null;
                    appSettings.DeviceName = null;
                    appSettings.LastSync = new DateTime(2000, 1, 1);
                    appSettings.IsLoggedIn = false;
                    appSettings.TermsOfServiceVersion = null;
                    dataPreserver.Clear();
                }
            }

            #region Save settings
            if (proceed)
            {
                var oldSSID = appSettings.SSID;
                // Values are trimmed on save. ServerURL and CompanyCode were checked as non-empty
                // above; the meter URL, printer name and printer address must be non-null here
                // because they are trimmed without a null guard.
                appSettings.SSID = (_ssid ?? "").Trim();
                appSettings.TruckName = (_truckName ?? "").Trim();
                appSettings.WPAKey = (_wpaKey ?? "").Trim();
                appSettings.ServerURL = _syncUrl.Trim();
                appSettings.ChatTokenURL = (_chatUrl ?? "").Trim();
                appSettings.UseDefaultURL = _useDefaultUrls;
                appSettings.MeterURL = _meterUrl.Trim();
                // Convert.ToInt32 rounds a decimal to the nearest whole number, ties to even: 2.5
                // gives 2 and 3.5 gives 4. An empty timer saves 0.
                appSettings.NoFlowTimer = Convert.ToInt32(_noFlowTimer ?? 0M);
                appSettings.CompanyCode = _companyCode.Trim();
                appSettings.PrinterName = _printerName.Trim();
                appSettings.PrinterAddress = _printerAddress.Trim();
                appSettings.GlobalManualMode = _globalManual;

                // Tags App Center telemetry with the saved company code and server URL.
                Microsoft.AppCenter.AppCenter.SetUserId($"{appSettings.CompanyCode}@{appSettings.ServerURL}");

                // Connects only when an SSID is entered and it differs from the hotspot currently
                // joined. The previously stored SSID is passed to the Wi-Fi manager as well.
                if (!String.IsNullOrWhiteSpace(_ssid) && !_ssid.Equals(_currentHotspot ?? ""))
                {
                    wiFi.ConnectToHotspot(oldSSID, _ssid.Trim(), (_wpaKey ?? "").Trim());

                    // remind android10
                    if (DeviceInfo.Platform == DevicePlatform.Android && DeviceInfo.Version >= new Version(10, 0))
                        await userPrompts.AlertAsync(AppResources.SettingsPage_DisableWiFiAlertText);
                }

                // After a reset, GPS and sync stop and navigation restarts at the app init page
                // through an absolute path, which replaces the stack. Otherwise the page simply
                // goes back.
                if (resetTrip)
                {
                    await gpsManager.Stop();
                    syncManager.Stop();
                    await navigationService.NavigateAsync("/NavigationPage/AppInitPage");
                }
                else
                {
                    await navigationService.GoBackAsync();
                }
            }
            #endregion
        }

        private void OnTestPassed(string testName)
        {
            TestPassed?.Invoke(this, new DataEventArgs<string>(testName));
        }

        /// <summary>
        /// Raises TestFailed and also alerts the message, so every failed test is shown to the
        /// user.
        /// </summary>
        private void OnTestFailed(string testName, string message)
        {
            TestFailed?.Invoke(this, new TestFailedEventArgs(testName, message));
            userPrompts.Alert(message, AppResources.Global_SystemAlert);
        }

        /// <summary>
        /// Maps a picked name to a printer and saves it to appSettings at once, outside
        /// SaveSettings. MOCK sets a mock printer. The no-printer entry writes that constant to
        /// both name and address. Any other name takes the first discovered printer with that name,
        /// and an unknown name changes nothing. The finally block resets SelectedPrinter, whose
        /// setter calls back here with null, which returns at once.
        /// </summary>
        public void OnPrinterSelected(string printer)
        {
            try
            {
                if (printer == null)
                    return;

                if (printer == "MOCK")
                {
                    PrinterAddress = "MOCK";
                    PrinterName = "MOCK Printer";
                    appSettings.PrinterName = PrinterName;
                    appSettings.PrinterAddress = PrinterAddress;
                    return;
                }

                if (printer == AppConstants.g_NO_PRINTER)
                {
                    PrinterName = AppConstants.g_NO_PRINTER;
                    PrinterAddress = AppConstants.g_NO_PRINTER;
                    appSettings.PrinterName = AppConstants.g_NO_PRINTER;
                    appSettings.PrinterAddress = AppConstants.g_NO_PRINTER;
                }
                else
                {
                    var printers = _printers.FirstOrDefault(t => t.Name == printer);
                    if (printers != null)
                    {
                        PrinterAddress = printers.Address;
                        PrinterName = printers.Name;
                        appSettings.PrinterName = PrinterName;
                        appSettings.PrinterAddress = PrinterAddress;
                    }
                }
            }
            catch (ArgumentOutOfRangeException)
            {
                // Logs the printer count and the requested name when an
                // ArgumentOutOfRangeException is caught.
                instrumentation.Error($"Tried to select a printer that doesn't exist: printer count={_printerList.Count}, printer name={printer}");
            }
            finally
            {
                SelectedPrinter = null;
            }
        }

        /// <summary>
        /// Keeps the part of MeterAddress before the first colon, dropping any port, and opens that
        /// host's lcr.http page over plain HTTP in the browser. Example: an address of host:8080
        /// opens lcr.http on host. An address that cannot form a URI only shows an alert.
        /// </summary>
        private async Task ShowMeterDiagsCommandHandler()
        {
            Uri uri;
            var parts = MeterAddress.Split(':');
            if (Uri.TryCreate($"http://{parts[0]}/lcr.http", UriKind.Absolute, out uri))
            {
                try
                {
                    await Browser.OpenAsync(uri);
                }
                catch (Exception ex)
                {
                    instrumentation.Info($"Could not open OBC diagnostics page: {ex.Message}");
                    await userPrompts.AlertAsync(AppResources.SettingsPage_ObcDiagnosticsPageErrorMessage, AppResources.SettingsPage_ObcDiagnosticsPageErrorTitle);
                }
            }
            else
            {
                await userPrompts.AlertAsync(AppResources.SettingsPage_InvalidObcAddressMessage);
            }
        }

        /// <summary>
        /// Refreshes the list, then offers it in an action sheet. Any choice other than Cancel,
        /// including the no-printer entry, is applied.
        /// </summary>
        private async Task RefreshPrinterListCommandHandler()
        {
            PrinterList = await GetPrinterList();

            var option = await userDialogs.ActionSheetAsync(AppResources.SettingsPage_Printer_SelectPickerTitle, AppResources.Global_Cancel, null, null, _printerList.ToArray());
            if (option != AppResources.Global_Cancel)
                OnPrinterSelected(option);
        }

        /// <summary>
        /// Marks the model busy, prints on a worker thread under a loading dialog, and then asks
        /// the user whether the page came out. A declined answer and a print failure both report
        /// the same printer failure.
        /// </summary>
        private async Task TestPrinterCommandHandler()
        {
            IsBusy = true;

            using (var d = userDialogs.Loading($"{AppResources.SettingsPage_RunningTest}..."))
            {
                await Task.Delay(100);

                // PrintTestPage shows its own alerts on failure, so the false result here only
                // chooses the failure event.
                var success = await Task.Run(() => PrintTestPage());

                d.Hide();

                if (success)
                {
                    var pass = await userPrompts.ConfirmAsync(AppResources.SettingsPage_TestPageSuccessPromptText);
                    if (pass)
                    {
                        OnTestPassed("PRINTER");
                    }
                    else
                        OnTestFailed("PRINTER", AppResources.SettingsPage_TestPagePrintErrorMessage);
                }
                else
                    OnTestFailed("PRINTER", AppResources.SettingsPage_TestPagePrintErrorMessage);
            }

            IsBusy = false;
        }

        /// <summary>
        /// Clears the previous result and stores the current address as MeterURL before the test,
        /// so that setting changes even if the page is never saved. A connected result passes.
        /// Otherwise, or on a MeterException, the result text becomes MeterTestResults and the test
        /// fails.
        /// </summary>
        private async Task TestMeterCommandHandler()
        {
            IsBusy = true;
            MeterTestResults = null;
            appSettings.MeterURL = MeterAddress;

            var meterHelper = obbeRa.App.IocContainer.Resolve<IMeterHelpers>();
            if (meterHelper != null)
            {
                using (userDialogs.Loading($"{AppResources.SettingsPage_RunningTest}..."))
                {
                    try
                    {
                        var results = await meterHelper.RunMeterTest();
                        meterResults = results;
                        MeterTestResults = meterResults.ToString();
                        if (results.IsConnected)
                            OnTestPassed("METER");
                        else
                            OnTestFailed("METER", results.ToString());
                    }
                    catch (MeterException mex)
                    {
                        MeterTestResults = mex.Message;
                        OnTestFailed("METER", mex.Message);
                    }
                }
            }
            IsBusy = false;
        }

        /// <summary>
        /// Builds the menu from localized labels and dispatches by comparing the picked label. The
        /// scan option comes first when the camera can be used.
        /// </summary>
        private async Task ToolbarCommandHandler()
        {
            var options = new List<string>
            {
                AppResources.SettingsPage_Menu_ChangeLanguage,
                AppResources.SettingsPage_Menu_SaveSettings,
            };

            if (CanUseCamera)
            {
                options.Insert(0, AppResources.SettingsPage_Menu_ScanConfigBarcode);
            }

            // Close is passed as the destructive button, apart from the other options.
            var action = await userDialogs.ActionSheetAsync(AppResources.Global_Menu, AppResources.Global_Cancel, AppResources.Global_Close, null, options.ToArray());
            if (action == AppResources.Global_Close)
            {
                // On first launch Close does nothing. Otherwise the user confirms before the page
                // goes back without saving.
                if (!_firstLaunch)
                {
                    var leave = await userPrompts.ConfirmAsync(AppResources.SettingsPage_Menu_ClosePagePromptText, $"{AppResources.Global_Close}?");
                    if (leave)
                        await navigationService.GoBackAsync();
                }
            }
            else if (action == AppResources.SettingsPage_Menu_ChangeLanguage)
            {
                await ChangeLanguage();
            }
            else if (action == AppResources.SettingsPage_Menu_SaveSettings)
            {
                await SaveSettings();
            }
            else if (action == AppResources.SettingsPage_Menu_ScanConfigBarcode)
            {
                ScanConfigBarcode();
            }
        }

        /// <summary>
        /// Switches the UI culture to the chosen language's culture name, stores it as AppCulture,
        /// and reloads the list so the names appear in the new language.
        /// </summary>
        private async Task ChangeLanguage()
        {
            string[] array = _supportedLanguages.Select(l => l.Name).ToArray();
            var selectedLanguage = await userDialogs.ActionSheetAsync(AppResources.SettingsPage_Menu_ChangeLanguageTitle, AppResources.Global_Cancel, null, null, array);
            if (selectedLanguage == AppResources.Global_Cancel)
            {
                return;
            }

            var language = _supportedLanguages.FirstOrDefault(l => l.Name == selectedLanguage);
            LocalizationResourceManager.Current.CurrentCulture = CultureInfo.GetCultureInfo(language.CI);
            appSettings.AppCulture = language.CI;

            LoadLanguages();
        }

        /// <summary>
        /// Tests the edited server URL, not the saved one. The result tuple gives success and, on
        /// failure, the message shown. Exceptions are reported as failures, and IsBusy is cleared
        /// in finally.
        /// </summary>
        private async Task TestServerCommandHandler()
        {
            IsBusy = true;
            using (userDialogs.Loading($"{AppResources.SettingsPage_RunningTest}..."))
            {
                try
                {
                    var result = await podHelpers.RunServerConnectionTest(_syncUrl);
                    if (!result.Item1)
                    {
                        OnTestFailed("SERVER", result.Item2);
                    }
                    else
                    {
                        OnTestPassed("SERVER");
                    }
                }
                catch (Exception ex)
                {
                    OnTestFailed("SERVER", string.Format(AppResources.SettingsPage_ServerUrlTestFailureMessage, ex.Message));
                }
                finally
                {
                    IsBusy = false;
                }
            }
        }

        /// <summary>
        /// Runs only when the user, not initialization, switches manual mode on and it was off when
        /// the page loaded. Authorization follows the same No, Yes-with-PIN and Unauthorized rules
        /// as clearing the meter address in SaveSettings. Without authorization, GlobalManual is
        /// switched back off.
        /// </summary>
        private async Task GlobalManualToggledHandler()
        {
            if (!_isIniting && !_globalManualOrig)
            {
                var manPin = podHelpers.ManualDeliveryAuthIsRequired(appSettings.UserRefId);
                bool clear = false;

                switch (manPin)
                {
                    case TriStateSettingsPreferences.No:
                        clear = true;
                        break;

                    case TriStateSettingsPreferences.Yes:
                        var result = await userPrompts.PromptAsync(AppResources.Global_ManualModePromptMessage,
                            AppResources.Global_EnterPIN, AppResources.Global_ManualModePromptTitle,
                            AppResources.Global_Cancel, AppResources.Global_PinNumber, 3);

                        if (result.Ok)
                        {
                            var username = appSettings.UserName;
                            var password = appSettings.Password;

                            if (!appSettings.IsLoggedIn)
                            {
                                // prompt for username
                                var usernamePrompt = await userPrompts.PromptAsync(AppResources.Global_EnterUserNamePromptText,
                                    AppResources.Global_Username, AppResources.Global_Ok, AppResources.Global_Cancel, AppResources.Global_Username, 0);

                                if (usernamePrompt.Ok)
                                {
                                    username = usernamePrompt.Text;

                                    var passwordPrompt = await userPrompts.PromptAsync(AppResources.Global_EnterPasswordPromptText,
                                        AppResources.Global_Password, AppResources.Global_Ok, AppResources.Global_Cancel, AppResources.Global_Password, 5);

                                    if (passwordPrompt.Ok)
                                    {
                                        password = passwordPrompt.Text;
                                    }
                                    else
                                    {
                                        username = password = null;
                                    }
                                }
                                else
                                {
                                    username = password = null;
                                }
                            }

                            var key = result.Text.Trim();

                            using (var d = userDialogs.Loading($"{AppResources.Global_CheckingPinPrompt}..."))
                            {
                                var isValidPin = !String.IsNullOrEmpty(key) && await podHelpers.IsResetPINValid(key, "manual", username, password);
                                if (!isValidPin)
                                {
                                    d.Hide();
                                    await userPrompts.AlertAsync(AppResources.Global_InvalidPinMessage, AppResources.Global_InvalidPIN);
                                }
                                else
                                {
                                    clear = true;
                                }
                            }
                            username = null;
                            password = null;
                        }
                        break;

                    case TriStateSettingsPreferences.Unauthorized:
                        await userPrompts.AlertAsync(AppResources.Global_ManualModeUnauthorizedMessage, AppResources.Global_Unauthorized);
                        clear = false;
                        break;
                }

                if (!clear)
                {
                    // Reverted on the main thread so the bound toggle updates there.
                    deviceService.BeginInvokeOnMainThread(() => GlobalManual = false);
                }
            }
        }

        #endregion
        #region Base Overrides
        /// <summary>
        /// Removes the barcode and setting-change subscriptions, and disposes the turn-by-turn
        /// manager when one was resolved.
        /// </summary>
        public override void Dispose()
        {
            if (barcodeToken != null)
            {
                eventAggregator.GetEvent<BarcodeEvent>().Unsubscribe(barcodeToken);
            }

            if (settingsToken != null)
            {
                eventAggregator.GetEvent<SettingChangedEvent>().Unsubscribe(settingsToken);
            }

            mapDataDownloader?.Dispose();
        }
        #endregion
    }
}
