/*
 * Drives the screen where a driver closes out a trip. InitializeAsync reads preferences and takes
 * the trip, inventory, totalizers and odometer from the navigation parameters. It then loads
 * terminals and locations and builds the load, order, transfer, offload and meter report
 * collections that the page binds to, that the drill-down commands pass on, and that both print
 * paths read. EndTripCommand shows the posttrip mobile form, checks the odometer and safety
 * inspection, then runs EndTrip: sync, save, send final inventory to the server, print, record end
 * events, sync again and clear local data. Only when EndTrip returns true does TripComplete wipe
 * the session, after which the app navigates to the login page.
 */
using Acr.UserDialogs;
using solneRen.MobileForms.Models;
using obbeRa.Models.DataModel;
using static obbeRa.Models.DataModel.Audit;
using static obbeRa.Models.DataModel.Log;
using obbeRa.Models.DTO;
using obbeRa.Models.ViewModels;
using obbeRa.Models.Exceptions;
using obbeRa.Services.Interfaces;
using Newtonsoft.Json;
using Plugin.Geolocator.Abstractions;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using obbeRa.Models.Printing;
using Prism.Events;
using Xamarin.CommunityToolkit.Helpers;
using MeterService.Models;
using obbeRa.Services;
using MeterService;
using MeterService.Models.ViewModels;
using obbeRa.Resources;
using System.Collections.ObjectModel;
using Microsoft.AppCenter.Crashes;

namespace obbeRa.ViewModels
{
    /// <summary>
    /// The fields below are filled by InitializeAsync and then read by the command handlers, so
    /// every command assumes InitializeAsync has finished without throwing.
    /// </summary>
    public class PosttripSummaryPageViewModel : ViewModelBase
    {
        #region Public Properties and Commands

        public ICommand SummaryBackCommand { get; private set; }

        public ICommand EndTripCommand { get; private set; }

        public ICommand PrintSummaryCommand { get; private set; }

        public ICommand LoadsCommand { get; private set; }

        public ICommand OrdersCommand { get; private set; }

        public ICommand TransfersCommand { get; private set; }

        public ICommand OffloadsCommand { get; private set; }

        /// <summary>
        /// True only when auto print is off and PrinterName is neither empty nor "No Printer". For
        /// example, auto print off and any other printer name gives true. The print paths
        /// themselves check PrinterAddress against "NO_PRINTER", which is a different setting.
        /// </summary>
        public bool ShouldShowPrintTripSummaryToolbarButton
        {
            get
            {
                return (!_autoPrintPostTripSummary && !(string.IsNullOrEmpty(appSettings.PrinterName) ||
                       appSettings.PrinterName == "No Printer"));
            }
        }

        public Trip Trip
        {
            get
            {
                return _trip;
            }
            set
            {
                SetProperty(ref _trip, value);
            }
        }

        /// <summary>
        /// The helper text is computed from this flag, so the setter raises its change notification
        /// whenever the flag actually changes.
        /// </summary>
        public bool OdometerIsRequired
        {
            get => _requireOdometer;
            set
            {
                SetProperty(ref _requireOdometer, value, () =>
                {
                    RaisePropertyChanged("OdometerHelperText");
                });
            }
        }

        /// <summary>
        /// A new LocalizedString is built on every read. When the odometer is required, " *" is
        /// appended to the resource text, so the resolved label becomes the text followed by " *".
        /// </summary>
        public LocalizedString OdometerHelperText
        {
            get
            {
                var requiredSuffix = "";
                if(OdometerIsRequired)
                {
                    requiredSuffix = " *";
                }

                return new LocalizedString(() => AppResources.PosttripSummaryPage_OdometerHelperText + requiredSuffix);
            }
        }

        /// <summary>
        /// Null means nothing has been entered yet. Both end trip and print refuse to go on while
        /// this is null and the odometer is required. EndTrip stores GetValueOrDefault, so an
        /// empty, optional odometer is saved as 0.
        /// </summary>
        public double? Odometer
        {
            get { return _odometer; }
            set { SetProperty(ref _odometer, value); }
        }

        /// <summary>
        /// Copied from the trip for display only. The end-trip validation compares against
        /// _trip.PretripOdometer directly, not against this property.
        /// </summary>
        public double? PreTripOdometer
        {
            get { return _preTripOdometer; }
            set
            {
                SetProperty(ref _preTripOdometer, value);
            }
        }

        /// <summary>
        /// InitializeAsync sets this to true as its last step. EndTripCommandHandler stops with an
        /// alert whenever it is false.
        /// </summary>
        public bool IsSafetyInspectionPerformed
        {
            get { return _isSafetyInspectionPerformed; }
            set { SetProperty(ref _isSafetyInspectionPerformed, value); }
        }

        public string Notes
        {
            get { return _notes; }
            set { SetProperty(ref _notes, value); }
        }

        /// <summary>
        /// The count is updated in the SetProperty callback, which runs only when a different
        /// collection is assigned. Adding to the same collection later leaves LoadCount unchanged,
        /// and because the callback reads Count, a null collection must not be assigned.
        /// </summary>
        public ObservableCollection<LoadReportItemViewModel> Loads
        {
            get => _loads;
            set
            {
                SetProperty(ref _loads, value, () =>
                {
                    LoadCount = _loads.Count;
                });
            }
        }

        public int LoadCount
        {
            get => _loadCount;
            set => SetProperty(ref _loadCount, value);
        }

        /// <summary>
        /// Follows the same pattern as Loads: assigning a new collection refreshes OrderCount from
        /// its Count.
        /// </summary>
        public ObservableCollection<OrderReportItemViewModel> Orders
        {
            get => _orders;
            set => SetProperty(ref _orders, value, () => { OrderCount = _orders.Count; });
        }

        public int OrderCount
        {
            get => _orderCount;
            set => SetProperty(ref _orderCount, value);
        }

        /// <summary>
        /// Transfer report rows come from PopulateTransferInvTransactions. Assigning them refreshes
        /// TransferCount in the same way.
        /// </summary>
        public ObservableCollection<TxnReportItemViewModel> TransferRptItems
        {
            get => _transferRptItems;
            set => SetProperty(ref _transferRptItems, value, () => { TransferCount = _transferRptItems.Count; });
        }

        public int TransferCount
        {
            get => _transferCount;
            set => SetProperty(ref _transferCount, value);
        }

        /// <summary>
        /// Offload report rows come from PopulateOffloadInvTransactions. Assigning them refreshes
        /// OffloadCount in the same way.
        /// </summary>
        public ObservableCollection<TxnReportItemViewModel> OffloadRptItems
        {
            get => _offloadRptItems;
            set => SetProperty(ref _offloadRptItems, value, () => { OffloadCount = _offloadRptItems.Count; });
        }

        public int OffloadCount
        {
            get => _offloadCount;
            set => SetProperty(ref _offloadCount, value);
        }

        /// <summary>
        /// Holds one entry per totalizer, built by PopulateMeterStats, and is passed whole to both
        /// summary print calls.
        /// </summary>
        public ObservableCollection<MeterStatsViewModel> MeterStats
        {
            get => _meterStats;
            set => SetProperty(ref _meterStats, value);
        }

        /// <summary>
        /// Sums of the pre-trip, post-trip and delta columns across all MeterStats entries.
        /// </summary>
        public MeterStatsTotalsViewModel MeterStatsTotals
        {
            get => _meterStatsTotals;
            set => SetProperty(ref _meterStatsTotals, value);
        }

        #endregion

        #region Class Fields

        private readonly INavigationService navigationService;
        private readonly IEventAggregator eventAggregator;
        private readonly IDeliveryDb database;
        private readonly ISolneRenAPI solneRenAPI;
        private readonly IUserDialogs userDialogs;
        private readonly IMeterHelpers meterHelpers;
        private readonly IInstrumentation instrumentation;
        private readonly IGpsManager gpsManager;
        private readonly IPrintingHelpers printingHelpers;
        private readonly IAppSettings appSettings;
        /// <summary>
        /// Not injected directly. The constructor takes it from meterHelpers, and IssueShiftPrint
        /// treats a NullMeterService instance as no meter.
        /// </summary>
        private readonly MeterService.IMeterService meterService;
        private readonly ISyncManager syncManager;
        private readonly IDeliveryDataPreserver dataPreserver;
        private readonly IPODHelpers pODHelpers;
        private readonly IDeviceService deviceService;
        private readonly ITwilioChatHelper chatHelper;
        private readonly IMobileFormsHelpers mobileForms;

        /// <summary>
        /// The parameters this page was opened with, kept so SummaryBackCommand can pass the same
        /// set back when returning.
        /// </summary>
        private INavigationParameters originalParams;

        private Trip _trip;
        protected bool _requireOdometer;
        private double? _odometer;
        private double? _preTripOdometer;
        private bool _isSafetyInspectionPerformed;
        private string _notes;
        /// <summary>
        /// Starts false and is replaced by the stored preference in InitializeAsync. It controls
        /// both the toolbar button and the automatic print inside EndTrip.
        /// </summary>
        private bool _autoPrintPostTripSummary = false;
        /// <summary>
        /// Gates the manual-entry totalizer warnings and the meter service end-trip call in
        /// RecordTripEnded.
        /// </summary>
        private bool _hasDigitalMeters;
        /// <summary>
        /// Set from the trailer when the trip has TrailerRefId, otherwise from the vehicle.
        /// </summary>
        private string _vehicleID;
        private Guid _vehicleRefID;
        private ObservableCollection<LoadReportItemViewModel> _loads;
        private int _loadCount;
        private ObservableCollection<OrderReportItemViewModel> _orders;
        private int _orderCount;
        private ObservableCollection<TxnReportItemViewModel> _transferRptItems;
        private int _transferCount;
        private ObservableCollection<TxnReportItemViewModel> _offloadRptItems;
        private int _offloadCount;
        /// <summary>
        /// Inventory passed in by the caller, or an empty list when the "inventory" parameter is
        /// absent.
        /// </summary>
        private List<InventoryDTO> _allInventory;
        private ObservableCollection<MeterStatsViewModel> _meterStats;
        private MeterStatsTotalsViewModel _meterStatsTotals;
        /// <summary>
        /// Totalizer readings from the caller, or an empty list. They feed PopulateMeterStats, the
        /// MeterId-keyed dictionary sent to the server in EndTrip, and the audit records in
        /// RecordTripEnded.
        /// </summary>
        private List<TotalizerViewModel> _totalizers;
        /// <summary>
        /// Lookup caches loaded once in InitializeAsync. The Populate methods and
        /// GenerateTxnReportItems search them, so they must be loaded before those methods run.
        /// </summary>
        private List<InventoryLocation> _allLocations;
        private List<Terminal> _allTerminals;
        #endregion

        #region Constructor
        /// <summary>
        /// Stores the services and builds every command. No data is loaded here; that waits for
        /// InitializeAsync.
        /// </summary>
        public PosttripSummaryPageViewModel(INavigationService navigationService,
            IEventAggregator eventAggregator,
            IDeliveryDb deliveryDb,
            ISolneRenAPI solneRenAPI,
            IUserDialogs userDialogs,
            IUserPrompts userPrompts,
            IMeterHelpers meterHelpers,
            IInstrumentation instrumentation,
            IGpsManager gpsManager,
            IPrintingHelpers printingHelpers,
            IAppSettings appSettings,
            ISyncManager syncManager,
            IDeliveryDataPreserver dataPreserver,
            IPODHelpers pODHelpers,
            IDeviceService deviceService,
            ITwilioChatHelper chatHelper,
            IMobileFormsHelpers mobileForms)
        {
            this.chatHelper = chatHelper;
            this.mobileForms = mobileForms;
            this.deviceService = deviceService;
            this.pODHelpers = pODHelpers;
            this.dataPreserver = dataPreserver;
            this.syncManager = syncManager;
            this.appSettings = appSettings;
            this.printingHelpers = printingHelpers;
            this.gpsManager = gpsManager;
            this.instrumentation = instrumentation;
            this.meterHelpers = meterHelpers;
            // The meter service is read off the helper so that this view model and the helper
            // share the same instance.
            this.meterService = this.meterHelpers.MeterService;
            this.userPrompts = userPrompts;
            this.userDialogs = userDialogs;
            this.solneRenAPI = solneRenAPI;
            this.database = deliveryDb;
            this.eventAggregator = eventAggregator;
            this.navigationService = navigationService;

            // CanExecute mirrors ShouldShowPrintTripSummaryToolbarButton, and ObservesProperty
            // re-evaluates it each time a change notification for that property is raised.
            PrintSummaryCommand = new DelegateCommand(async () =>
            {
                await PrintSummaryCommandHandler();
            }, () => ShouldShowPrintTripSummaryToolbarButton).ObservesProperty(() => ShouldShowPrintTripSummaryToolbarButton);

            // The posttrip mobile form must be submitted first. If the first tuple item comes back
            // false, the end-trip flow does not start at all.
            EndTripCommand = new DelegateCommand(async () =>
            {
                var completed = await mobileForms.ShowMobileForm(MobileFormHook.Posttrip, MobileFormCompletionSequence.OnSubmit, _trip, true);

                if (!completed.Item1) return;

                await EndTripCommandHandler();
            });

            SummaryBackCommand = new DelegateCommand(async () =>
            {
                // Returns to the previous page with the same parameters this page received.
                await this.navigationService.GoBackAsync(originalParams, false, true);
            });

            // Navigates to the load drill-down only when there is at least one load; otherwise it
            // shows a "no loads" alert. On a failed navigation the alert includes the exception
            // message from the navigation result.
            LoadsCommand = new DelegateCommand(async () =>
            {
                if (this.Loads.Any())
                {
                    var result = await navigationService.NavigateAsync("PostTripLoadSummaryPage", new NavigationParameters { { "loads", Loads } });

                    if (!result.Success)
                    {
                        await userPrompts.AlertAsync(string.Format(AppResources.Global_GenericNavigationErrorFormat, "Load Summary", result.Exception.Message));
                    }
                }
                else
                {
                    await userPrompts.AlertAsync(AppResources.PostTripSummaryPage_NoLoadsAlertText, AppResources.PostTripSummaryPage_NoLoadsAlertTitle);
                }
            });

            // Same pattern as LoadsCommand, passing Orders under the "orders" key.
            OrdersCommand = new DelegateCommand(async () =>
            {
                if (Orders.Any())
                {
                    var result = await navigationService.NavigateAsync("PostTripOrderSummaryPage", new NavigationParameters { { "orders", Orders } });

                    if (!result.Success)
                    {
                        await userPrompts.AlertAsync(string.Format(AppResources.Global_GenericNavigationErrorFormat, "Order Summary", result.Exception.Message));
                    }
                }
                else
                {
                    await userPrompts.AlertAsync(AppResources.PostTripSummaryPage_NoOrdersAlertText, AppResources.PostTripSummaryPage_NoOrdersAlertTitle);
                }
            });

            // Same pattern as LoadsCommand, passing TransferRptItems under the "transfers" key.
            TransfersCommand = new DelegateCommand(async () =>
            {
                if (this.TransferRptItems.Any())
                {
                    var result = await navigationService.NavigateAsync("PostTripTransferSummaryPage", new NavigationParameters { { "transfers", TransferRptItems } });

                    if (!result.Success)
                    {
                        await userPrompts.AlertAsync(string.Format(AppResources.Global_GenericNavigationErrorFormat, "Transfer Summary", result.Exception.Message));
                    }
                }
                else
                {
                    await userPrompts.AlertAsync(AppResources.PostTripSummaryPage_NoTransfersAlertText, AppResources.PostTripSummaryPage_NoTransfersAlertTitle);
                }
            });

            // Same pattern as LoadsCommand, passing OffloadRptItems under the "offloads" key.
            OffloadsCommand = new DelegateCommand(async () =>
            {
                if (this.OffloadRptItems.Any())
                {
                    var result = await navigationService.NavigateAsync("PostTripOffloadSummaryPage", new NavigationParameters { { "offloads", OffloadRptItems } });

                    if (!result.Success)
                    {
                        await userPrompts.AlertAsync(string.Format(AppResources.Global_GenericNavigationErrorFormat, "Offload Summary", result.Exception.Message));
                    }
                }
                else
                {
                    await userPrompts.AlertAsync(AppResources.PostTripSummaryPage_NoOffloadsAlertText, AppResources.PostTripSummaryPage_NoOffloadsAlertTitle);
                }
            });

            // Raised once so bindings and the print command's CanExecute read an initial value. At
            // this point the auto print preference has not been loaded, so the field default of
            // false is used.
            RaisePropertyChanged("ShouldShowPrintTripSummaryToolbarButton");

        }
        #endregion



        #region Public Overrides

        // page requests data from this view model
        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            // The base initialization runs before any of this page's state is read.
            await base.InitializeAsync(parameters);

            // Auto print defaults to false and odometer validation defaults to true when no
            // preference is stored.
            _autoPrintPostTripSummary = database.GetPreferenceValue<bool>(AppConstants.g_AUTO_PRINT_POSTTRIP_SUMMARY_PREFERENCE_KEY, false);
            OdometerIsRequired = database.GetPreferenceValue<bool>(AppConstants.g_VALIDATE_PREPOSTTRIP_ODOMETER_PREFERENCE_KEY, true);

            // Whether digital meters are present depends on the current IsVehicleMetered setting,
            // so it is read here once per page load.
            _hasDigitalMeters = meterHelpers.GetHasDigitalMeters(this.appSettings.IsVehicleMetered);

            // Saved before the trip checks, so the back command has the parameters even if a later
            // step throws.
            originalParams = parameters;

            // A trip is mandatory. A missing key throws NavigationParameterException; a key
            // holding null is logged and then throws a plain Exception. In both cases none of the
            // report collections are built.
            if (parameters.ContainsKey("trip"))
            {
                Trip = parameters.GetValue<Trip>("trip");

                if (_trip != null)
                {
                    // A trailer takes priority over the tractor vehicle when the trip has one.
                    if (_trip.TrailerRefId.HasValue)
                    {
                        _vehicleID = _trip.TrailerCode;
                        _vehicleRefID = _trip.TrailerRefId.Value;
                    }
                    else
                    {
                        _vehicleID = _trip.VehicleCode;
                        _vehicleRefID = _trip.VehicleRefId;
                    }

                    PreTripOdometer = _trip.PretripOdometer;
                }
                else
                {
                    instrumentation.Error("No trip found to complete");

                    throw new Exception("No trip found to complete");
                }
            }
            else
            {
                throw new NavigationParameterException("trip", "Posttrip summary page missing trip parameter");
            }

            // Missing optional lists become empty lists, so the later loops and ToDictionary work
            // on zero items instead of null.
            if (parameters.ContainsKey("inventory"))
            {
                _allInventory = parameters.GetValue<List<InventoryDTO>>("inventory");
            }
            else
            {
                _allInventory = new List<InventoryDTO>();
            }

            if (parameters.ContainsKey("totalizers"))
            {
                _totalizers = parameters.GetValue<List<TotalizerViewModel>>("totalizers");
            }
            else
            {
                _totalizers = new List<TotalizerViewModel>();
            }

            // The odometer is optional. If it is absent or not stored as a double, Odometer stays
            // null and the driver must enter one when it is required.
            if (parameters.TryGetValue("odometer", out double currentOdometer))
            {
                Odometer = currentOdometer;
            }

            // Both caches must be filled before the Populate calls below, which resolve terminal
            // and location names from them.
            _allTerminals = database.GetTerminals();
            _allLocations = database.GetAllInventoryLocations();

            // Each Populate call replaces its whole collection, which also refreshes the matching
            // count. PopulateMeterStats relies on _totalizers and _trip, which are both set above.
            PopulateLoadReportItems();
            PopulateOrderReportItems();
            PopulateTransferInvTransactions();
            PopulateOffloadInvTransactions();
            PopulateMeterStats();

            // Default to safety checks passing
            IsSafetyInspectionPerformed = true;
        }
        #endregion

        #region Public Methods

        async Task EndTripCommandHandler()
        {
            try
            {
                // All odometer checks are skipped when the preference does not require an
                // odometer.
                if (OdometerIsRequired)
                {
                    if (Odometer is null)
                    {
                        await userPrompts.AlertAsync(AppResources.MainPage_EndTrip_EnterOdometerPromptText, AppResources.MainPage_EndTrip_EnterOdometerPromptTitle);
                        return;
                    }

                    // Worked example with PretripOdometer 12000: an entry of 11950 is rejected. An
                    // entry of 14500 differs by 2500, which is over 2000, so the driver must
                    // confirm. An entry of 14000 differs by exactly 2000 and passes without a
                    // prompt.
                    if (Odometer.GetValueOrDefault() < _trip.PretripOdometer)
                    {
                        await userPrompts.AlertAsync(string.Format(AppResources.PosttripSummaryPage_Validation_OdometerLessThanPretrip, _trip.PretripOdometer), AppResources.MainPage_EndTrip_EnterOdometerPromptTitle);
                        return;
                    }
                    else if (Odometer.GetValueOrDefault() - _trip.PretripOdometer > 2000)
                    {
                        var confirmChoice = await userPrompts.ConfirmAsync(string.Format(AppResources.PosttripSummaryPage_OdometerMismatchConfirmTextFormat, Odometer, _trip.PretripOdometer), AppResources.PosttripSummaryPage_OdometerMismatchConfirmTitle, AppResources.Global_Yes, AppResources.Global_No);

                        if(!confirmChoice) return;

                        // Confirmed large jumps leave a warning audit with both readings rounded
                        // to whole numbers by the F0 format.
                        database.CreateAuditRecord(string.Format("The Odometer entered for truck {0} on trip {1} is much larger than the pre-trip: pretrip={2:F0}; post-trip={3:F0}", _trip.VehicleCode, _trip.TripCode, _trip.PretripOdometer, Odometer.Value), "ODOMETER_VALIDATION", obbeRa.Models.DataModel.Audit.LogLevel.Warning, _trip.TripRefId, "Trip");
                    }
                }

                // The safety check runs after the odometer checks, and EndTrip is only attempted
                // when the inspection is marked as performed.
                if (!IsSafetyInspectionPerformed)
                {
                    await userPrompts.AlertAsync("Please conduct and check the safety inspection", AppResources.Global_Alert);
                    return;
                }
                else if (!await EndTrip().ConfigureAwait(false))
                {
                    return;
                }

                // The session is wiped only after EndTrip succeeded, so a failed end leaves the
                // user logged in with the trip settings intact.
                await TripComplete();

                // Reset the app back to the start page
                deviceService.BeginInvokeOnMainThread(async () =>
                {
                    // EndTrip was awaited with ConfigureAwait(false), so this code may be running
                    // off the UI thread; navigation is therefore dispatched to the main thread.
                    // The absolute URI resets the navigation stack to the login page.
                    await navigationService.NavigateAsync("/NavigationPage/LoginPage", null, false, true);
                });
            }
            catch (Exception ex)
            {
                // Any exception from the steps above, including ones thrown inside EndTrip, is
                // reported with company, user and trip codes and then shown to the driver. _trip
                // is non-null here because InitializeAsync throws otherwise.
                Dictionary<string, string> properties = new Dictionary<string, string>()
                {
                    { "companyCode", appSettings.CompanyCode },
                    { "userName", appSettings.UserName },
                    { "tripCode", _trip.TripCode }
                };

                instrumentation.ReportError(ex, "Error ending trip", properties, this._trip.TripRefId, "Trip");
                await userPrompts.AlertAsync(ex.Message, AppResources.Global_Error);
            }
        }

        /// <summary>
        /// Tears down the session: GPS and sync are stopped first, then user, trip, truck and
        /// onboard-computer settings are blanked, retained delivery data is cleared, and chat is
        /// logged out when connected.
        /// </summary>
        public async Task TripComplete()
        {
            // Stop Gps
            await gpsManager.Stop();

            // Stop Sync Process
            syncManager.Stop();

            // Clear app settings
            appSettings.UserName = string.Empty;
            // The user and trip reference ids are reset to Guid.Empty rather than left pointing at
            // the finished trip.
            appSettings.UserRefId = Guid.Empty;
            appSettings.UserSignature = string.Empty;
            appSettings.UserFirstName = string.Empty;
            appSettings.UserLastName = string.Empty;
            appSettings.Password = string.Empty;
            appSettings.TripCode = string.Empty;
            appSettings.TripRefId = Guid.Empty;
            appSettings.TripUpdateAcknowledged = true; // HACK: fixes trip update prompting after user ends trip
            appSettings.TruckName = string.Empty;
            appSettings.ObcServiceVersion = string.Empty;
            appSettings.ObcMacAddress = string.Empty;

            // Clear retained data
            dataPreserver.Clear();

            // Logout of chat
            if (chatHelper.IsConnected)
            {
                chatHelper.Logout();
            }
        }

        /// <summary>
        /// Runs the full end-trip sequence and returns the server's end-trip result. The local
        /// odometerIsValid holds that server result, not an odometer check. A second call while the
        /// first is running returns false immediately because of IsBusy.
        /// </summary>
        public async Task<bool> EndTrip()
        {
            if (IsBusy)
                return false;

            IsBusy = true;
            var odometerIsValid = false;

            try
            {
                bool result = false;

                // The first upload sync must succeed before anything is changed. If it fails, the
                // else branch reports "TripEnd.NotAllItemsPosted", alerts the driver and returns
                // false, leaving the trip untouched.
                using (var dlg = userDialogs.Loading($"{AppResources.Global_Syncing}...", null, null, true))
                {
                    result = await syncManager.StartUploadSync();
                }

                if (result)
                {
                    // Set values for posttrip
                    Trip.PosttripOdometer = _odometer.GetValueOrDefault();
                    Trip.PostTripNotes = Notes;

                    // The end time is local with its offset, while ChangeStamp is UTC.
                    DateTimeOffset endDateTimeOffset = DateTimeOffset.Now;
                    Trip.ChangeStamp = DateTime.UtcNow;
                    Trip.EndTime = endDateTimeOffset;
                    Trip.PostTripInspection = this.IsSafetyInspectionPerformed;

                    // The trip is saved locally before the server is contacted, so a later server
                    // refusal leaves a locally ended trip.
                    database.SaveTrip(_trip);

                    using (var dialog = userDialogs.Loading($"{AppResources.PosttripSummaryPage_EndingTripLoadingText}...", null, null, true))
                    {
                        var finalTripInventory = new FleetVehicleCompartmentBOLInventory();

                        try
                        {
                            // Builds the compartment snapshot. Rows named like the Default or
                            // Other resources are dropped (case-insensitive), names are grouped
                            // upper-cased, and the newest ChangeStamp wins. Example: "C1" quantity
                            // 500 and a later "c1" quantity 300 yield one row with location "c1"
                            // and quantity 300.
                            var compartments = database
                                .GetCompartments(true)
                                .Where(c => !c.Compartment.Equals(AppResources.Global_Default, StringComparison.OrdinalIgnoreCase)
                                       && !c.Compartment.Equals(AppResources.Global_Other, StringComparison.OrdinalIgnoreCase))
                                .GroupBy(c => c.Compartment.ToUpper())
                                .Select(c => c.OrderByDescending(a => a.ChangeStamp).First())
                                .Select(c => new CompartmentInventoryDTO()
                                {
                                    ItemRefId = c.ItemRefId,
                                    Location = c.Compartment,
                                    Quantity = Convert.ToDecimal(c.Quantity),
                                    LastDeliveredDate = c.ChangeStamp
                                })
                                .ToList();

                            // Every BOL except those numbered "nobol" (any case) is included, with
                            // OpenDate used as both the delivered date and the BOL date.
                            var bols = database.GetBols(false).Where(b => !b.BOLNumber.Equals("nobol", StringComparison.OrdinalIgnoreCase)).ToList()
                                    .ConvertAll(b => new BolInventoryDTO()
                                    {
                                        ItemRefId = b.ItemRefId,
                                        Location = b.BOLNumber,
                                        Quantity = Convert.ToDecimal(b.Quantity),
                                        LastDeliveredDate = b.OpenDate,
                                        BolDate = b.OpenDate
                                    });

                            finalTripInventory = new FleetVehicleCompartmentBOLInventory()
                            {
                                Compartments = compartments.ToList(),
                                BOLs = bols.ToList()
                            };
                        }
                        catch (Exception ex)
                        {
                            // A failure while building the snapshot is reported, and an empty
                            // inventory is sent instead so the trip end can still go ahead.
                            var properties = new Dictionary<string, string>()
                            {
                                { "companyCode", appSettings.CompanyCode },
                                { "userName", appSettings.UserName },
                                { "tripCode", _trip.TripCode }
                            };

                            instrumentation.ReportError(ex, "Error building retained product inventory", properties, this._trip.TripRefId, "Trip");
                            finalTripInventory = new FleetVehicleCompartmentBOLInventory();
                        }

                        // The inventory snapshot is queued and the trip end is sent off the UI
                        // thread. The returned bool becomes this method's result, so when the
                        // server call returns false, EndTripCommandHandler neither clears the
                        // session nor navigates to login, and the later steps here are skipped,
                        // although the trip was already saved locally.
                        bool endTripResult = await Task.Run(() =>
                        {
                            pODHelpers.EnqueueInventorySnapshot("POSTTRIP", _trip.TripRefId);

                            // Totalizers with no value are sent as 0. Two totalizers sharing a
                            // MeterId make ToDictionary throw, and that exception leaves EndTrip
                            // for EndTripCommandHandler's catch.
                            return solneRenAPI.EndTrip(_totalizers.ToDictionary(t => t.MeterId, t => t.Totalizer.GetValueOrDefault()), finalTripInventory);
                        });

                        odometerIsValid = endTripResult;

                    }

                    // A server refusal stops here after an alert, before any printing, event
                    // recording or data clearing happens.
                    if (!odometerIsValid)
                    {
                        await userPrompts.AlertAsync(AppResources.PosttripSummaryPage_EndTripErrorAlertText);
                        return false;
                    }

                    // The shift print result is not checked, so a failed shift print only shows
                    // its own alert and the trip end continues.
                    await IssueShiftPrint(Trip);

                    // Auto print needs both the preference and a printer address other than blank
                    // or "NO_PRINTER".
                    if (_autoPrintPostTripSummary
                        && !string.IsNullOrWhiteSpace(appSettings.PrinterAddress)
                        && appSettings.PrinterAddress != "NO_PRINTER")
                    {
                        // Despite its name, shouldRetryPrintSummary holds whether the print
                        // succeeded. The loop repeats only while the print fails and the driver
                        // answers yes. Example: a failure followed by yes reprints; a success then
                        // ends the loop, and a failure followed by no also ends it.
                        bool shouldRetryPrintSummary = false;
                        bool printPostTripSummary = false;

                        do
                        {
                            using (var dlg = userDialogs.Loading($"{AppResources.Global_Printing}...", null, null, true))
                            {
                                var printResult = await Task.Run(() =>
                                {
                                    return printingHelpers.PrintBluetoothPostTripSummary(new PostTripSummaryData(_trip.TripCode,
                                                                                                                     _trip.StartTime,
                                                                                                                     _trip.EndTime,
                                                                                                                     _trip.PretripOdometer,
                                                                                                                     _trip.PosttripOdometer,
                                                                                                                     _trip.PostTripNotes,
                                                                                                                     Loads.ToList(),
                                                                                                                     Orders.ToList(),
                                                                                                                     TransferRptItems.ToList(),
                                                                                                                     OffloadRptItems.ToList(),
                                                                                                                     MeterStats.ToList()),
                                                                                                                     dlg);
                                });

                                shouldRetryPrintSummary = printResult;

                                if(!shouldRetryPrintSummary)
                                {
                                    // The loading dialog is hidden so the retry confirmation is
                                    // not covered by it.
                                    dlg.Hide();
                                        
                                    printPostTripSummary = await userPrompts.ConfirmAsync(AppResources.PosttripSummaryPage_RetryPrintSummaryConfirmText, AppResources.Global_Confirm, AppResources.Global_Yes, AppResources.Global_No);
                                }
                            }
                        } while (!shouldRetryPrintSummary && printPostTripSummary);
                        
                    }

                    // End-of-trip GPS events and audit records are written off the UI thread
                    // before the final sync, so they are included in that upload.
                    using (var dialog = userDialogs.Loading($"{AppResources.PosttripSummaryPage_EndOfTripEventsLoadingMessage}...", null, null, true))
                    {
                        await Task.Run(() => RecordTripEnded(Trip));
                    }

                    using (var dialog = userDialogs.Loading($"{AppResources.Global_Syncing}...", null, null, true))
                    {
                        // The result of this second sync is not checked. Local bills of lading,
                        // compartments and inventory are cleared below whatever it returns.
                        result = await syncManager.StartUploadSync();
                    }

                    // Clear retained data
                    database.ClearBols();
                    // Clearing compartments and inventory after the upload means the next trip
                    // starts with no retained product on the device.
                    database.ClearCompartments();
                    database.DeleteAllInventory();

                    await userPrompts.AlertAsync(AppResources.PosttripSummaryPage_TripEndedAlertText, AppResources.Global_Info);

                    // These flags are reset after the "trip ended" alert has been dismissed.
                    appSettings.IsLoggedIn = false;
                    appSettings.IsVehicleMetered = false;
                }
                else
                {
                    var properties = new Dictionary<string, string>()
                    {
                        { "companyCode", appSettings.CompanyCode },
                        { "userName", appSettings.UserName },
                        { "tripCode", _trip.TripCode }
                    };
                    instrumentation.ReportEvent("TripEnd.NotAllItemsPosted", properties);
                    await userPrompts.AlertAsync(AppResources.PosttripSummaryPage_EndTripErrorAlertText);
                }
            }
            finally
            {
                // IsBusy is cleared on every path, including exceptions that propagate to the
                // caller, so a later attempt is not locked out.
                IsBusy = false;
            }
            return odometerIsValid;
        }

        async Task RecordTripEnded(Trip trip)
        {
            // A default Position is kept when no location is available, and the tracking audit at
            // the end writes its coordinates.
            Position location = new Position();

            try
            {
                // With location services off, only an error log is written and no trip-end GPS
                // event is created.
                if (gpsManager.IsGeolocationEnabled)
                {
                    location = await gpsManager.GetLocationAsync(10000);

                    gpsManager.CreateGpsEvent(location, "TRIP-END", null, "TripEntity", trip.TripRefId, null);
                }
                else
                {
                    database.SaveLog("Location services are not enabled", Log.LogLevel.Error);
                }
            }
            catch (Exception e)
            {
                // Any failure while getting or recording the location resets it to the default and
                // logs the exception text.
                location = new Position();
                database.SaveLog($"Unable to get location:D {e}", Log.LogLevel.Error);
            }

            // Update log with totalizer values for debugging
            foreach (var t in _totalizers)
            {
                // One info audit per register, with the value shown to one decimal by the F1
                // format. For example, 12345.67 is written as 12345.7, and a missing value is
                // written as 0.0.
                database.CreateAuditRecord($"Post-Trip Totalizer value for register {t.MeterName}:{t.Totalizer.GetValueOrDefault():F1}", AppConstants.g_AUDITTYPE_MOBILE, obbeRa.Models.DataModel.Audit.LogLevel.Info, _trip.TripRefId, "Trip");
                // Manual entry is only flagged as a warning when the vehicle has digital meters.
                if (t.ManuallyEntered && _hasDigitalMeters)
                {
                    database.CreateAuditRecord($"Post-Trip Totalizer value for register {t.MeterName} entered manually", AppConstants.g_AUDITTYPE_MOBILE, obbeRa.Models.DataModel.Audit.LogLevel.Warning, _trip.TripRefId, "Trip");
                }
            }

            if (_hasDigitalMeters)
            {
                try
                {
                    using (var loading = userDialogs.Loading($"{AppResources.PosttripSummaryPage_OOBLoadingMessage}...", null, null, true))
                    {
                        // The meter service returns out-of-band deliveries grouped by string keys.
                        // Each key is parsed as a Guid and used as the reference id, so a key that
                        // is not a valid Guid throws and lands in the catch below.
                        var result = await meterService?.EndTrip(trip.TripCode, trip.TripRefId);

                        if (result != null)
                        {
                            foreach (var k in result.Keys)
                            {
                                foreach (var oob in result[k])
                                {
                                    // Each out-of-band delivery is serialized to JSON twice: once
                                    // as an event message stamped with its local delivery time,
                                    // and once as a warning audit stamped with its UTC time.
                                    pODHelpers.CreateEventMessage(
                                            "OUTOFBANDDELIVERY",
                                            JsonConvert.SerializeObject(oob),
                                            oob.DeliveryDate.LocalDateTime,
                                            oob.DeliveryDate.LocalDateTime,
                                            Guid.Parse(k)
                                            );

                                    database.CreateAuditRecord(
                                                oob.DeliveryDate.UtcDateTime,
                                                JsonConvert.SerializeObject(oob),
                                                "OUTOFBANDDELIVERY",
                                                obbeRa.Models.DataModel.Audit.LogLevel.Warning,
                                                Guid.Parse(k),
                                                "Trip"
                                                );
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // Meter errors only raise a toast and are not rethrown, so the logoff and
                    // tracking audits below are still written.
                    userPrompts.Toast(string.Format(AppResources.PosttripSummary_OOBErrorToastFormat, trip.TripCode, e.Message));
                }
            }

            // The logoff audit uses the current user name and id, which are still set because
            // TripComplete has not run yet.
            database.CreateAuditRecord("User '" + appSettings.UserName + "' logged out", AppConstants.g_AUDITTYPE_LOGOFF, obbeRa.Models.DataModel.Audit.LogLevel.Info, (Guid)appSettings.UserRefId, "User");

            #region Delivery Tracking Audit
            // Writes a pipe-separated tracking line: trip code, start and end times with offset,
            // latitude and longitude to five decimals (45.1234567 becomes 45.12346), then the
            // trip's posttrip action id.
            database.CreateAuditRecord(string.Format("POSTTRIP|{0}|{1:yyyy'-'MM'-'dd'T'HH':'mm':'sszzz}|{2:yyyy'-'MM'-'dd'T'HH':'mm':'sszzz}|{3:f5}|{4:f5}|{5}", trip.TripCode, trip.StartTime, trip.EndTime, location.Latitude, location.Longitude, trip.posttripexternalactionID), "DELIVERY_TRACKING", obbeRa.Models.DataModel.Audit.LogLevel.Info, _trip.TripRefId, "Trip");
#endregion
        }

        /// <summary>
        /// Returns IsVehicleMetered without printing when there is no real meter service, the
        /// vehicle is unmetered, or manual mode is on. So an unmetered vehicle gives false, while a
        /// metered one in manual mode gives true. Otherwise it connects using the trip asset's
        /// register count and asks the meter for a shift print.
        /// </summary>
        public async Task<bool> IssueShiftPrint(Trip trip)
        {
            if (meterService is NullMeterService || !appSettings.IsVehicleMetered || appSettings.GlobalManualMode)
            {
                return appSettings.IsVehicleMetered;
            }

            // SingleOrDefault throws if more than one asset matches. With no match, vehicle is
            // null and a null register count is passed to Connect.
            var vehicle = database.GetTable<OrgAsset>().SingleOrDefault(a => a.AssetRefId == trip.ActiveTripAssetRefId);

            await meterHelpers.Connect(null, null, vehicle?.RegisterCount, false);

            if (await meterHelpers.IssueShiftPrint())
            {
                return true;
            }

            // A failed shift print alerts the driver and returns false; EndTrip continues
            // regardless.
            await userPrompts.AlertAsync(AppResources.Meters_ShiftPrintError, AppResources.Global_Error);
            return false;
        }

        private async Task PrintSummaryCommandHandler()
        {
            // Printing before ending the trip still requires an odometer when the preference
            // demands one.
            if (OdometerIsRequired && Odometer is null)
            {
                await userPrompts.AlertAsync(AppResources.PosttripSummaryPage_PrintOdometerAlertText, AppResources.MainPage_EndTrip_EnterOdometerPromptTitle);
                return;
            }

            using (var dlg = userDialogs.Loading($"{AppResources.Global_Printing}...", null, null, true))
            {
                // The loading dialog is disposed after the print finishes; PrintTripSummary may
                // already have hidden it when no printer is set.
                await PrintTripSummary(dlg).ConfigureAwait(false);
            }
        }

        public async Task PrintTripSummary(IProgressDialog dialog)
        {
            // With no printer address, the progress dialog is hidden first so the alert is
            // visible, and nothing is printed.
            if (string.IsNullOrWhiteSpace(appSettings.PrinterAddress) ||
                            appSettings.PrinterAddress == "NO_PRINTER")
            {
                dialog.Hide();
                await userDialogs.AlertAsync(AppResources.PosttripSummaryPage_PrintSummaryNoPrinterAlertText, AppResources.SettingsPage_NoPrinterTestPageTitle, AppResources.Global_Ok);
                return;
            }

            if (_trip != null)
            {
                // A trip that has not ended yet gets the current time as its end time so the
                // summary has one. EndTrip later overwrites this with its own end time.
                if (!_trip.EndTime.HasValue)
                {
                    _trip.EndTime = DateTime.Now;
                }
            }

            // The print runs off the UI thread, and its boolean result is discarded, so this path
            // gives no retry prompt.
            await Task.Run(() =>
            {
                return printingHelpers.PrintBluetoothPostTripSummary(new PostTripSummaryData(_trip.TripCode,
                                                                                             _trip.StartTime,
                                                                                             _trip.EndTime,
                                                                                             _trip.PretripOdometer,
                                                                                             _trip.PosttripOdometer,
                                                                                             _trip.PostTripNotes,
                                                                                             Loads.ToList(),
                                                                                             Orders.ToList(),
                                                                                             TransferRptItems.ToList(),
                                                                                             OffloadRptItems.ToList(),
                                                                                             MeterStats.ToList()), 
                                                                                             dialog);
            });
        }

        /// <summary>
        /// Builds one report item per non-rejected load that has a terminal. Loads whose terminal
        /// is not in the cached list are skipped. Each item is titled with the terminal name and
        /// holds the load's details, or no details when LoadDetails is null.
        /// </summary>
        public void PopulateLoadReportItems()
        {
            ObservableCollection<LoadReportItemViewModel> loadRptItems = new ObservableCollection<LoadReportItemViewModel>();

            foreach (var load in database.GetLoads().Where(l => l.TerminalRefId.HasValue && !l.IsRejected))
            {
                var terminal = _allTerminals.FirstOrDefault(t => t.TerminalRefId == load.TerminalRefId);

                if (terminal is null)
                {
                    continue;
                }

                LoadReportItemViewModel loadItem = new LoadReportItemViewModel(terminal.Name);

                if (load.LoadDetails != null)
                {
                    foreach (var loadDetail in load.LoadDetails)
                    {
                        loadItem.Add(loadDetail);
                    }
                }

                loadRptItems.Add(loadItem);
            }

            // The whole collection is assigned at once, which also sets LoadCount.
            Loads = loadRptItems;
        }

        public void PopulateOrderReportItems()
        {
            ObservableCollection<OrderReportItemViewModel> orderRptItems = new ObservableCollection<OrderReportItemViewModel>();

            // Every non-rejected order becomes one item. OrderDetails is iterated without a null
            // check, so each order is expected to carry its details list.
            IEnumerable<Order> notRejectedOrders = database.GetOrdersWithDetails().Where(o => !o.IsRejected);

            foreach (Order order in notRejectedOrders)
            {
                OrderReportItemViewModel orderItem = new OrderReportItemViewModel(order.OrderNumberDisplay, order.CustName, order.Rta);

                foreach (OrderDetail orderDetail in order.OrderDetails)
                {
                    orderItem.Add(orderDetail);
                }

                orderRptItems.Add(orderItem);
            }

            Orders = orderRptItems;
        }

        public void PopulateTransferInvTransactions()
        {
            // Transfer transactions are mapped through the same builder as offloads.
            var transactions = database.GetTransferInventoryTxns();

            var itemRptViewModels = GenerateTxnReportItems(transactions);

            TransferRptItems = new ObservableCollection<TxnReportItemViewModel>(itemRptViewModels);
        }

        public void PopulateOffloadInvTransactions()
        {
            // Offload transactions reuse the same mapping, so both lists show the destination
            // location taken from ToLocRefID.
            var transactions = database.GetOffloadInventoryTxns();

            var itemRptViewModels = GenerateTxnReportItems(transactions);

            OffloadRptItems = new ObservableCollection<TxnReportItemViewModel>(itemRptViewModels);
        }

        /// <summary>
        /// Maps each transaction to a report row, in input order. The item description is looked up
        /// from the Item table for each transaction, and the location name from the cached
        /// locations. A lookup with no match leaves that field unset while still copying the
        /// quantity.
        /// </summary>
        protected List<TxnReportItemViewModel> GenerateTxnReportItems(List<InventoryTxn> transactions)
        {
            var itemRptViewModels = new List<TxnReportItemViewModel>();

            foreach (var txn in transactions)
            {
                var item = new TxnReportItemViewModel();

                // Lookup item description
                var itemObj = database.GetTable<Item>().FirstOrDefault(i => i.ItemRefId == txn.ItemRefID);

                if (itemObj != null)
                {
                    item.ItemDesc = itemObj.Description;
                }

                var location = _allLocations.FirstOrDefault(l => l.InventoryLocationRefId == txn.ToLocRefID);

                if (location != null)
                {
                    item.LocationName = location.Name;
                }
                item.Qty = txn.Qty;

                itemRptViewModels.Add(item);
            }
            return itemRptViewModels;
        }

        private void PopulateMeterStats()
        {
            // One row per totalizer, in list order. The pre-trip value comes from the trip's
            // reading for the same MeterId and becomes 0 when missing; the post-trip value is the
            // current totalizer, also 0 when null.
            var meterStatsViewModel = new ObservableCollection<MeterStatsViewModel>();

            for (var i = 0; i < _totalizers.Count; i++)
            {
                var msvm = new MeterStatsViewModel()
                {
                    Name = _totalizers[i].MeterName,
                    PreTripValue = Convert.ToDecimal(_trip.GetPreTripTotalizerValue(_totalizers[i].MeterId).GetValueOrDefault()),
                    PostTripValue = _totalizers[i].Totalizer.GetValueOrDefault()
                };

                meterStatsViewModel.Add(msvm);
            }

            MeterStats = meterStatsViewModel;
            // Totals are plain sums across the rows. For example, rows with pre-trip values 1000
            // and 200 give a pre-trip total of 1200.
            MeterStatsTotals = new MeterStatsTotalsViewModel(meterStatsViewModel.Sum(s => s.PreTripValue), meterStatsViewModel.Sum(s => s.PostTripValue), meterStatsViewModel.Sum(s => s.Delta));
        }
        #endregion

        /// <summary>
        /// The override body is empty and does not call the base Dispose, so disposing releases
        /// nothing here.
        /// </summary>
        public override void Dispose()
        {
        }
    }
}
