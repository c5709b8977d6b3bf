/*
 * Drives the pre-trip summary screen. InitializeAsync copies the values collected on earlier pages
 * (trip code, vehicle, trailer, odometer, notes, inventory, meter readings and meter flags) from
 * the navigation parameters into fields and bindable properties. The start command either offers
 * to unstart a trip already stored on the device, or asks for an optional different-vehicle
 * reason, clears stored trips and calls StartTrip. StartTrip asks the remote API to start the
 * trip, can build a load through interactive blend choices, saves the trip, then writes audits,
 * GPS and meter events and requests a shift print. IsBusy keeps StartTrip and UnstartTrip from
 * running twice at once, and StatusMsg carries StartTrip's error text into the handler's catch
 * block.
 */
using Acr.UserDialogs;
using obbeRa.Extensions;
using obbeRa.Models;
using obbeRa.Models.DataModel;
using static obbeRa.Models.DataModel.Log;
using obbeRa.Models.DTO;
using obbeRa.Models.ViewModels;
using obbeRa.Resources;
using obbeRa.Services;
using obbeRa.Services.Interfaces;
using MeterService;
using MeterService.Models;
using MeterService.Models.ViewModels;
using Newtonsoft.Json;
using Plugin.Media.Abstractions;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using SQLite.Net;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;

namespace obbeRa.ViewModels
{
    /// <summary>
    /// The private fields below are filled once in InitializeAsync and then read by
    /// StartTripCommandHandler, StartTrip, RecordTripStarted and IssueShiftPrint, so those methods
    /// assume initialization has already run.
    /// </summary>
    public class PretripSummaryPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Kept so the back command can return the same parameter set to the previous page, with a
        /// "back" entry added.
        /// </summary>
        private INavigationParameters origParams;
        private List<InventoryDTO> _inventory;
        /// <summary>
        /// Identifies the planned trip: it is sent in the API start call and used as the reference
        /// for error reports and the different-vehicle event.
        /// </summary>
        private Guid _tripRefId;
        /// <summary>
        /// When true, StartTrip builds a load from the products on the trip's orders, but only if
        /// the server returned orders and no loads.
        /// </summary>
        private bool _shouldBuildLoad;
        /// <summary>
        /// Together with _isMeteredVehicle and the meter service type, this decides whether a shift
        /// print is issued, whether manual-entry warnings are audited and whether meter start
        /// events are fetched.
        /// </summary>
        private bool _hasDigitalMeters;
        private bool _isMeteredVehicle;
        /// <summary>
        /// Compared, ignoring case, with the trimmed truck number to detect a vehicle change.
        /// </summary>
        private string _plannedVehicle;
        /// <summary>
        /// Passed to the meter service when the trip starts on a vehicle with digital meters.
        /// </summary>
        private string _primaryVehicleCode;
        /// <summary>
        /// Read from a stored preference. When true, driving a truck other than the planned one
        /// requires picking a reason before the trip can start.
        /// </summary>
        private bool _captureDifferentVehicle;
        private readonly INavigationService navigationService;
        private readonly IDeliveryDb database;
        private readonly ISolneRenAPI solneRenApi;
        private readonly IEventAggregator events;
        private readonly IUserDialogs userDialogs;
        private readonly IMeterHelpers meterHelpers;
        private readonly IPODHelpers podHelpers;
        private readonly IAppSettings settings;
        private readonly IGpsManager gpsManager;
        private readonly IMeterService meterService;
        private readonly IInstrumentation instrumentation;
        private readonly IProductBlender blender;
        private readonly IBlenderUIHelper blenderUI;

        /// <summary>
        /// Stores the injected services and wires the two commands. Totalizers starts as an empty
        /// list, so the Any() checks in InitializeAsync still work when no "totalizers" parameter
        /// is passed.
        /// </summary>
        public PretripSummaryPageViewModel(INavigationService navigationService,
                                           IEventAggregator events,
                                           IDeliveryDb database,
                                           ISolneRenAPI solneRenApi,
                                           IUserPrompts userPrompts,
                                           IUserDialogs userDialogs,
                                           IMeterHelpers meterHelpers,
                                           IPODHelpers pODHelpers,
                                           IAppSettings settings,
                                           IGpsManager gpsManager,
                                           IMeterService meterService,
                                           IInstrumentation instrumentation,
                                           IProductBlender blender,
                                           IBlenderUIHelper blenderUI)
        {
            this.instrumentation = instrumentation;
            this.blender = blender;
            this.blenderUI = blenderUI;
            this.meterService = meterService;
            this.gpsManager = gpsManager;
            this.settings = settings;
            this.podHelpers = pODHelpers;
            this.meterHelpers = meterHelpers;
            this.userDialogs = userDialogs;
            this.userPrompts = userPrompts;
            this.events = events;
            this.solneRenApi = solneRenApi;
            this.database = database;
            this.navigationService = navigationService;
            // Uses origParams, so the command works only after InitializeAsync has stored the
            // parameters.
            this.BackButtonCommand = new DelegateCommand(async () =>
            {
                origParams.Add("back", true);
                await navigationService.GoBackAsync(origParams, useModalNavigation: false);
            });
            this.StartTripCommand = new DelegateCommand(async () =>
            {
                await StartTripCommandHandler();
            });

            this.Totalizers = new List<TotalizerViewModel>();
        }

        /// <summary>
        /// Reads every pre-trip value from the parameters and derives the captions and visibility
        /// flags the page binds to.
        /// </summary>
        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);

            this.origParams = parameters;

            _captureDifferentVehicle = database.GetPreferenceValue<bool>(obbeRa.AppConstants.g_CAPTURE_DIFFERENT_VEHICLE_REASON_PREFERENCE_KEY, obbeRa.AppConstants.g_CAPTURE_DIFFERENT_VEHICLE_REASON_DEFAULT_VALUE);

            // load the other totalizer data (if it exists)
            List<TotalizerViewModel> meterInfo;
            // If the key is absent, the empty list created in the constructor remains, which leads
            // to the no-meters caption.
            if (origParams.TryGetValue<List<TotalizerViewModel>>("totalizers", out meterInfo))
            {
                this.Totalizers = meterInfo;
            }

            // make sure to set the meter summary caption
            MeterSummaryCaption = Totalizers.Any() ? AppResources.PosttripReconciliationPage_MetersLabelText : AppResources.PretripSummaryPage_NoMetersOnTruckLabelText;
            // Follows the same test as the caption, so the totalizers section is shown only when
            // at least one meter reading was passed.
            ShouldShowTotalizersPage = Totalizers.Any();

            // load the planned trip properties
            this.SelectedTripCode = origParams.GetValue<string>("tripCode");

            this.IsTrailerAttached = origParams.GetValue<bool>("hasTrailer");
            this.TruckNumber = origParams.GetValue<string>("vehicle");

            this.TrailerNumber = origParams.GetValue<string>("trailer");
            this.Odometer = origParams.GetValue<double?>("odometer");
            _shouldBuildLoad = origParams.GetValue<bool>("buildLoad");
            // Display text only; the boolean in _shouldBuildLoad is what StartTrip checks.
            ShouldBuildLoadText = _shouldBuildLoad ? "Yes" : "No";

            _tripRefId = origParams.GetValue<Guid>("tripRefId");
            _plannedVehicle = origParams.GetValue<string>("plannedVehicle");
            _primaryVehicleCode = origParams.GetValue<string>("primaryVehicle");

            // capture the notes (if they exist)
            this.Notes = origParams.GetValue<string>("notes");

            // The complete list is kept, including zero quantities, because the stock corrections
            // built after a successful start use all of it.
            _inventory = origParams.GetValue<List<InventoryDTO>>("inventory");
            // Only entries with qtyoh above zero count. For example, quantities 0 and 5 give the
            // inventory caption, a visible inventory page and an InventoryList with one view
            // model, while quantities 0 and 0 give the truck-empty caption and hide the page.
            InventorySummaryCaption = _inventory.Any(i => i.qtyoh > 0) ? AppResources.PretripSummaryPage_InventoryLabelText : AppResources.PretripSummaryPage_TruckEmptyLabelText;
            ShouldShowInventoryPage = _inventory.Any(i => i.qtyoh > 0);
            InventoryList = _inventory.Where(i => i.qtyoh > 0).ToList().ConvertAll(i => new InventoryViewModel(i));

            // capture the meter info (if it exists)
            if(!origParams.TryGetValue<bool>("hasDigitalMeters", out _hasDigitalMeters))
            {
                _hasDigitalMeters = false;
            }
            // A missing key likewise means the vehicle is treated as unmetered.
            if (!origParams.TryGetValue<bool>("isMetered", out _isMeteredVehicle))
            {
                _isMeteredVehicle = false;
            }
        }

        public DelegateCommand BackButtonCommand { get; private set; }
        public DelegateCommand StartTripCommand { get; private set; }

        private string _statusMsg;
        /// <summary>
        /// StartTrip writes the backing field directly, so those updates raise no change
        /// notification. The handler's catch block reads the value for its error report and alert.
        /// </summary>
        public string StatusMsg
        {
            get { return _statusMsg; }
            set { SetProperty(ref _statusMsg, value); }
        }

        private bool _shouldShowTotalizersPage;
        public bool ShouldShowTotalizersPage
        {
            get { return _shouldShowTotalizersPage; }
            set { SetProperty(ref _shouldShowTotalizersPage, value); }
        }

        private List<TotalizerViewModel> _totalizers;
        public List<TotalizerViewModel> Totalizers
        {
            get { return this._totalizers; }
            set { this.SetProperty(ref this._totalizers, value); }
        }

        private string _selectedTripCode;
        public string SelectedTripCode
        {
            get { return this._selectedTripCode; }
            set { this.SetProperty(ref this._selectedTripCode, value); }
        }

        private bool _isTrailerAttached;
        public bool IsTrailerAttached
        {
            get { return this._isTrailerAttached; }
            set
            {
                // PrimaryVehicleDisplay is computed and has no backing field, so each of the three
                // inputs raises its change notification whenever it changes.
                SetProperty(ref this._isTrailerAttached, value, () =>
                {
                    RaisePropertyChanged("PrimaryVehicleDisplay");
                });
            }
        }

        private string _truckNumber;
        public string TruckNumber
        {
            get { return this._truckNumber; }
            set
            {
                SetProperty(ref this._truckNumber, value, () =>
                {
                    RaisePropertyChanged("PrimaryVehicleDisplay");
                });
            }
        }

        private string _trailerNumber;
        public string TrailerNumber
        {
            get { return this._trailerNumber; }
            set
            {
                SetProperty(ref this._trailerNumber, value, () =>
                {
                    RaisePropertyChanged("PrimaryVehicleDisplay");
                });
            }
        }

        private double? _odometer;
        public double? Odometer
        {
            get { return this._odometer; }
            set { this.SetProperty(ref this._odometer, value); }
        }

        private string _shouldBuildLoadText;
        public string ShouldBuildLoadText
        {
            get { return _shouldBuildLoadText; }
            set { SetProperty(ref _shouldBuildLoadText, value); }
        }

        private string _inventorySummaryCaption;
        public string InventorySummaryCaption
        {
            get { return _inventorySummaryCaption; }
            set { SetProperty(ref _inventorySummaryCaption, value); }
        }

        private bool _shouldShowInventoryPage;
        public bool ShouldShowInventoryPage
        {
            get { return _shouldShowInventoryPage; }
            set { SetProperty(ref _shouldShowInventoryPage, value); }
        }

        private List<InventoryViewModel> _inventoryList;
        public List<InventoryViewModel> InventoryList
        {
            get { return _inventoryList; }
            set { SetProperty(ref _inventoryList, value); }
        }

        private string _meterSummaryCaption;
        public string MeterSummaryCaption
        {
            get { return _meterSummaryCaption; }
            set { SetProperty(ref _meterSummaryCaption, value); }
        }

        private string _notes;
        public string Notes
        {
            get { return this._notes; }
            set { this.SetProperty(ref this._notes, value); }
        }

        /// <summary>
        /// For example, truck "T12" with a trailer attached and trailer number "TR4" shows
        /// "T12/TR4". Without a trailer it shows "T12", whatever TrailerNumber holds.
        /// </summary>
        public string PrimaryVehicleDisplay => $"{this.TruckNumber}{(this.IsTrailerAttached ? "/" + this.TrailerNumber : "")}";

        /// <summary>
        /// If a trip is already stored locally, this command never starts a new one: it either
        /// offers to unstart that trip or warns and returns to the root page. Otherwise it checks
        /// the vehicle, clears stored trips, starts the trip, builds stock corrections and
        /// navigates to the stop list.
        /// </summary>
        private async Task StartTripCommandHandler()
        {
            try 
            {
                // The trip code is captured before any prompt or await, so the code sent to
                // StartTrip is the one shown when the command began.
                var originalTripCode = this.SelectedTripCode;

                // The loading dialog is hidden before each prompt or alert and shown again before
                // the API call. Disposing it at the end of the block closes it on every path.
                using (var loading = this.userDialogs.Loading($"{AppResources.Global_Working}..."))
                {
                    var trip = database.GetTrip();
                    if (trip != null)
                    {
                        // The preference defaults to true, so unstarting is offered only when it
                        // is explicitly false and no order on the trip has been started.
                        if (!database.GetPreferenceValue<bool>(obbeRa.AppConstants.g_REQUIRE_FINISH_TRIP_PREFERENCE_KEY, true) && !podHelpers.HaveAnyOrdersOnTripBeenStarted())
                        {
                            loading.Hide();
                            var unstartTripResponse = await userPrompts.ConfirmAsync(AppResources.PretripSummaryPage_UnstartTripConfirmText, AppResources.PretripSummaryPage_UnstartTripConfirmTitle, AppResources.Global_Yes, AppResources.Global_No);

                            if (unstartTripResponse)
                            {
                                loading.Show();
                                // The command ends after this call whatever the outcome; a failed
                                // unstart only shows an alert.
                                var isTripStartedSuccessfully = await this.UnstartTrip(trip.TripRefId);
                                if (!isTripStartedSuccessfully)
                                {
                                    loading.Hide();
                                    await userPrompts.AlertAsync(AppResources.PretripSummaryPage_UnstartTripErrorAlertText);
                                }
                            }
                            return;
                        }
                        else
                        {
                            loading.Hide();
                            await userPrompts.AlertAsync(AppResources.PretripSummaryPage_CantUnstartTripAlertText, AppResources.Global_Warning);
                            await navigationService.GoBackToRootAsync();
                            return;
                        }
                    }

                    // The value is trimmed before comparison, and the comparison ignores case, so
                    // planned "t12" and entered " T12 " count as the same vehicle.
                    var vehicleCode = this.TruckNumber.Trim();
                    if (_captureDifferentVehicle && !this._plannedVehicle.Equals(vehicleCode, StringComparison.OrdinalIgnoreCase))
                    {
                        // Cancelling the reason prompt ends the command before any stored trips
                        // are deleted.
                        var reasonProvided = await this.ProvideReasonForDifferentVehicle(this._plannedVehicle, vehicleCode);
                        if (!reasonProvided)
                        {
                            return;
                        }
                    }

                    // The trailer code stays null when no trailer is attached, even if a trailer
                    // number was entered.
                    string trailerCode = null;
                    if (this._isTrailerAttached)
                    {
                        trailerCode = this._trailerNumber?.Trim();
                    }
                    // Performance is much better if we just delete all trips instead of trying to check by trip code
                    database.DeleteAllTrips();

                    // A missing odometer is sent as 0. StartTrip returns false only when another
                    // call is already busy; in that case this handler does nothing further and the
                    // using block closes the loading dialog.
                    var isSuccessful = await this.StartTrip(originalTripCode, vehicleCode, trailerCode, this._odometer ?? 0, this.Notes);
                    
                    if (isSuccessful)
                    {
                        loading.Hide();
                        
                        // if we had any stock corrections to make, build them now
                        if (_inventory.Any())
                        {
                            // Runs only after the server has accepted the start, and uses the
                            // complete inventory list kept by InitializeAsync.
                            podHelpers.BuildPretripStockCorrections(_inventory);
                        }

                        // navigate to the stop list page once things are done
                        var result = await navigationService.NavigateAsync("/NavigationPage/MainPage/StopListPage", new NavigationParameters { { "showInstructions", true } }, useModalNavigation: false);
                        if (!result.Success)
                        {
                            instrumentation.Verbose($"Could not navigate to the view trip page: {result.Exception}");
                            await userPrompts.AlertAsync(string.Format(AppResources.Global_GenericNavigationErrorFormat, "stop list page", result.Exception.Message));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Context sent with the error report. StatusMsg holds the message StartTrip stored
                // from its own exception; exceptions raised elsewhere in this handler report
                // whatever StatusMsg last held.
                var properties = new Dictionary<string, string>
                {
                    { "companyCode", settings.CompanyCode },
                    { "userName", settings.UserName },
                    { "tripCode", _selectedTripCode },
                    { "vehicleCode", TruckNumber }
                };
                instrumentation.ReportError(ex, StatusMsg, properties, _tripRefId, "Trip");
                await userPrompts.AlertAsync(StatusMsg, "Error");
            }
        }

        /// <summary>
        /// Returns false without calling the API while busy. Otherwise it returns the API's answer,
        /// lets exceptions reach the caller's catch block, and clears IsBusy in finally on every
        /// path.
        /// </summary>
        public async Task<bool> UnstartTrip(Guid tripRefId)
        {
            var retVal = false;
            if (_isBusy)
            {
                return retVal;
            }

            IsBusy = true;

            try
            {
                return await solneRenApi.UnstartTrip(tripRefId).ConfigureAwait(false);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Starts the trip on the server, then completes it locally. Returns false only when
        /// already busy. On failure it stores the exception message in the status field and
        /// rethrows, so callers should treat an exception, not false, as the error signal.
        /// </summary>
        public async Task<bool> StartTrip(string tripCode, string vehicleID, string trailerCode, double odometer, string notes)
        {
            var retVal = false;
            if (_isBusy)
            {
                return retVal;
            }

            IsBusy = true;

            try
            {
                // Cleared first so the caller never reports an error message left from an earlier
                // attempt.
                _statusMsg = "";

                // Meter readings are sent as MeterId to reading, with a missing reading sent as
                // zero. For example, meter A at 1200.5 and meter B with no value become {A:
                // 1200.5, B: 0}. ToDictionary throws if two totalizers share a MeterId.
                var trip = (Trip)await solneRenApi.StartTrip(this._tripRefId, vehicleID, trailerCode, odometer, notes, settings.DeviceAssetRefId, settings.ObcMacAddress ?? "", settings.ObcServiceVersion ?? "", _totalizers.ToDictionary(t => t.MeterId, t => t.Totalizer ?? decimal.Zero)).ConfigureAwait(false);
                trip.PreTripInspection = true;
                // The register count on the saved trip equals the number of meter readings
                // captured, which is 0 when none were passed.
                trip.RegisterCount = _totalizers.Count;

                // A load is built only when the server trip has orders, has no loads, and the
                // driver chose to build one.
                if (trip.Orders.Any() && !trip.Loads.Any() && _shouldBuildLoad)
                {
                    var productsOnOrders = podHelpers.GetProductsOnOrders(trip.Orders);
                    var resolvedProductsOnTrip = new List<TripItem>();
                    foreach (var tripItem in productsOnOrders)
                    {
                        // Only bulk units of measure can be blended; every other product goes into
                        // the load unchanged.
                        if (database.IsBulkItem(tripItem.uom))
                        {
                            var blendsForItem = blender.GetBlendingRecipes(b => b.BecomesItemRefId == tripItem.refId);
                            // This is true only for a non-null empty result. A null result makes
                            // the comparison false, so the item continues to the blend prompt.
                            if (blendsForItem?.Any() == false)
                            {
                                resolvedProductsOnTrip.Add(tripItem);
                                continue;
                            }

                            // The first button (splash blend) returns true and continues to blend
                            // selection. The second (pre-blend) returns false and keeps the
                            // ordered product as it is.
                            var tripStockResult = await userDialogs.ConfirmAsync(String.Format(AppResources.StopListPage_AddLoad_BlendConfirmText, tripItem.name), AppResources.StopListPage_AddLoad_BlendConfirmTitle, AppResources.StopListPage_AddLoad_SplashBlendButton, AppResources.StopListPage_AddLoad_PreBlendButton);
                            if (!tripStockResult)
                            {
                                resolvedProductsOnTrip.Add(tripItem);
                                continue;
                            }

                            // A cancelled selection returns null and keeps the ordered product
                            // unchanged.
                            var blend = await blenderUI.SelectProductBlend(blendsForItem);
                            if (blend == null)
                            {
                                resolvedProductsOnTrip.Add(tripItem);
                                continue;
                            }
                            // Asks how much of the blend's base product (FromItem) to load.
                            // Cancelling or entering text that does not parse as a double keeps
                            // the ordered product unchanged.
                            var blendedAmountResult = await userDialogs.PromptAsync(string.Format(AppResources.PretripSummaryPage_BuildLoads_BlendPromptTextFormat, tripItem.qty, tripItem.uom, tripItem.name, blend.FromItem.Description), AppResources.StopListPage_AddLoad_EnterAmountPromptTitle, AppResources.Global_Ok, AppResources.Global_Cancel, inputType: InputType.DecimalNumber);
                            double blendedAmount = 0;
                            // stockAmount is still 0 here; it is set only after the base-product
                            // line is added.
                            double stockAmount = 0;
                            if (!blendedAmountResult.Ok || !double.TryParse(blendedAmountResult.Text, out blendedAmount))
                            {
                                resolvedProductsOnTrip.Add(tripItem);
                                continue;
                            }
                            // The ordered line is replaced by two lines: the base product at the
                            // entered amount, and the additive for the remainder. For example,
                            // 1000 ordered with 900 entered gives a 900 base line and a 100
                            // additive line. Quantity and pieces are equal, with a multiplier of
                            // 1.
                            resolvedProductsOnTrip.Add(new TripItem { refId = blend.FromItem.ItemRefId, productCode = blend.FromItem.ItemId, uom = blend.FromItem.Uom, name = blend.FromItem.Description, mult = 1.0, itemGroup = blend.FromItem.ItemGroupName, qty = blendedAmount, pcs = blendedAmount });

                            stockAmount = tripItem.qty - blendedAmount;
                            resolvedProductsOnTrip.Add(new TripItem { refId = blend.AddItem.ItemRefId, productCode = blend.AddItem.ItemId, uom = blend.AddItem.Uom, name = blend.AddItem.Description, mult = 1.0, itemGroup = blend.AddItem.ItemGroupName, qty = stockAmount, pcs = stockAmount });
                        }
                        else
                        {
                            resolvedProductsOnTrip.Add(tripItem);
                        }

                    }
                    // The resolved list, including any blend split lines, becomes one load. The
                    // load is added only if the helper returns one.
                    var load = podHelpers.BuildLoadForProducts(resolvedProductsOnTrip, trip);
                    if (load != null)
                    {
                        trip.Loads.Add(load);
                    }
                }

                // Record the PreTrip values to the current trip

                _totalizers.ForEach(t =>
                {
                    // Each meter's pre-trip product is recorded on the trip. A meter without a
                    // last product gets the localized "unspecified" text.
                    trip.SetPreTripProductValue(t.MeterId, t.LastProduct ?? AppResources.Global_Unspecified);
                });

                // Save the trip info

                database.SaveTripWithStops(trip);
                // The metered flag follows the pre-trip check: a metered vehicle with meters
                // captured.
                settings.IsVehicleMetered = _isMeteredVehicle && _totalizers.Any();

                // Runs after the trip is saved, so the audit and event records written here refer
                // to a trip that already exists in the local database.
                await RecordTripStarted(trip);

                // The result is not checked here; IssueShiftPrint already alerts the user when
                // printing fails.
                await IssueShiftPrint(trip);

                // capture the basic inventory cache
                this.podHelpers.EnqueueInventorySnapshot("PRETRIP", trip.TripRefId);

                // The settings that identify the active trip are written last, only after saving,
                // recording and printing have finished without throwing.
                settings.TruckName = this.TruckNumber;

                settings.TripCode = trip.TripCode;
                settings.TripRefId = trip.TripRefId;

                retVal = true;
            }
            catch (Exception ex)
            {
                _statusMsg = ex.Message;
                throw ex;
            }
            finally
            {
                IsBusy = false;
            }

            return retVal;
        }

        /// <summary>
        /// Shows an action sheet of the ItemIds that blends produce, and returns the first blend
        /// whose ItemId equals the chosen text. A cancel returns null unless some ItemId equals the
        /// cancel text.
        /// </summary>
        private async Task<ProductBlendViewModel> SelectProductBlend(IEnumerable<ProductBlendViewModel> possibleBlends)
        {
            //  Prompt for the blend to perform
            var blendProductDescriptions = new List<string>();
            blendProductDescriptions = possibleBlends.ToList().ConvertAll(b => b.BecomesItem.ItemId);
            var blendedProduct = await userDialogs.ActionSheetAsync(AppResources.StopListPage_AddLoad_SelectBlendPickerTitle, AppResources.Global_Cancel, null, null, blendProductDescriptions.ToArray());

            // Get the actual blend
            return possibleBlends.FirstOrDefault(b => b.BecomesItem.ItemId == blendedProduct);
        }

        /// <summary>
        /// Writes the trip-start audit records and GPS event, then, for vehicles with digital
        /// meters, fetches events from the meter service and stores them. Location and meter
        /// failures are logged or shown as a toast, and the trip start continues.
        /// </summary>
        private async Task RecordTripStarted(Trip trip)
        {
            using (var loading = this.userDialogs.Loading($"{AppResources.PretripSummaryPage_StartingTripLoadingMessage}..."))
            {
                Plugin.Geolocator.Abstractions.Position location = new Plugin.Geolocator.Abstractions.Position();
                // When geolocation is off or the lookup throws, a newly constructed Position is
                // kept, and its coordinates are the ones written to the audit line.
                if (gpsManager.IsGeolocationEnabled)
                {
                    try
                    {
                        location = await gpsManager.GetLocationAsync(10000);
                        gpsManager.CreateGpsEvent(location, "TRIP-START", null, "TripEntity", trip.TripRefId, null);
                    }
                    catch (Exception ex)
                    {
                        location = new Plugin.Geolocator.Abstractions.Position();
                        database.SaveLog($"Unable to get location: {ex}", LogLevel.Warn);
                    }
                }
                else
                {
                    database.SaveLog("Location services are not enabled", LogLevel.Warn);
                }

                // Pipe-separated audit line: trip code, the start time twice in ISO 8601 form with
                // its UTC offset, latitude and longitude to five decimals, and the pre-trip action
                // id.
                database.CreateAuditRecord($"PRETRIP|{trip.TripCode}|{trip.StartTime:yyyy'-'MM'-'dd'T'HH':'mm':'sszzz}|{trip.StartTime:yyyy'-'MM'-'dd'T'HH':'mm':'sszzz}|{location.Latitude:f5}|{location.Longitude:f5}|{trip.pretripexternalactionID}", "DELIVERY_TRACKING", Models.DataModel.Audit.LogLevel.Info, trip.TripRefId, "Trip");

                // Record the totalizers (if any were provided)
                foreach (var t in _totalizers)
                {
                    // One record per meter with one decimal place. For example, a reading of
                    // 12345.67 is written as 12345.7, and a missing reading as 0.0.
                    database.CreateAuditRecord($"Pre-Trip Totalizer value for register {t.MeterName}:{t.Totalizer ?? decimal.Zero:F1}", obbeRa.AppConstants.g_AUDITTYPE_MOBILE, Models.DataModel.Audit.LogLevel.Info, trip.TripRefId, "Trip");

                    // A manually entered reading is flagged with a warning only on vehicles with
                    // digital meters, where a reading taken from the meter would be expected.
                    if (t.ManuallyEntered && _hasDigitalMeters) 
                    {
                      database.CreateAuditRecord($"Pre-Trip Totalizer value for register {t.MeterName} entered manually", obbeRa.AppConstants.g_AUDITTYPE_MOBILE, Models.DataModel.Audit.LogLevel.Warn, trip.TripRefId, "Trip");
                    }
                }

                if (_hasDigitalMeters)
                {
                    try
                    {
                        loading.Title = $"{AppResources.PosttripSummaryPage_OOBLoadingMessage}...";
                        // SingleOrDefault throws if more than one asset matches. When no asset
                        // matches, vehicle is null and null register settings are passed on.
                        var vehicle = database.GetTable<OrgAsset>().SingleOrDefault(a => a.AssetRefId == trip.ActiveTripAssetRefId);
                        // Each key of the result is parsed as a trip Guid, and each entry under it
                        // becomes both an event message and a warning audit record. A key that
                        // does not parse throws and is reported by the toast below.
                        var ooBs = await meterService?.StartTrip(trip.TripCode, trip.TripRefId, _primaryVehicleCode, vehicle?.RegisterCount, vehicle?.UseNet, vehicle?.UseAllCalibrations);
                        if (ooBs != null)
                        {
                            foreach (var t in ooBs.Keys)
                            {
                                foreach (var ooB in ooBs[t])
                                {
                                    podHelpers.CreateEventMessage("OUTOFBANDDELIVERY",
                                                              JsonConvert.SerializeObject(ooB),
                                                              ooB.DeliveryDate.LocalDateTime,
                                                              ooB.DeliveryDate.LocalDateTime,
                                                              Guid.Parse(t));

                                    // Replicate to audit
                                    database.CreateAuditRecord(ooB.DeliveryDate.UtcDateTime,
                                        JsonConvert.SerializeObject(ooB),
                                        "OUTOFBANDDELIVERY",
                                        Models.DataModel.Audit.LogLevel.Warn,
                                        Guid.Parse(t), "Trip");
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors here only show a toast, so the trip start continues.
                        userPrompts.Toast(string.Format(AppResources.PretripSummaryPage_OOBAuditErrorToastTextFormat, trip.TripCode, ex.Message));
                    }
                }
            }
        }

        /// <summary>
        /// Outcomes: a metered vehicle with digital meters and a real meter service connects and
        /// prints, returning the print result. Any other metered vehicle returns true without
        /// printing. An unmetered vehicle returns false.
        /// </summary>
        public async Task<bool> IssueShiftPrint(Trip trip)
        {
            if (!(meterService is NullMeterService) && _isMeteredVehicle && _hasDigitalMeters)
            {
                var vehicle = database.GetTable<OrgAsset>().SingleOrDefault(a => a.AssetRefId == trip.ActiveTripAssetRefId);
                // Connects using the register count of the trip's asset, which is null when no
                // asset is found.
                await meterHelpers.Connect(null, null, vehicle?.RegisterCount, forceRefresh: false);

                var retVal = await meterHelpers.IssueShiftPrint();
                if (!retVal)
                {
                    await userPrompts.AlertAsync(AppResources.Meters_ShiftPrintError, AppResources.Global_Error);
                }
                return retVal;
            }
            else if (_isMeteredVehicle)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Reasons come from a pipe-separated preference, with empty entries dropped, so
        /// "Breakdown||Service" offers two choices. Any choice other than cancel records an event
        /// describing the change against the planned trip and returns true; cancelling returns
        /// false and the trip is not started.
        /// </summary>
        public async Task<bool> ProvideReasonForDifferentVehicle(string plannedVehicle, string actualVehicle)
        {
            // capture the reason why the vehicle got changed
            var reasons = database.GetPreferenceValue<string>(obbeRa.AppConstants.g_DIFFERENT_VEHICLE_REASONS_PREFERENCE_KEY, obbeRa.AppConstants.g_DEFAULT_DIFFERENT_VEHICLE_REASONS).Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
            var selectedReason = await userDialogs.ActionSheetAsync(AppResources.PretripSummaryPage_OtherVehicleReasonPromptText, AppResources.Global_Cancel, null, null, reasons);
            if (selectedReason != AppResources.Global_Cancel)
            {
                var explanation = $"{settings.UserName} is driving truck {actualVehicle} on trip {this.SelectedTripCode} instead of truck {plannedVehicle} because:\n{selectedReason}";
                podHelpers.CreateEventMessage(AppConstants.g_DIFFERENT_VEHICLE_EVENT_CODE, explanation, DateTime.Now, DateTime.Now, _tripRefId);
                return true;
            }

            return false;
        }

        #region Implementation of the IDisposable interface.
        /// <summary>
        /// Releases nothing; the override is empty.
        /// </summary>
        public override void Dispose()
        {
        }
        #endregion
    }
}
