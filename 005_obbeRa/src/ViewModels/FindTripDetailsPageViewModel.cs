/*
 * Drives the page where a driver picks a planned vehicle and date, selects a trip, can change the
 * actual vehicle or trailer, enters an odometer reading and then starts the trip. Trip, vehicle
 * and trailer choices flow through bindable properties whose setters trigger each other: changing
 * the planned vehicle or date clears the trip list and selection, and selecting a trip sets the
 * trailer and load-building flags. When the page is left with more than one navigation parameter,
 * CanNavigateAsync checks the vehicle's Wi-Fi setup, sets the meter address and confirms large
 * odometer differences. The Next command starts the trip inside one database transaction, then
 * navigates to load building or, after GetShouldShowInventory fetches inventory, to the prior
 * cargo page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

using Acr.UserDialogs;

using obbeRa.Components.Extensions;
using obbeRa.Extensions;
using obbeRa.Models;
using obbeRa.Models.DataModel;
using obbeRa.Models.DTO;
using obbeRa.Models.Interfaces;
using obbeRa.Resources;
using obbeRa.Services.Interfaces;
using obbeRa.Views;

using solneRen.MobileForms.Models;

using Humanizer;

using Prism.AppModel;
using Prism.Commands;
using Prism.Common;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;

using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Forms;

namespace obbeRa.ViewModels
{
    /// <summary>
    /// Implements IConfirmNavigationAsync so Prism asks CanNavigateAsync before this page is left;
    /// a false result keeps the driver on the page.
    /// </summary>
    public class FindTripDetailsPageViewModel : ViewModelBase, IConfirmNavigationAsync
    {
        #region Constants

        private const string _vehicleIDKey = "vehicleID";

        #endregion

        #region Fields

        /// <summary>
        /// Starts true so the planned vehicle picker is usable; only a trip passed in as tripToUse
        /// turns it off.
        /// </summary>
        private bool _canPickPlannedVehicle = true;
        /// <summary>
        /// Loaded from the allow-create-trip preference when the view model is built.
        /// </summary>
        private bool _canCreateTrip = false;
        /// <summary>
        /// Parameters received by InitializeAsync, handed back unchanged to the previous page when
        /// Back is pressed.
        /// </summary>
        private INavigationParameters originalParams;

        private readonly INavigationService navigationService;
        private readonly IUserDialogs userDialogs;
        private readonly ISolneRenAPI solneRenAPI;
        private readonly ISyncManager syncManager;
        private readonly IPODHelpers pODHelpers;
        private readonly IAppSettings settings;
        private readonly IDeliveryDb database;
        private readonly IGpsManager gpsManager;
        private readonly IInstrumentation instrumentation;
        private readonly IWiFiManager wiFiManager;
        private readonly IMeterHelpers meterHelpers;
        private readonly IMobileFormsHelpers mobileForms;

        private string _plannedVehicle;
        private DateTime _scheduledStartDate;
        private bool _tripsHaveBeenFound;
        private bool _isTripSelected;
        /// <summary>
        /// Backing field for SelectedTrip; GetShouldShowInventory reads its tripRefId directly, so
        /// a trip must be selected before inventory is fetched by weight.
        /// </summary>
        private TripDTO _trip;
        /// <summary>
        /// Only consulted while _isActualVehicleDifferent is true; otherwise the planned vehicle is
        /// the resolved truck.
        /// </summary>
        private string _actualVehicle;
        private bool _isActualVehicleDifferent;
        /// <summary>
        /// When true, the trailer number becomes PrimaryVehicleNumber and is the asset whose
        /// inventory is fetched.
        /// </summary>
        protected bool _isTrailerAttached = false;
        private string _trailerNumber;
        private bool _allowActualVehicleChange;
        private bool _allowChangeTrailer;
        private bool _canBuildLoad;
        private bool _shouldBuildLoad;
        private bool _isSafetyInspectionPerformed;
        /// <summary>
        /// Odometer entered by the driver, null until entered; Next refuses to continue while it is
        /// null and _requireOdometer is set.
        /// </summary>
        protected double? _odometer;
        /// <summary>
        /// Backing field for OdometerIsRequired, read directly by CanNavigateAsync and
        /// NextButtonCommandHandler.
        /// </summary>
        protected bool _requireOdometer;
        private string _notes;

        /// <summary>
        /// Trips found for the planned vehicle and date; the list is replaced as a whole rather
        /// than changed in place, so the setter can recompute TripsHaveBeenFound.
        /// </summary>
        private List<TripDTO> _tripList;
        private string _statusMessage;

        #endregion

        #region Constructor

        /// <summary>
        /// Receives every service from the container and builds the commands; the only data read
        /// here is the allow-create-trip preference, and the rest of the page state is set in
        /// InitializeAsync.
        /// </summary>
        public FindTripDetailsPageViewModel(INavigationService navigationService,
                                            IUserPrompts userPrompts,
                                            IAppSettings settings,
                                            IDeliveryDb database,
                                            IUserDialogs userDialogs,
                                            ISolneRenAPI solneRenAPI,
                                            ISyncManager syncManager,
                                            IPODHelpers pODHelpers,
                                            IGpsManager gpsManager,
                                            IInstrumentation instrumentation,
                                            IWiFiManager wiFiManager,
                                            IMeterHelpers meterHelpers,
                                            IMobileFormsHelpers mobileForms)
        {
            this.instrumentation = instrumentation;
            this.wiFiManager = wiFiManager;
            this.meterHelpers = meterHelpers;
            this.mobileForms = mobileForms;
            this.gpsManager = gpsManager;
            this.database = database;
            this.settings = settings;
            this.pODHelpers = pODHelpers;
            this.syncManager = syncManager;
            this.solneRenAPI = solneRenAPI;
            this.userDialogs = userDialogs;
            this.userPrompts = userPrompts;
            this.navigationService = navigationService;

            // Next is enabled only while a trip is selected; observing both IsTripSelected and
            // SelectedTrip makes the button re-query CanExecute when either changes.
            NextButtonCommand =
                new DelegateCommand(async () => await NextButtonCommandHandler(), () => IsTripSelected)
                    .ObservesProperty(() => IsTripSelected)
                    .ObservesProperty(() => SelectedTrip);

            // Back sends the parameters this page was opened with, so the previous page gets back
            // what it sent.
            BackButtonCommand =
                new DelegateCommand(async () => await navigationService.GoBackAsync(this.originalParams, false, true));

            SelectPlannedVehicleCommand =
                new DelegateCommand(async () => await SelectPlannedVehicleCommandHandler());

            SelectActualVehicleCommand =
                new DelegateCommand(async () => await SelectActualVehicleCommandHandler());

            // Choosing a trailer needs both AllowTrailerChange and AllowActualVehicleChange;
            // CanExecute is re-queried when AllowTrailerChange changes.
            SelectTrailerCommand =
                new DelegateCommand(async () => await SelectTrailerCommandHandler(), () => AllowTrailerChange && AllowActualVehicleChange)
                    .ObservesProperty(() => AllowTrailerChange);

            _canCreateTrip = database.GetPreferenceValue<bool>(AppConstants.g_ALLOW_CREATE_TRIP_PREFERENCE_KEY, AppConstants.g_ALLOW_CREATE_TRIP_DEFAULT_VALUE);
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Sets page defaults from preferences and settings. Planned and actual vehicle both start
        /// as the configured truck name, with no difference flagged and no trailer, so
        /// ResolvedTruckNumber and PrimaryVehicleNumber both resolve to that truck.
        /// </summary>
        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);

            originalParams = parameters;

            // The odometer is required unless the preference is stored as false, because the
            // default passed here is true.
            OdometerIsRequired = database.GetPreferenceValue<bool>(AppConstants.g_VALIDATE_PREPOSTTRIP_ODOMETER_PREFERENCE_KEY, true);
            AllowActualVehicleChange = database.GetPreferenceValue<bool>(AppConstants.g_ALLOW_ACTUAL_VEHICLE_CHANGE_PREFERENCE_KEY, AppConstants.g_ALLOW_ACTUAL_VEHICLE_CHANGE_DEFAULT_VALUE);
            CanBuildLoad = database.GetPreferenceValue<bool>(AppConstants.g_ALLOW_NEW_LOAD_PREFERENCE_KEY, AppConstants.g_ALLOW_NEW_LOAD_DEFAULT_VALUE);
            IsSafetyInspectionPerformed = true;
            // The current local time with its kind set to Unspecified; this date is later sent to
            // the planned vehicle lookup.
            ScheduledStartDate = DateTime.SpecifyKind(DateTime.Now, DateTimeKind.Unspecified);
            // PlannedVehicle and ScheduledStartDate each run ResetTripList when their value
            // changes, so the trip list is empty after initialization.
            PlannedVehicle = settings.TruckName;
            ActualVehicle = settings.TruckName;
            IsActualVehicleDifferent = false;
            IsTrailerAttached = false;
        }

        /// <summary>
        /// Acts only on a new navigation. A trip passed as tripToUse fixes the page to that trip
        /// and vehicle. A trip passed as selectedTrip preselects it but leaves the planned vehicle
        /// picker enabled and the actual vehicle untouched. Back navigation changes nothing.
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            if (parameters.GetNavigationMode() == NavigationMode.New)
            {
                if (parameters.TryGetValue("tripToUse", out TripDTO existingTrip))
                {
                    // Vehicle and date are set before the list because their setters call
                    // ResetTripList; setting TripList or SelectedTrip first would clear them again
                    // as soon as the vehicle or date changed.
                    PlannedVehicle = existingTrip.vehicleCode;
                    ScheduledStartDate = existingTrip.localScheduledStartDate;
                    ActualVehicle = existingTrip.vehicleCode;
                    // A one-item list makes TripsHaveBeenFound true, and the SelectedTrip setter
                    // then derives the trailer and load flags from this trip.
                    TripList = new List<TripDTO>() { existingTrip };
                    SelectedTrip = TripList.First();
                    CanPickPlannedVehicle = false;
                }
                else if (parameters.TryGetValue("selectedTrip", out TripDTO selectedTrip))
                {
                    PlannedVehicle = selectedTrip.vehicleCode;
                    ScheduledStartDate = selectedTrip.localScheduledStartDate;
                    TripList = new List<TripDTO>() { selectedTrip };
                    SelectedTrip = TripList.First();
                }
            }
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);
        }

        /// <summary>
        /// Runs its checks only when more than one navigation parameter is passed; otherwise
        /// leaving is allowed at once. It looks up the resolved truck and, if one is set, the
        /// trailer as OrgAsset rows, checks the Wi-Fi configuration and updates the meter URL. When
        /// an odometer is required, it also compares the entered value with the server's last
        /// reading before showing the odometer mobile form.
        /// </summary>
        public async Task<bool> CanNavigateAsync(INavigationParameters parameters)
        {
            if (parameters.Count() > 1)
            {
                // Both sides are upper-cased, so 'trk12' and 'TRK12' find the same asset.
                var actualVehicle = database.GetTable<OrgAsset>(a => a.AssetID.ToUpper() == ResolvedTruckNumber.ToUpper()).FirstOrDefault();
                var actualTrailer = default(OrgAsset);
                if (!string.IsNullOrWhiteSpace(TrailerNumber))
                {
                    actualTrailer = database.GetTable<OrgAsset>(a => a.AssetID.ToUpper() == TrailerNumber.ToUpper()).FirstOrDefault();
                }

                if (actualVehicle != null)
                {
                    // Vehicle and trailer are combined into one metered description, which drives
                    // both the SSID check and the meter URL.
                    var metered = meterHelpers.CoalesceMeteredVehicleForTrip(actualVehicle, actualTrailer);

                    var ssidIsValid = meterHelpers.ConfirmWiFiConfiguration(metered);

                    // Item1 tells whether the SSID matches. On a mismatch, Item2 is shown in the
                    // alert next to the asset's configured SSID, and navigation is refused.
                    if (!ssidIsValid.Item1)
                    {
                        await userPrompts.AlertAsync(string.Format(AppResources.MainPage_PreTripTest_WiFiNetworkMismatchAlertTextFormat.UnescapeFormattingCharacters(), SelectedTrip.vehicleCode, ssidIsValid.Item2, actualVehicle.ObcSsid), AppResources.MainPage_PreTripTest_TestMessageAlertTitle, AppResources.Global_Ok);
                        return false;
                    }

                    // The meter URL is filled only when none is stored yet and the combined
                    // vehicle has an on-board computer and is metered. It takes the asset's Obc
                    // value, or a fixed default address when Obc is empty. Example: MeterURL
                    // empty, HasObc true, IsMetered true and Obc empty give the default.
                    if (string.IsNullOrEmpty(settings.MeterURL) && metered?.HasObc == true && metered.IsMetered == true)
                    {
                        settings.MeterURL = string.IsNullOrEmpty(metered.Obc) ? "192.168.50.2" : metered.Obc;
                    }

                    // When the combination is neither metered nor has an on-board computer, any
                    // stored meter URL is cleared. If only one of the two flags is true, the URL
                    // is left as it is.
                    if (metered?.IsMetered != true && metered?.HasObc != true)
                    {
                        settings.MeterURL = string.Empty;
                    }

                    var refId = actualVehicle?.AssetRefId;

                    Nullable<double> staticOdometer = null;
                    var odometerValidationShouldPass = true;
                    // Without the odometer requirement, a found vehicle passes straight through
                    // with true.
                    if (_requireOdometer)
                    {
                        staticOdometer = await solneRenAPI.GetLastOdometerReading(refId.Value);
                        // The comparison runs only when both the server's last reading and the
                        // entered value exist; a missing previous reading skips the prompt.
                        if (staticOdometer.HasValue && this.Odometer.HasValue)
                        {
                            //a 0 OOM difference means they entered a different decimal value.
                            if (this.Odometer.Value.OrderOfMagnitudeDifference(staticOdometer.Value) != 0)
                            {
                                odometerValidationShouldPass = await userDialogs.ConfirmAsync(string.Format(AppResources.FindTripPage_ConfirmOdometerConfirmTextFormat, this.Odometer.Value,
                                                                                                        staticOdometer.Value),
                                                                                          AppResources.FindTripPage_ConfirmOdometerConfirmTitle,
                                                                                          AppResources.Global_Yes,
                                                                                          AppResources.Global_No);
                                
                                // Accepting the differing reading writes a warning audit record
                                // tied to the selected trip. Declining makes
                                // odometerValidationShouldPass false, and that value is returned
                                // once the mobile form completes.
                                if (odometerValidationShouldPass)
                                {
                                    this.database.CreateAuditRecord($"The Odometer entered for truck {this.ResolvedTruckNumber} on trip {this.SelectedTripCode.Localized} is different from the previous odometer for this truck: current={this.Odometer.Value:F0}; previous={staticOdometer.Value:F0}",
                                                               "ODOMETER_VALIDATION",
                                                               Models.DataModel.Audit.LogLevel.Warning,
                                                               this.SelectedTrip.tripRefId,
                                                               "Trip");
                                }
                            }
                        }

                        // The pre-trip odometer mobile form runs whenever the odometer is
                        // required, even after the driver declined the confirmation.
                        var result = await mobileForms.ShowMobileForm(MobileFormHook.Odometer, MobileFormCompletionSequence.Pretrip, SelectedTrip);

                        // When the form reports completion, the result is the earlier confirmation
                        // outcome. Otherwise control leaves this block and reaches the not-found
                        // alert below, so navigation is refused.
                        if (result.Item1)
                            return odometerValidationShouldPass;

                        staticOdometer = null;
                    }
                    else
                    {
                        return true;
                    }
                }

                // Reached when the resolved truck has no OrgAsset row, and also when the odometer
                // form reports that it did not complete.
                await userDialogs.AlertAsync(AppResources.FindTripPage_ActualVehicleNotFoundAlertText, AppResources.Global_Error);
                return false;
            }
            return true;
        }

        #endregion

        #region Properties

        public ICommand NextButtonCommand { get; private set; }
        public ICommand BackButtonCommand { get; private set; }
        public ICommand SelectPlannedVehicleCommand { get; private set; }
        public ICommand SelectActualVehicleCommand { get; private set; }
        public ICommand SelectTrailerCommand { get; private set; }

        /// <summary>
        /// Bound to whether the planned vehicle picker is usable; OnNavigatedTo sets it to false
        /// for a tripToUse trip.
        /// </summary>
        public bool CanPickPlannedVehicle
        {
            get => _canPickPlannedVehicle;
            set => SetProperty(ref _canPickPlannedVehicle, value);
        }

        /// <summary>
        /// Prism's SetProperty calls onChanged only when the value actually changes, so assigning
        /// the same vehicle again keeps the current trips.
        /// </summary>
        public string PlannedVehicle
        {
            get => _plannedVehicle;
            set => SetProperty(ref _plannedVehicle, value, onChanged: ResetTripList);
        }

        public DateTime ScheduledStartDate
        {
            get => _scheduledStartDate;
            set => SetProperty(ref _scheduledStartDate, value, onChanged: ResetTripList);
        }

        /// <summary>
        /// Shows the selected trip's code, or the find-trips button text when no trip is selected;
        /// the SelectedTrip setter raises this name so the binding refreshes.
        /// </summary>
        public LocalizedString SelectedTripCode => new LocalizedString(() => SelectedTrip?.tripCode ?? AppResources.FindTripPage_FindTripsButtonText);

        public bool TripsHaveBeenFound
        {
            get => _tripsHaveBeenFound;
            set => SetProperty(ref _tripsHaveBeenFound, value);
        }

        public bool IsTripSelected
        {
            get => _isTripSelected;
            set => SetProperty(ref _isTripSelected, value);
        }

        /// <summary>
        /// Selecting a trip updates IsTripSelected. A trip that carries a trailer ID sets that
        /// trailer, marks it attached and locks trailer changes. A trip without one unlocks trailer
        /// changes but keeps any earlier trailer number and attached flag. Setting null clears the
        /// selection and allows trailer changes.
        /// </summary>
        public TripDTO SelectedTrip
        {
            get => _trip;
            set => SetProperty(ref _trip, value, () =>
           {
               RaisePropertyChanged(nameof(SelectedTripCode));

               IsTripSelected = value != null;

               if (!String.IsNullOrEmpty(_trip?.trailerId))
               {
                   TrailerNumber = _trip.trailerId;
                   IsTrailerAttached = true;

                   AllowTrailerChange = false;
               }
               else
               {
                   AllowTrailerChange = true;
               }

               // Building a load is turned off for preloaded trips, and for every trip when the
               // preference forbids it.
               CanBuildLoad = !(_trip?.isPreloaded ?? false) && database.GetPreferenceValue<bool>(AppConstants.g_ALLOW_NEW_LOAD_PREFERENCE_KEY, AppConstants.g_ALLOW_NEW_LOAD_DEFAULT_VALUE);
           });
        }

        /// <summary>
        /// Each vehicle and trailer property raises PrimaryVehicleNumber, because that value is
        /// derived from all four.
        /// </summary>
        public string ActualVehicle
        {
            get => _actualVehicle;
            set => SetProperty(ref _actualVehicle, value, () =>
            {
                RaisePropertyChanged(nameof(PrimaryVehicleNumber));
            });
        }

        public bool IsActualVehicleDifferent
        {
            get => _isActualVehicleDifferent;
            set => SetProperty(ref _isActualVehicleDifferent, value, () =>
            {
                RaisePropertyChanged(nameof(PrimaryVehicleNumber));
            });
        }

        public bool IsTrailerAttached
        {
            get => _isTrailerAttached;
            set => SetProperty(ref _isTrailerAttached, value, () =>
            {
                RaisePropertyChanged(nameof(PrimaryVehicleNumber));
            });
        }

        public string TrailerNumber
        {
            get => _trailerNumber;
            set => SetProperty(ref _trailerNumber, value, () =>
            {
                RaisePropertyChanged(nameof(PrimaryVehicleNumber));
            });
        }

        public bool AllowActualVehicleChange
        {
            get => _allowActualVehicleChange;
            set => SetProperty(ref _allowActualVehicleChange, value);
        }

        public bool AllowTrailerChange
        {
            get => _allowChangeTrailer;
            set => SetProperty(ref _allowChangeTrailer, value);
        }

        /// <summary>
        /// The truck actually driven: ActualVehicle when IsActualVehicleDifferent is true,
        /// otherwise PlannedVehicle. The trailer never affects it. Example: planned T1, actual T2
        /// and the flag false give T1.
        /// </summary>
        public string ResolvedTruckNumber
        {
            get
            {
                if (IsActualVehicleDifferent)
                {
                    return ActualVehicle;
                }

                return PlannedVehicle;
            }
        }

        /// <summary>
        /// The primary asset, chosen in this order: an attached trailer, then a differing actual
        /// vehicle, then the planned vehicle. Example: planned T1, actual T2 flagged as different
        /// and trailer R5 attached give R5; with the trailer detached the result is T2.
        /// </summary>
        public string PrimaryVehicleNumber
        {
            get
            {
                if (IsTrailerAttached)
                {
                    return TrailerNumber;
                }
                else if (IsActualVehicleDifferent)
                {
                    return ActualVehicle;
                }

                return PlannedVehicle;
            }
        }

        /// <summary>
        /// Whether a load may be built; the SelectedTrip setter recomputes it, and Next clears it
        /// when the truck loads by weight.
        /// </summary>
        public bool CanBuildLoad
        {
            get => _canBuildLoad;
            set => SetProperty(ref _canBuildLoad, value);
        }

        /// <summary>
        /// The driver's request to build a load; going to load building needs both this and
        /// CanBuildLoad.
        /// </summary>
        public bool ShouldBuildLoad
        {
            get => _shouldBuildLoad;
            set => SetProperty(ref _shouldBuildLoad, value);
        }

        public bool IsSafetyInspectionPerformed
        {
            get => _isSafetyInspectionPerformed;
            set => SetProperty(ref _isSafetyInspectionPerformed, value);
        }

        public double? Odometer
        {
            get => _odometer;
            set => SetProperty(ref _odometer, value);
        }

        /// <summary>
        /// Raising OdometerHelperText makes the label gain or lose its required marker.
        /// </summary>
        public bool OdometerIsRequired
        {
            get => _requireOdometer;
            set => SetProperty(ref _requireOdometer, value, () =>
            {
                RaisePropertyChanged(nameof(OdometerHelperText));
            });
        }

        /// <summary>
        /// The suffix is decided when the getter runs and is captured by the lambda, while the
        /// resource text is read inside the lambda. Example: required true gives the helper text
        /// followed by ' *'.
        /// </summary>
        public LocalizedString OdometerHelperText
        {
            get
            {
                string requiredSuffix = "";
                if (OdometerIsRequired)
                    requiredSuffix = " *";

                return new LocalizedString(() => AppResources.PosttripSummaryPage_OdometerHelperText + requiredSuffix);
            }
        }

        public string Notes
        {
            get => _notes;
            set => SetProperty(ref _notes, value);
        }

        /// <summary>
        /// TripsHaveBeenFound follows the list. A null list gives the lifted comparison null &gt;
        /// 0, which is false, and an empty list also gives false.
        /// </summary>
        public List<TripDTO> TripList
        {
            get => _tripList;
            set => SetProperty(ref _tripList, value, () =>
            {
                TripsHaveBeenFound = _tripList?.Count > 0;
            });
        }

        public string StatusMessage
        {
            get => _statusMessage;
            set => SetProperty(ref _statusMessage, value);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Called by the planned vehicle and scheduled date setters. A changed search drops the
        /// previous results and selection, which also disables Next.
        /// </summary>
        private void ResetTripList()
        {
            SelectedTrip = null;
            TripList = new List<TripDTO>();
        }

        /// <summary>
        /// Checks the odometer, then opens a database transaction. Inside it, the trip is stored as
        /// the post-trip reference, the actual truck is resolved, the local database is reloaded
        /// with trip metadata, a vehicle change is recorded, the odometer is posted and the page
        /// navigates onward. An exception is logged and rolls the transaction back. The finally
        /// block ends the transaction on every path, including early returns that skip the
        /// rollback. If the transaction cannot begin, nothing happens.
        /// </summary>
        private async Task NextButtonCommandHandler()
        {
            // A required odometer must have a value; this guarantees Odometer has a value when it
            // is read further down.
            if (_requireOdometer && !Odometer.HasValue)
            {
                await userDialogs.AlertAsync(AppResources.FindTripPage_Validation_OdometerReading, AppResources.Global_Error);
                return;
            }

            if (await database.BeginTransactionAsync())
            {
                try
                {
                    database.SetPreferenceValue(AppConstants.g_POSTTRIP_REFID_PREFERENCE_KEY, SelectedTrip.tripRefId);

                    Trip existing = await database.GetTripByRefIdAsync(SelectedTrip.tripRefId);

                    System.Guid? refId = null;
                    // Unlike CanNavigateAsync, this lookup compares AssetID exactly, with no case
                    // folding.
                    var actualTruck = database.GetTable<OrgAsset>().FirstOrDefault(a => a.AssetID == ResolvedTruckNumber);
                    if (actualTruck != null)
                    {
                        refId = actualTruck.AssetRefId;
                        // A truck that loads by weight rules out building a load for this trip.
                        if (pODHelpers.ShouldLoadByWeight(actualTruck.AssetRefId))
                        {
                            CanBuildLoad = false;
                        }
                    }
                    else if (AllowActualVehicleChange)
                    {
                        await userDialogs.AlertAsync(AppResources.FindTripPage_ActualVehicleNotFoundAlertText, AppResources.Global_Error);
                        return;
                    }

                    // The trailer ref ID comes from an OrgAsset whose AssetID equals TrailerNumber
                    // and whose Type is 'Trailer', and no match passes null. The start time is two
                    // seconds before now, converted with ToTabletTime.
                    await syncManager.ReloadDeliveryDBWithTripMetadata(tripId: SelectedTrip.tripRefId,
                                                                                driver: settings.DriverName,
                                                                                actualTrailerRefId: database.GetTable<OrgAsset>(p => p.AssetID == TrailerNumber && p.Type == "Trailer").FirstOrDefault()?.AssetRefId,
                                                                                actualTruckRefId: refId,
                                                                                mileageStart: Odometer,
                                                                                startTime: DateTime.Now.AddSeconds(-2).ToTabletTime(),
                                                                                notes: Notes,
                                                                                startedOnline: !settings.CanContinueOfflineWorkaround);

                    // When a different truck is used, the trip keeps the planned code in
                    // originalVehicleCode and takes the resolved code as vehicleCode. It is then
                    // saved locally and sent to the server.
                    if (ResolvedTruckNumber != PlannedVehicle)
                    {
                        SelectedTrip.originalVehicleCode = SelectedTrip.vehicleCode;
                        SelectedTrip.vehicleCode = ResolvedTruckNumber;
                        await database.InsertTripAsync(SelectedTrip);
                        await solneRenAPI.UpdateTrip(SelectedTrip, false);
                    }

                    // Nullable ToString returns an empty string for null, so the second clause
                    // means a trailer is attached and an odometer was entered. Example: not
                    // required, trailer attached and Odometer null skip the post; with Odometer
                    // 1200 the reading is posted.
                    if (this._requireOdometer || (IsTrailerAttached && !string.IsNullOrEmpty(this.Odometer.ToString())))
                    {
                        var checkPointResult = await solneRenAPI.PostOdometerReading(this.Odometer.Value,
                                                                                    ResolvedTruckNumber,
                                                                                    DateTime.UtcNow,
                                                                                    this.Notes,
                                                                                    1,
                                                                                    gpsManager.Latitude.GetValueOrDefault(0),
                                                                                    gpsManager.Longitude.GetValueOrDefault(0),
                                                                                    gpsManager.Altitude.GetValueOrDefault(0));

                        // A response with a last reading stores that reading's time, converted
                        // from UTC to tablet time, under the pre-trip, post-trip and combined date
                        // keys. The entered value is stored as both the pre-trip and the post-trip
                        // odometer. Any other response shows an alert and stops the start.
                        if (checkPointResult != null && checkPointResult.Last_Odometer_Reading != null)
                        {
                            database.SetPreferenceValue(AppConstants.g_ODOMETER_DATE_PRETRIP_PREFERENCE_KEY, Utilities.ConvertUTCDateTimeToTabletTime((DateTime)checkPointResult.Last_Odometer_Reading.DateTime));
                            database.SetPreferenceValue(AppConstants.g_ODOMETER_DATE_POSTTRIP_PREFERENCE_KEY, Utilities.ConvertUTCDateTimeToTabletTime((DateTime)checkPointResult.Last_Odometer_Reading.DateTime));
                            database.SetPreferenceValue(AppConstants.g_ODOMETER_DATE_PREPOSTTRIP_PREFERENCE_KEY, Utilities.ConvertUTCDateTimeToTabletTime((DateTime)checkPointResult.Last_Odometer_Reading.DateTime));
                            database.SetPreferenceValue(AppConstants.g_PRETRIP_ODOMETER_PREFERENCE_KEY, this.Odometer.Value);
                            database.SetPreferenceValue(AppConstants.g_POSTTRIP_ODOMETER_PREFERENCE_KEY, this.Odometer.Value);
                        }
                        else
                        {
                            await userDialogs.AlertAsync(AppResources.FindTripPage_FailedOdometerPostAlertText, AppResources.Global_Error);

                            return;
                        }
                    }

                    // The load-build page opens only when the driver asked for it and building is
                    // allowed. Otherwise the pre-trip inventory opens with the fetched inventory.
                    if (ShouldBuildLoad && CanBuildLoad)
                    {
                        // Load building receives the org, the resolved truck and the trip ref ID,
                        // and this page is not shown again after the navigation.
                        await navigationService.NavigateAsync(AppConstants.g_LOAD_BUILD_PAGE_NAME, new NavigationParameters()
                    {
                        { AppConstants.g_SELECTED_TRIP_ORG_KEY, SelectedTrip.orgRefId },
                        { AppConstants.g_SELECTED_TRIP_VEHICLE_QUERY_KEY, ResolvedTruckNumber },
                        { AppConstants.g_LOAD_TRIP_REFID_KEY, SelectedTrip.tripRefId }
                    }, true, true);
                    }
                    else
                    {
                        // A null inventory means GetShouldShowInventory was busy, was cancelled or
                        // had no asset ID, and the start stops here; an empty inventory object
                        // still goes on.
                        var inventory = await GetShouldShowInventory();
                        if (inventory.Item2 == null)
                        {
                            return;
                        }

                        // Prior cargo receives the whole trip setup. isMetered is true when the
                        // resolved truck and trailer combine into a metered description.
                        await navigationService.NavigateAsync("PriorCargoPage", new NavigationParameters()
                    {
                        { AppConstants.g_SELECTED_TRIP_ORG_KEY,  SelectedTrip.orgRefId},
                        { AppConstants.g_SELECTED_TRIP_VEHICLE_QUERY_KEY, ResolvedTruckNumber },
                        { AppConstants.NavParamKey_tripCode, SelectedTrip.tripCode },
                        { AppConstants.g_LOAD_TRIP_REFID_KEY, SelectedTrip.tripRefId },
                        { "hasTrailer", IsTrailerAttached },
                        { AppConstants.NavParamKey_trailer, TrailerNumber },
                        { "odometer", Odometer },
                        { "buildLoad", ShouldBuildLoad && CanBuildLoad },
                        { "plannedVehicle", PlannedVehicle },
                        { AppConstants.NavParamKey_primaryVehicle, PrimaryVehicleNumber },
                        { "notes", Notes },
                        { "primaryVehicleRefId", database.GetOrgAssetByAssetId(PrimaryVehicleNumber)?.AssetRefId },
                        { "isPreloaded", SelectedTrip.isPreloaded },
                        { AppConstants.NavParamKey_isMetered, meterHelpers.CoalesceMeteredVehicleForTrip(ResolvedTruckNumber, TrailerNumber) != null },
                        { "inventory", inventory.Item2 }
                    }, true, true);
                    }
                }
                catch (Exception ex)
                {
                    // The message and exception are logged, then the transaction is rolled back
                    // before the finally block ends it.
                    instrumentation.Error("FindTripPageViewModel.NextButtonCommandHandler: " + ex.Message, ex, AppConstants.DEFAULT_ERROR_TYPE);
                    await database.RollbackAsync();
                }
                finally
                {
                    database.EndTransaction();
                }
            }
        }

        /// <summary>
        /// Offers the trailers of the selected trip's depot in an action sheet and stores the pick;
        /// without a selected trip it does nothing. Cancel returns the cancel text, which leaves
        /// the trailer unchanged. Picking a trailer does not set IsTrailerAttached.
        /// </summary>
        private async Task SelectTrailerCommandHandler()
        {
            if (SelectedTrip != null)
            {
                var trailerIDs = database.GetOrgAssetsByDepotAndType(SelectedTrip.depotRefId, "Trailer").ConvertAll(input => input.AssetID).ToArray();

                var selectedTrailer = await userDialogs.ActionSheetAsync(AppResources.FindTripPage_SelectTrailerActionSheetTitle, AppResources.Global_Cancel, null, null, trailerIDs);

                if (selectedTrailer != AppResources.Global_Cancel)
                {
                    TrailerNumber = selectedTrailer;
                }
            }
        }

        /// <summary>
        /// Same pattern for assets of type 'Vehicle' in the trip's depot. The pick only sets
        /// ActualVehicle, and it takes effect in ResolvedTruckNumber only while
        /// IsActualVehicleDifferent is true.
        /// </summary>
        private async Task SelectActualVehicleCommandHandler()
        {
            if (SelectedTrip != null)
            {
                var vehicleIDs = database.GetOrgAssetsByDepotAndType(SelectedTrip.depotRefId, "Vehicle").ConvertAll(input => input.AssetID).ToArray();

                var selectedActualVehicle = await userDialogs.ActionSheetAsync(AppResources.FindTripPage_SelectVehicleActionSheetTitle, AppResources.Global_Cancel, null, null, vehicleIDs);

                if (selectedActualVehicle != AppResources.Global_Cancel)
                {
                    ActualVehicle = selectedActualVehicle;
                }
            }
        }

        /// <summary>
        /// Fetches planned vehicle names for ScheduledStartDate behind a loading dialog, then lets
        /// the driver choose one. A failed fetch is logged, hides the dialog and shows an alert
        /// with the date, leaving the planned vehicle as it is. An empty list still shows the sheet
        /// with only Cancel.
        /// </summary>
        private async Task SelectPlannedVehicleCommandHandler()
        {
            List<string> trips = new List<string>();

            using (var progress = userDialogs.Loading($"{AppResources.FindTripPage_PlannedVehicleFetchLoadingMessage}..."))
            {
                try
                {
                    trips = await solneRenAPI.GetPlannedVehiclesForDate(ScheduledStartDate);
                }
                catch (Exception ex)
                {
                    instrumentation.Error("FindTripPageViewModel.SelectPlannedVehicleCommandHandler: " + ex.Message);
                    progress.Hide();
                    await userPrompts.AlertAsync(string.Format(AppResources.FindTripPage_PlannedVehicleFetchErrorFormat, ScheduledStartDate));
                    return;
                }
            }

            var choice = await userDialogs.ActionSheetAsync(AppResources.FindTripPage_PlannedVehicleHintText, AppResources.Global_Cancel, null, null, trips.ToArray());

            if (choice != AppResources.Global_Cancel)
            {
                // Changing the planned vehicle clears the trip list and the selection.
                PlannedVehicle = choice;
            }
        }

        /// <summary>
        /// Fetches trips for a vehicle and date and returns them, leaving TripList empty for the
        /// caller to fill. Returns null when the token is cancelled, when the busy flag is already
        /// set, or on an exception, whose message becomes StatusMessage. Cancellation is checked
        /// before and after each step, and each cancelled exit sets the cancel status message.
        /// </summary>
        public async Task<List<TripDTO>> ListTrips(string vehicleID, DateTime tripdate, CancellationToken token)
        {
            var list = new List<TripDTO>();
            if (token.IsCancellationRequested)
            {
                StatusMessage = AppResources.FindTripPage_CancelTripLookup;
                IsBusy = false;
                return null;
            }

            // Reads the base busy field directly, so a second lookup started while one is running
            // returns null without touching the status.
            if (_isBusy)
            {
                return null;
            }

            IsBusy = true;
            if (token.IsCancellationRequested)
            {
                StatusMessage = AppResources.FindTripPage_CancelTripLookup;
                IsBusy = false;
                return null;
            }

            try
            {
                // Assigning the empty list clears earlier results and sets TripsHaveBeenFound to
                // false.
                TripList = list; //clear the list when going through again
                StatusMessage = "";
                if (token.IsCancellationRequested)
                {
                    StatusMessage = AppResources.FindTripPage_CancelTripLookup;
                    IsBusy = false;
                    return null;
                }

                // ConfigureAwait(false) lets the rest of the method, including the property
                // setters, run on a thread pool thread.
                var tripList = await solneRenAPI.ListTrips(vehicleID, tripdate).ConfigureAwait(false);
                if (token.IsCancellationRequested)
                {
                    StatusMessage = AppResources.FindTripPage_CancelTripLookup;
                    IsBusy = false;
                    return null;
                }

                // An empty result still returns an empty list, along with a status message naming
                // the vehicle and date.
                if (tripList.Count == 0)
                {
                    StatusMessage = String.Format(AppResources.FindTripPage_NoTripsFoundFormat, vehicleID, tripdate);
                }

                // Each API item wraps a trip, and only that trip part is returned.
                return tripList.Select(t => t.trip).ToList();
            }
            catch (Exception ex)
            {
                StatusMessage = ex.Message;
                return null;
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Looks for an OrgAsset with the given ID and type, both compared in lower case, so the
        /// default 'vehicle' matches a 'Vehicle' type. If none exists, reference data is refreshed
        /// and the check runs once more; that second result is returned.
        /// </summary>
        public async Task<bool> EnsureActualVehicleExists(string vehicleId, string vehicleType = "vehicle")
        {
            if (!this.database.GetTable<OrgAsset>(a => a.AssetID.ToLower() == vehicleId.ToLower() && a.Type.ToLower() == vehicleType.ToLower()).Any())
            {
                //haven't yet sync'd the new asset.

                await this.syncManager.RefreshReferenceData(true);

                var newTruck = this.database.GetTable<OrgAsset>(a => a.AssetID.ToLower() == vehicleId.ToLower() && a.Type.ToLower() == vehicleType.ToLower()).Any();

                return newTruck;
            }

            return true;
        }

        /// <summary>
        /// Fetches inventory for the asset being loaded: the trailer when one is attached,
        /// otherwise the resolved truck. Item1 is true only when an inventory was fetched. Busy, a
        /// missing asset ID or cancellation give (false, null), which makes
        /// NextButtonCommandHandler stop; a fetch that ends without inventory gives (false, empty
        /// inventory), which lets it continue. The finally block clears IsBusy on every path inside
        /// the try.
        /// </summary>
        public async Task<Tuple<bool, PretripInventoryDTO>> GetShouldShowInventory()
        {
            if (_isBusy)
            {
                return new Tuple<bool, PretripInventoryDTO>(false, null);
            }
            IsBusy = true;

            var assetID = "";

            if (this.IsTrailerAttached)
            {
                assetID = this.TrailerNumber;
            }
            else
            {
                assetID = this.ResolvedTruckNumber;
            }

            // An empty asset ID means there is neither a trailer number nor a resolved truck; the
            // driver is alerted and nothing is fetched.
            if (string.IsNullOrEmpty(assetID))
            {
                await userPrompts.AlertAsync(AppResources.FindTripPage_FetchInventoryNoVehicleAlertText, AppResources.TotalizersPage_Missing.Humanize(LetterCasing.Title));
                IsBusy = false;
                return new Tuple<bool, PretripInventoryDTO>(false, null);
            }

            try
            {
                // Cancelling the loading dialog cancels this source. The token is checked after
                // each server call, so a call already running finishes first and its result is
                // then discarded.
                var cTokenSource = new CancellationTokenSource();
                using (var progress = this.userDialogs.Loading($"{AppResources.FindTripPage_FetchingInventoryLoadingMessage}...",
                                                               cTokenSource.Cancel,
                                                               AppResources.Global_Cancel))
                {
                    PretripInventoryDTO inventory = null;
                    // The asset row decides whether loading is by weight; an unknown asset passes
                    // Guid.Empty to that check.
                    var metered = database.GetTable<OrgAsset>().FirstOrDefault(a => a.AssetID == assetID);

                    var shouldLoadByWeight = this.pODHelpers.ShouldLoadByWeight(metered?.AssetRefId ?? Guid.Empty);

                    // Assets not loaded by weight get their inventory in one call with no retry; a
                    // null result falls through to the empty-inventory return.
                    if (!shouldLoadByWeight)
                    {
                        inventory = await this.solneRenAPI.GetInventoryForAsset(assetID).ConfigureAwait(false);
                        var cToken = cTokenSource.Token;
                        if (cToken.IsCancellationRequested)
                        {
                            this.StatusMessage = AppResources.FindTripPage_CancelInventoryFetch;
                            IsBusy = false;
                            return new Tuple<bool, PretripInventoryDTO>(false, null);
                        }
                    }
                    else
                    {
                        Tuple<bool, PretripInventoryDTO> preTripInventoryResult = new Tuple<bool, PretripInventoryDTO>(false, null);
                        var shouldTryAgain = true;

                        // The first by-weight request sends no weight. It reads _trip directly, so
                        // a selected trip is required here.
                        preTripInventoryResult = await this.solneRenAPI.GetPretripInventoryForAssetByWeight(ResolvedTruckNumber, 
                                                                                                           TrailerNumber,
                                                                                                           this._trip.tripRefId)
                                                                                                     .ConfigureAwait(false);

                        var cToken = cTokenSource.Token;
                        if (cToken.IsCancellationRequested)
                        {
                            this.StatusMessage = AppResources.FindTripPage_CancelInventoryFetch;
                            IsBusy = false;
                            return new Tuple<bool, PretripInventoryDTO>(false, null);
                        }

                        if (preTripInventoryResult.Item1)
                        {
                            inventory = preTripInventoryResult.Item2;
                        }

                        // While the request has not succeeded, the dialog is hidden and the driver
                        // is asked for a weight. OK with a number retries with that weight, OK
                        // with text that is not a decimal asks again, and Cancel ends the loop
                        // with no inventory. Example: 'abc' asks again, then '1250.5' retries with
                        // 1250.5.
                        while (!preTripInventoryResult.Item1 && shouldTryAgain)
                        {
                            progress.Hide();

                            var retryShowInventory = this.userPrompts.PromptAsync(AppResources.FindTripPage_FetchInventoryByWeightPromptText,
                                                                   AppResources.Global_Error,
                                                                   AppResources.Global_Ok,
                                                                   AppResources.Global_Cancel,
                                                                   "Weight",
                                                                   (int)InputType.DecimalNumber);

                            var retryResult = await retryShowInventory;

                            if (retryResult.Ok)
                            {
                                if (decimal.TryParse(retryResult.Text, out decimal inWeight))
                                {
                                    // The dialog is shown again for the retry and is hidden at the
                                    // top of the next pass if this retry also fails.
                                    progress.Show();
                                    preTripInventoryResult = await this.solneRenAPI.GetPretripInventoryForAssetByWeight(ResolvedTruckNumber,
                                                                                                                        TrailerNumber,
                                                                                                                        this._trip.tripRefId, 
                                                                                                                        inWeight)
                                                                                                                    .ConfigureAwait(false);

                                    cToken = cTokenSource.Token;
                                    if (cToken.IsCancellationRequested)
                                    {
                                        this.StatusMessage = AppResources.FindTripPage_CancelInventoryFetch;
                                        IsBusy = false;
                                        return new Tuple<bool, PretripInventoryDTO>(false, null);
                                    }

                                    if (preTripInventoryResult.Item1)
                                    {
                                        inventory = preTripInventoryResult.Item2;
                                    }
                                }
                                else
                                {
                                    shouldTryAgain = true;
                                }
                            }
                            else
                            {
                                shouldTryAgain = false;
                            }
                        }

                        preTripInventoryResult = null;

                    }

                    if (inventory != null)
                    {
                        IsBusy = false;
                        return new Tuple<bool, PretripInventoryDTO>(true, inventory);
                    }
                    
                    // Reaching this point without inventory still returns a non-null, empty DTO,
                    // so the caller navigates on with no inventory.
                    return new Tuple<bool, PretripInventoryDTO>(false, new PretripInventoryDTO());
                }
            }
            finally
            {
                IsBusy = false;
            }
        }

        #endregion

        #region IDisposable

        /// <summary>
        /// Releases nothing, and this override does not call the base Dispose.
        /// </summary>
        public override void Dispose()
        {
            // Nothing to do
        }

        #endregion
    }
}
