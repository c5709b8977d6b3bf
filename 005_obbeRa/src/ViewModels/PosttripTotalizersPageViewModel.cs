/*
 * Collects end-of-trip meter totalizer readings and checks them before the driver moves on to
 * post-trip reconciliation. InitializeAsync loads the trip, the metering settings and the proceed
 * preference from the navigation parameters and the database. It then either restores a totalizer
 * list handed back by a later page or builds numbered placeholder rows. On forward arrival,
 * OnNavigatedTo asks GetShowMeterInput whether the page needs the driver; if not, it forwards
 * straight to reconciliation. Every departure passes through CanNavigateAsync, which may warn, ask
 * for confirmation or require a PIN. All of these methods read and replace the shared Totalizers
 * collection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using obbeRa.Models;
using obbeRa.Models.DataModel;
using obbeRa.Models.Exceptions;
using obbeRa.Resources;
using obbeRa.Services;
using obbeRa.Services.Interfaces;
using MeterService;
using MeterService.Models;
using MeterService.Models.ViewModels;
using Prism.Commands;
using Prism.Navigation;
using obbeRa.Components.Extensions;

namespace obbeRa.ViewModels
{
    /// <summary>
    /// Implements IConfirmNavigationAsync, so Prism awaits CanNavigateAsync before any navigation
    /// away from this page, including the automatic forward hop from OnNavigatedTo.
    /// </summary>
    public class PosttripTotalizersPageViewModel : ViewModelBase, IConfirmNavigationAsync
    {
        #region Fields

        /// <summary>
        /// Snapshot of MeterCount taken at the end of InitializeAsync. GetMeterTotalizers uses it
        /// as the expected register count, both for the trailing "missing" row and for the
        /// count-mismatch error.
        /// </summary>
        int _baseMeterCount;
        string _vehicleID;
        Guid _vehicleRefID;
        OrgAsset _tripDeliveryAsset;
        /// <summary>
        /// Holds this default only until InitializeAsync reads the stored preference, which decides
        /// how CanNavigateAsync reacts to zero or manually entered totalizers.
        /// </summary>
        TriStateSettingsPreferences _canProceedWithIncompleteTotalizers = TriStateSettingsPreferences.PromptAlwaysProceed;
        /// <summary>
        /// Set from the active asset's UseAllCalibrations and passed with every GetTotalizerValue
        /// call.
        /// </summary>
        bool _useAllProducts;
        /// <summary>
        /// The parameters from InitializeAsync, reused for every back navigation and copied, minus
        /// "totalizers", into the forward navigation. BackButtonCommand adds a "back" entry to this
        /// same object.
        /// </summary>
        INavigationParameters originalParams;

        readonly INavigationService navigationService;
        readonly IDeliveryDb database;
        readonly IUserDialogs userDialogs;
        readonly IMeterHelpers meterHelpers;
        readonly IMeterService meterService;
        readonly IPODHelpers pODHelpers;
        readonly IInstrumentation instrumentation;
        readonly IAppSettings appSettings;
        readonly IWiFiManager wifiManager;
        readonly ISolneRenAPI solneRenApi;

        Trip _trip;
        bool _hasDigitalMeters;
        bool _isMeteredVehicle;
        bool _isHybridMeteredVehicle;
        int _foundRegisterCount;
        int _meterCount;
        ObservableCollection<TotalizerViewModel> _totalizers;
        List<RegisterInfo> _registers;

        #endregion //Fields


        #region Constructor

        public PosttripTotalizersPageViewModel(INavigationService navigationService, IDeliveryDb database,
            IUserPrompts userPrompts, IUserDialogs userDialogs, IMeterHelpers meterHelpers, IMeterService meterService,
            IPODHelpers pODHelpers, IInstrumentation instrumentation, IAppSettings appSettings, IWiFiManager wifiManager)
        {
            this.appSettings = appSettings;
            this.wifiManager = wifiManager;
            this.instrumentation = instrumentation;
            this.pODHelpers = pODHelpers;
            this.meterService = meterService;
            this.meterHelpers = meterHelpers;
            this.userDialogs = userDialogs;
            this.userPrompts = userPrompts;
            this.database = database;
            this.navigationService = navigationService;

            // Enabled only for metered vehicles whose meter connection is supported.
            // ObservesProperty re-checks this only when IsMeteredVehicle changes.
            // GetMeterTotalizers raises InvalidOperationException only after a WiFi mismatch
            // alert; other failures come back as false rather than as an exception.
            RefreshTotalizersCommand = new DelegateCommand(async () =>
            {
                try
                {
                    await GetMeterTotalizers();
                }
                catch (InvalidOperationException)
                {
                    await userDialogs.AlertAsync(AppResources.TotalizersPage_TotalizerErrorAlertText,
                        AppResources.Global_Error);
                }
            }, () => IsMeteredVehicle && meterHelpers.IsMeterConnectionSupported()).ObservesProperty(() => IsMeteredVehicle);

            NextButtonCommand = new DelegateCommand(async () => { await HandleNextButtonCommand(); });
            BackButtonCommand = new DelegateCommand(async () =>
            {
                // The guard keeps a single "back" entry when the button is pressed more than once.
                // Because originalParams itself is changed, a later HandleNextButtonCommand also
                // copies this entry forward.
                if (!originalParams.ContainsKey("back"))
                    originalParams.Add("back", true);

                await navigationService.GoBackAsync(originalParams);
            });
        }

        #endregion //Constructor


        #region Properties

        public DelegateCommand BackButtonCommand { get; private set; }
        public DelegateCommand NextButtonCommand { get; private set; }
        public DelegateCommand RefreshTotalizersCommand { get; private set; }

        public Trip Trip
        {
            get => _trip;
            set => SetProperty(ref _trip, value);
        }

        public bool HasDigitalMeters
        {
            get => _hasDigitalMeters;
            set => SetProperty(ref _hasDigitalMeters, value);
        }

        public bool IsMeteredVehicle
        {
            get => _isMeteredVehicle;
            set => SetProperty(ref _isMeteredVehicle, value);
        }
        
        public bool IsHybridMeteredVehicle
        {
            get => _isHybridMeteredVehicle;
            set => SetProperty(ref _isHybridMeteredVehicle, value);
        }

        public int FoundRegisterCount
        {
            get => _foundRegisterCount;
            set => SetProperty(ref _foundRegisterCount, value);
        }

        public int MeterCount
        {
            get => _meterCount;
            // Prism runs the callback only when the value actually changes, so setting the same
            // count does not resize Totalizers.
            set => SetProperty(ref _meterCount, value, () => HandleMeterSliderValueChanged(_meterCount));
        }

        public ObservableCollection<TotalizerViewModel> Totalizers
        {
            get => _totalizers;
            set => SetProperty(ref _totalizers, value);
        }

        public List<RegisterInfo> Registers
        {
            get => _registers;
            // A new register list sets MeterCount to its size, and that in turn resizes Totalizers
            // through HandleMeterSliderValueChanged.
            set => SetProperty(ref _registers, value, () => { MeterCount = _registers.Count; }); //Handle MeterCount   
        }

        #endregion //Properties


        #region Overrides

        /// <inheritdoc />
        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);
            originalParams = parameters;

            if (parameters.ContainsKey("trip"))
            {
                Trip = parameters.GetValue<Trip>("trip");
                if (_trip != null)
                {
                    _vehicleID = _trip.ActiveTripAssetId;
                    _vehicleRefID = _trip.ActiveTripAssetRefId;
                    // SingleOrDefault throws if more than one asset shares the trip's active asset
                    // reference.
                    _tripDeliveryAsset = database.GetTable<OrgAsset>().SingleOrDefault(a => a.AssetRefId == _vehicleRefID);

                    if (_tripDeliveryAsset == null)
                    {
                        // A trip whose active asset is not in the local OrgAsset table stops
                        // initialisation here.
                        throw new NullReferenceException("No trip delivery asset found");
                    }
                }
                else
                {
                    instrumentation.Error("No trip found to complete");
                    throw new Exception("No trip found to complete");
                }
            }
            else
            {
                throw new NavigationParameterException("trip",
                    string.Format(AppResources.Global_GenericParameterMissingFormat, "trip"));
            }

            IsMeteredVehicle = appSettings.IsVehicleMetered;
            HasDigitalMeters = meterHelpers.GetHasDigitalMeters(IsMeteredVehicle);

            // Chooses the metered asset between the trip's vehicle and trailer. Its AssetRefId
            // decides whether mechanical meters are present, which is what makes the vehicle
            // hybrid.
            var activeAsset = meterHelpers.CoalesceMeteredVehicleForTrip(Trip.VehicleRefId, Trip.TrailerRefId);
            IsHybridMeteredVehicle = meterHelpers.GetHasMechanicalMeters(activeAsset.AssetRefId);
            Totalizers = new ObservableCollection<TotalizerViewModel>();

            // The tri-state value drives both switch blocks in CanNavigateAsync. The stored
            // default applies when no preference is saved.
            _canProceedWithIncompleteTotalizers = database.GetPreferenceValue<TriStateSettingsPreferences>(
                AppConstants.g_ALLOW_INCOMPLETE_PREPOSTTRIP_TOTALIZER_VALUES_PREFERENCE_KEY, 
                AppConstants.g_ALLOW_INCOMPLETE_PREPOSTTRIP_TOTALIZER_VALUES_DEFAULT_VALUE);

            // A "totalizers" list is present when a later page navigates back here with the values
            // it was given.
            if (parameters.TryGetValue("totalizers", out List<TotalizerViewModel> totalizers))
            {
                // The copy is built from the passed "totalizers" list, so MeterCount here takes
                // the count of that copy.
                Totalizers = new ObservableCollection<TotalizerViewModel>(totalizers);
                // Totalizers already holds the restored rows, so the setter's resize sees an equal
                // count and returns. For example, 3 restored rows give MeterCount 3 and nothing is
                // added or removed.
                MeterCount = Totalizers.Count;
            }
            else
            {
                // For a trip with 3 registers, MeterCount goes from 0 to 3 and the setter adds
                // placeholder meters 1 to 3. The explicit call on the next line then finds equal
                // counts and does nothing, so repeating it is harmless.
                MeterCount = Trip.RegisterCount;
                HandleMeterSliderValueChanged(MeterCount);
            }

            // Taken after either branch, so the expected count reflects restored rows or the
            // trip's register count.
            _baseMeterCount = MeterCount;
            _useAllProducts = activeAsset?.UseAllCalibrations == true;
        }

        /// <inheritdoc />
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Coming back from a later page, every row is locked so values are not edited after
            // they have been passed forward.
            if (parameters.GetNavigationMode() == NavigationMode.Back)
            {
                foreach (var totalizer in Totalizers)
                {
                    totalizer.CanChange = false;
                }

                //Raise the change event manually this time around
                RaisePropertyChanged("Totalizers");
            }
            else
            {
                //If plugged in, just get the data w/o showing any UI.
                //Otherwise, punt to the user to decide what to do with the meter
                var getData = await GetShowMeterInput();
                // A false result means no driver input is needed: the vehicle is unmetered, the
                // digital read succeeded on a non-hybrid vehicle, or there are no meters. The page
                // then moves on at once, still subject to CanNavigateAsync.
                if (!getData)
                    await HandleNextButtonCommand();
            }
        }

        #endregion //Overrides


        #region IConfirmNavigationAsync

        public async Task<bool> CanNavigateAsync(INavigationParameters parameters)
        {
            //If we're going backwards, assume the user double-checked everything already
            if (parameters.GetNavigationMode() == NavigationMode.Back)
                return true;
            
            //If we don't have any totalizers at all, we're gonna punt this to the end this flow
            //where we have a GetShowMeterInput() call in the OnNavigatedTo() method
            if (!Totalizers.Any())
                return true;
            
            //if we don't have any manually entered or error totalizers, we're gonna make sure the user confirmed that
            //they didn't see an error, otherwise we'll force them into the workflow below
            if (Totalizers.All(t => !t.ManuallyEntered && !t.Error))
                return true;

            // This gate applies only to metered vehicles with at least one row that is null or not
            // above zero. A preference value matched by no case falls through and goes on to the
            // next check.
            if (IsMeteredVehicle && !PostTripTotalizersAreNonZero())
            {
                var provideTotalizersAnyway = false;

                switch (_canProceedWithIncompleteTotalizers)
                {
                    // Prompt blocks navigation outright after the warning.
                    case TriStateSettingsPreferences.Prompt:
                        await userPrompts.AlertAsync(AppResources.PretripTotalizersPage_eMetersTotalizerWithZeroGallonsAlertText, AppResources.Global_Warning, AppResources.Global_Ok);
                        return false;
                    // PromptAlwaysProceed lets the driver continue by confirming, and records the
                    // answer as an audit entry either way.
                    case TriStateSettingsPreferences.PromptAlwaysProceed:
                        provideTotalizersAnyway = await userPrompts.ConfirmAsync(AppResources.PretripTotalizersPage_ZeroTotalizerConfirmText.UnescapeFormattingCharacters(), 
                            AppResources.Global_Confirm, AppResources.Global_Yes, AppResources.Global_No);
                            
                        database.CreateAuditRecord($"Driver responded '{(provideTotalizersAnyway ? "Yes" : "No")}' at the end of the trip when asked to confirm that there are some totalizers with a value of zero on truck '{appSettings.TruckName}'",
                            AppConstants.g_AUDITTYPE_DRIVER_RESPONSE, Audit.LogLevel.Info, appSettings.TripRefId, "Trip");
                        
                        if (!provideTotalizersAnyway)
                            return false;

                        break;
                    // PromptOverridePin needs the confirmation and then a PIN checked by
                    // IsResetPINValid for the "posttrip-totalizers" scope. Cancelling the prompt,
                    // or entering an empty or rejected PIN, keeps the driver on the page.
                    case TriStateSettingsPreferences.PromptOverridePin:
                        provideTotalizersAnyway = await userPrompts.ConfirmAsync(AppResources.PretripTotalizersPage_ZeroTotalizerConfirmText.UnescapeFormattingCharacters(), 
                            AppResources.Global_Confirm, AppResources.Global_Yes, AppResources.Global_No);
                            
                        database.CreateAuditRecord($"Driver responded '{(provideTotalizersAnyway ? "Yes" : "No")}' at the end of the trip when asked to confirm that there are some totalizers with a value of zero on truck '{appSettings.TruckName}'",
                            AppConstants.g_AUDITTYPE_DRIVER_RESPONSE, Audit.LogLevel.Info, appSettings.TripRefId, "Trip");
                        
                        if (!provideTotalizersAnyway)
                            return false;
                            
                        var overridePin = await userPrompts.PromptAsync(
                            AppResources.PretripTotalizersPage_eMetersZeroGallonsPINPromptText,
                            AppResources.Global_EnterPIN, AppResources.Global_EnterPIN,
                            AppResources.Global_Cancel, AppResources.Global_PinNumber);

                        if (!overridePin.Ok)
                            return false;

                        var pin = overridePin.Text.Trim();

                        // Shows a loading indicator while the PIN is checked remotely. The using
                        // block removes it on every path out.
                        using (var dialog = userDialogs.Loading($"{AppResources.Global_CheckingPinPrompt}...", null, null, true))
                        {
                            var pinIsValid = !string.IsNullOrEmpty(pin) && await pODHelpers.IsResetPINValid(pin, "posttrip-totalizers");

                            if (!pinIsValid)
                            {
                                await userPrompts.AlertAsync(AppResources.Global_GenericInvalidPinMessage, AppResources.Global_InvalidPIN);
                                dialog.Hide();
                                return false;
                            }
        
                            dialog.Hide();
                        }

                        break;
                }
            }

            //check for hybrid/2 meter workflow 
            if (HasDigitalMeters && !IsHybridMeteredVehicle && Totalizers.Any(t => t.ManuallyEntered || t.Error))
            {
                var getDataAnyway = false;

                switch (_canProceedWithIncompleteTotalizers)
                {
                    // Same three-way handling as the zero check above, with messages about manual
                    // entries: block, confirm with audit, or confirm with audit plus PIN.
                    case TriStateSettingsPreferences.Prompt:
                        await userPrompts.AlertAsync(
                            AppResources.PretripTotalizersPage_eMeterManualEntriesAlertText,
                            AppResources.Global_Warning, AppResources.Global_Ok);
                        return false;
                    case TriStateSettingsPreferences.PromptAlwaysProceed:
                        getDataAnyway = await userPrompts.ConfirmAsync(AppResources.PretripTotalizersPage_eMeterManualEntriesConfirmText.UnescapeFormattingCharacters(),
                            AppResources.Global_Confirm, AppResources.Global_Yes, AppResources.Global_No);
                            
                        database.CreateAuditRecord($"Driver responded '{(getDataAnyway ? "Yes" : "No")}' at end of trip when asked to confirm that some of the totalizers on truck '{appSettings.TruckName}' were entered manually",
                                    AppConstants.g_AUDITTYPE_DRIVER_RESPONSE, Audit.LogLevel.Info, appSettings.TripRefId, "Trip");
                                    
                        if (!getDataAnyway)
                            return false;
                        break;
                    case TriStateSettingsPreferences.PromptOverridePin:
                        getDataAnyway = await userPrompts.ConfirmAsync(AppResources.PretripTotalizersPage_eMeterManualEntriesConfirmText.UnescapeFormattingCharacters(),
                            AppResources.Global_Confirm, AppResources.Global_Yes, AppResources.Global_No);
                            
                        database.CreateAuditRecord($"Driver responded '{(getDataAnyway ? "Yes" : "No")}' at end of trip when asked to confirm that some of the totalizers on truck '{appSettings.TruckName}' were entered manually",
                                    AppConstants.g_AUDITTYPE_DRIVER_RESPONSE, Audit.LogLevel.Info, appSettings.TripRefId, "Trip");
                                    
                        if (!getDataAnyway)
                            return false;
                        var result = await userPrompts.PromptAsync(
                            AppResources.PretripTotalizersPage_eMeterManualEntriesPINPromptText,
                            AppResources.Global_EnterPIN, AppResources.Global_EnterPIN,
                            AppResources.Global_Cancel, AppResources.Global_PinNumber);
                            
                        if (!result.Ok)
                            return false;
                        var resetPin = result.Text.Trim();

                        using (var dialog = userDialogs.Loading($"{AppResources.Global_CheckingPinPrompt}...", null, null, true))
                        {
                            var pinIsValid = !string.IsNullOrEmpty(resetPin) && await pODHelpers.IsResetPINValid(resetPin, "posttrip-totalizers");

                            if (!pinIsValid)
                            {
                                await userPrompts.AlertAsync(AppResources.Global_GenericInvalidPinMessage, AppResources.Global_InvalidPIN);
                                dialog.Hide();
                                return false;
                            }
                                
                            dialog.Hide();
                        }

                        break;
                }
            }

            // When the vehicle is not metered, the difference check is skipped and this list stays
            // empty, so the next test lets navigation through.
            List<Tuple<int, decimal>> totalizerDifferences = new List<Tuple<int, decimal>>();

            // Returns early when every meter's difference is within range.
            if (IsMeteredVehicle && !PostTripTotalizersAreOutOfWhack(out totalizerDifferences))
                return true;

            if (!totalizerDifferences.Any())
                return true;

            // Rows are handled in meter order. Each large positive difference needs its own
            // confirmation, and any negative difference blocks navigation even after earlier
            // confirmations. For example, pre-trip 1,000 and post-trip 150,000 outside a metric
            // region gives 149,000, which is above 100,000, so the driver is asked. A post-trip
            // value of 900 gives -100, which is rejected.
            foreach (var t in totalizerDifferences)
            {
                if (t.Item2 > 0)
                {
                    var keepData = await userPrompts.ConfirmAsync(
                        string.Format(
                            AppResources.PosttripTotalizePage_LargeDifferenceConfirmTextFormat.UnescapeFormattingCharacters(),
                            t.Item1, t.Item2), AppResources.Global_Confirm, AppResources.Global_Yes,
                        AppResources.Global_No);

                    database.CreateAuditRecord($"Driver responded '{(keepData ? "Yes" : "No")}' at end of trip when asked to confirm a large totalizer difference on meter {t.Item1}. difference={t.Item2}",
                        AppConstants.g_AUDITTYPE_DRIVER_RESPONSE, Audit.LogLevel.Info, appSettings.TripRefId, "Trip");
                    if (!keepData)
                        return false;
                    continue;
                }

                if (t.Item2 < 0)
                {
                    await userPrompts.AlertAsync(
                        string.Format(
                            AppResources.PosttripTotalizerPage_NegativeTotalizerDifferenceAlertTextFormat.UnescapeFormattingCharacters(),
                            t.Item1), AppResources.PosttripTotalizerPage_InvalidTotalizerAlertTitle);
                    return false;
                }
            }
            return true;
        }
        #endregion //IConfirmNavigationAsync


        #region Methods


        async Task HandleNextButtonCommand()
        {
            var param = new NavigationParameters();
            // Copies every original key except "totalizers" and then adds the current rows. The
            // next page therefore gets the latest values under a single "totalizers" key.
            foreach (var key in originalParams.Keys.Where(k => k != "totalizers"))
            {
                param.Add(key, originalParams[key]);
            }

            param.Add("totalizers", Totalizers.ToList());

            // Navigation here triggers CanNavigateAsync on this page before the reconciliation
            // page is shown.
            var nav = await navigationService.NavigateAsync("PosttripReconciliationPage", param, useModalNavigation: false);
            if (!nav.Success)
            {
                // A failure whose message starts with "IConfirm" is taken as CanNavigateAsync
                // declining, which already told the driver why. Any other failure is logged and
                // shown.
                if (nav.Exception.Message.StartsWith("IConfirm"))
                {
                    //The user has chosen not to navigate away from this page, exit
                    return;
                }

                instrumentation.Verbose(
                    $"Could not reach the post-trip reconciliation page: {nav.Exception}");
                await userPrompts.AlertAsync(string.Format(AppResources.Global_GenericNavigationErrorFormat,
                    "post-trip reconciliation page", nav.Exception.Message));
            }
        }
        
        //Handle the slider value change event to handle asking for
        //more registers to the totalizers list variable. You need to set
        //this after you set the Registers variable so all the fields are present
        //to fill out for each register.
        public void HandleMeterSliderValueChanged(int args)
        {
            // The count never shrinks below the number of registers the meter reported. For
            // example, with 4 found and the slider at 2, no rows are removed. The self-assignment
            // changes nothing, and MeterCount keeps the lower value.
            var maxRegisters = FoundRegisterCount;
            if (args < FoundRegisterCount)
            {
                FoundRegisterCount = maxRegisters;
                return;
            }

            // Equal counts return here, which makes repeated calls with the same count harmless.
            if (args == Totalizers.Count)
                return;

            if (args < Totalizers.Count)
            {
                // Removes rows from the end down to index args. For example, 5 rows and args 3
                // removes indices 4 and 3, leaving meters 1 to 3.
                for (int i = Totalizers.Count - 1; i > args - 1; i--)
                {
                    Totalizers.RemoveAt(i);
                }
            }
            else
            {
                // Appends zero-valued rows numbered after the current ones. For example, 2 rows
                // and args 4 adds meters 3 and 4. The last product for each is fetched by blocking
                // on the async lookup.
                for (int i = Totalizers.Count; i < args; i++)
                {
                    var lastProduct = meterHelpers.GetLastProductThroughRegister(i + 1).Result;
                    Totalizers.Add(new TotalizerViewModel()
                    {
                        MeterId = i + 1,
                        MeterName = $"{i + 1}",
                        Totalizer = 0M,
                        LastProduct = lastProduct ?? AppResources.Global_Unspecified
                    });
                }
            }
        }

        //Get the totalizer info from the meter
        public async Task<bool> GetMeterTotalizers(bool disconnect = true)
        {
            try
            {
                // With the null meter service nothing is read; the metered flag is returned as if
                // data were present.
                if (meterService is NullMeterService)
                    return _isMeteredVehicle;

                if (!_isMeteredVehicle)
                    return false;

                var meteredAsset = meterHelpers.CoalesceMeteredVehicleForTrip(_trip.VehicleRefId, _trip.TrailerRefId);
                // Item1 reports whether the WiFi setup matches the metered asset. Item2 is shown
                // in the warning next to the asset's ObcSsid.
                var wiFiState = meterHelpers.ConfirmWiFiConfiguration(meteredAsset); 

                if (!wiFiState.Item1)
                {
                    await userPrompts.AlertAsync(
                        string.Format(AppResources.PostTripTotalizerPage_WiFiMismatchAlertTextFormat.UnescapeFormattingCharacters(),
                            wiFiState.Item2,
                            meteredAsset.ObcSsid),
                        AppResources.Global_Warning, AppResources.Global_Ok);
                    // This exception passes through the catch below that rethrows it, so callers
                    // can tell a WiFi mismatch apart from other failures.
                    throw new InvalidOperationException();
                }

                // If the connection fails, the method returns false at the end without a
                // disconnect.
                var result = await meterHelpers.Connect(forceRefresh: true);
                if (result.IsConnected)
                {
                    var readTotalizers = false;
                    var foundMeterError = false;
                    var retryTotalizers = true;
                    List<RegisterInfo> serialRegisters;

                    // Each pass re-reads every register. The loop repeats while nothing was read
                    // or any read failed, and only as long as the driver keeps agreeing to retry.
                    do
                    {
                        readTotalizers = false;
                        foundMeterError = false;
                        retryTotalizers = true;

                        //get registers from the device
                        serialRegisters = meterHelpers.GetRegisters();

                        //Populate the current product for each register specified
                        //so the driver knows what product should be going into the meter
                        serialRegisters.ForEach(async r => r.CurrentProduct = await meterHelpers.GetLastProductThroughRegister((int)r.RegisterNumber));
                        // Becomes the floor for HandleMeterSliderValueChanged, so manual resizing
                        // cannot drop registers the meter reported.
                        FoundRegisterCount = serialRegisters.Count;

                        //sort by registers so they're in order on the list
                        serialRegisters.Sort((a, b) => a.RegisterNumber.CompareTo(b.RegisterNumber));

                        //Clear the current totalizers so when we build up the new totalizer list it doesn't display a mix
                        Totalizers.Clear();
                        var updatedTotalizers = new ObservableCollection<TotalizerViewModel>();

                        if (serialRegisters.Count > 0)
                        {
                            // Tracks the next expected register number, starting at 1. Gaps get
                            // editable MISSING rows. For example, registers 1 and 3 yield rows 1,
                            // MISSING 2, and 3.
                            var tmpErrorRegHold = 1;
                            Tuple<decimal?, bool> productValue = null;
                            foreach (var reg in serialRegisters)
                            {
                                productValue = null;

                                //Pop up a loading window while the totalizer is read
                                using (var dialog = Acr.UserDialogs.UserDialogs.Instance.Loading($"{AppResources.Global_Working}...", null,
                                    null, true))
                                {
                                    productValue = await meterService.GetTotalizerValue(reg.RegisterNumber, _useAllProducts); //Get totalizer value
                                }

                                readTotalizers = true;

                                //handle when the current meter returned an error or a zero totalizer
                                bool hasError = productValue.Item2 || (productValue.Item1 ?? 0M).Equals(0M);
                                // Errors add up within a pass. Once one register fails, every
                                // later register in that pass also triggers the retry question
                                // below.
                                foundMeterError |= hasError;

                                if (reg.RegisterNumber == 250)
                                {
                                    //Don't fill in missing meters ahead of meter 250
                                    tmpErrorRegHold = 250;
                                }

                                // For registers 1 and 250, the hold jumps from 2 to 250, so this
                                // loop adds no rows in between.
                                for (int i = tmpErrorRegHold; i < reg.RegisterNumber; ++i)
                                {
                                    updatedTotalizers.Add(new TotalizerViewModel()
                                    {
                                        MeterId = i,
                                        MeterName = AppResources.TotalizersPage_Missing.ToUpper(),
                                        Totalizer = 0M,
                                        CanChange = true,
                                        LastProduct = AppResources.Global_Unspecified
                                    });
                                    ++tmpErrorRegHold;
                                }

                                //add the totalizer read from the meter
                                updatedTotalizers.Add(new TotalizerViewModel()
                                {
                                    MeterId = (int)reg.RegisterNumber,
                                    MeterName = reg.Name,
                                    Totalizer = productValue.Item1 ?? 0M,
                                    CanChange = hasError,
                                    Error = hasError,
                                    LastProduct = reg.CurrentProduct
                                });

                                //for missing registers
                                tmpErrorRegHold = (int)reg.RegisterNumber + 1;

                                // Each answer is audited. Only the last answer in the pass decides
                                // whether the loop runs again.
                                if (foundMeterError)
                                {
                                    retryTotalizers = await userPrompts.ConfirmAsync(
                                        AppResources.TotalizerPage_FetchErrorConfirmText, AppResources.Global_Warning,
                                        AppResources.Global_Yes, AppResources.Global_No);
                                    database.CreateAuditRecord(
                                        $"Driver responded '{(retryTotalizers ? "Yes" : "No")}' when asked to retry getting the totalizers on truck {appSettings.TruckName} for trip {appSettings.TripCode}",
                                        AppConstants.g_AUDITTYPE_DRIVER_RESPONSE, Audit.LogLevel.Info, appSettings.TripRefId, "Trip");
                                }
                            }

                            // Adds at most one trailing MISSING row, for the next number after the
                            // last register read, and only when it is below the expected count and
                            // below 250. For example, expecting 4 and reading 1 and 2 adds a row
                            // for 3 only.
                            if (tmpErrorRegHold < _baseMeterCount && tmpErrorRegHold < 250)
                            {
                                updatedTotalizers.Add(new TotalizerViewModel()
                                {
                                    MeterId = tmpErrorRegHold,
                                    MeterName = AppResources.TotalizersPage_Missing.ToUpper(),
                                    Totalizer = 0M,
                                    CanChange = true,
                                    Error = false,
                                    LastProduct = AppResources.Global_Unspecified
                                });
                            }

                            // Setting Registers resizes the already cleared old collection through
                            // MeterCount. The next line then replaces it with the rows built in
                            // this pass, so this order decides what the page shows.
                            Registers = serialRegisters;
                            Totalizers = updatedTotalizers;
                        }
                        //nothing found, assign all to error
                        else
                        {
                            // With no registers found, the pass counts as failed, the connection
                            // is always closed afterwards, and placeholders are rebuilt from
                            // MeterCount. For example, MeterCount 3 gives zero rows 1 to 3, since
                            // FoundRegisterCount is now 0.
                            foundMeterError = true;
                            var retryAlert = await userPrompts.ConfirmAsync(
                                AppResources.TotalizersPage_NoTotalizersErrorConfirmText, AppResources.Global_Warning,
                                AppResources.Global_Yes, AppResources.Global_No);
                            retryTotalizers = retryAlert;
                            database.CreateAuditRecord(
                                $"Driver responded '{(retryTotalizers ? "Yes" : "No")}' when asked to retry getting the totalizers on truck {appSettings.TruckName} for trip {appSettings.TripCode} because none were identified",
                                AppConstants.g_AUDITTYPE_DRIVER_RESPONSE, Audit.LogLevel.Info, appSettings.TripRefId, "Trip");

                            disconnect = true;
                            HandleMeterSliderValueChanged(MeterCount);
                        }

                        updatedTotalizers = null;

                    } while ((!readTotalizers || foundMeterError) && retryTotalizers);

                    // GetShowMeterInput passes false, so that path disconnects only when no
                    // registers were found.
                    if (disconnect)
                    {
                        await meterService.Disconnect(() => Task.FromResult<object>(null), arg => Task.FromResult(false));
                    }

                    //Did the number of valid meters not match what was expected?
                    if (serialRegisters.Count < _baseMeterCount)
                    {
                        //If so, don't let the user proceed with invalid data
                        await userDialogs.AlertAsync(
                            string.Format(AppResources.TotalizersPage_MeterCountMismatchErrorAlertTextFormat.UnescapeFormattingCharacters(),serialRegisters.Count, _baseMeterCount), 
                            AppResources.TotalizersPage_MeterCountMismatchAlertTitle);
                        foundMeterError = true;
                    }

                    //Done only when totalizers were read and none of them had an error
                    return readTotalizers && !foundMeterError;
                }
                
                return false;
            }
            catch (InvalidOperationException)
            {
                throw;
            }
            catch (Exception)
            {
                // Any other failure restores placeholder rows for the current MeterCount, closes
                // the meter connection and reports no data.
                HandleMeterSliderValueChanged(MeterCount);
                await meterService.Disconnect(() => Task.FromResult<object>(null), arg => Task.FromResult(false));
                return false;
            }
        }

        /// <summary>
        /// Returns true when the page should stay open for the driver and false when OnNavigatedTo
        /// may move on by itself.
        /// </summary>
        public async Task<bool> GetShowMeterInput()
        {
            if (IsMeteredVehicle)
            {
                var hasData = false;

                if (HasDigitalMeters)
                {
                    try
                    {
                        hasData = await GetMeterTotalizers(false);
                    }
                    catch (InvalidOperationException)
                    {
                        // A WiFi mismatch sends the driver back to the previous page. Returning
                        // true stops OnNavigatedTo from also navigating forward.
                        await navigationService.GoBackAsync(originalParams); //move back if metered vehicle
                        return true;
                    }
                    catch (Exception e)
                    {
                        database.SaveLog(new Log(Log.LogLevel.Error, e.ToString()));
                        await userPrompts.AlertAsync(AppResources.TotalizersPage_FetchErrorAlertText,
                            AppResources.Global_Error);
                        return true;
                    }

                    // Hybrid vehicles stay on the page even after a good digital read, so the
                    // mechanical meters can be entered.
                    if (hasData && !IsHybridMeteredVehicle)
                    {
                        return false;
                    }

                    return true;
                }

                // Metered vehicles without digital meters stay for manual entry unless there are
                // no meters at all.
                if (MeterCount == 0)
                {
                    return false;
                }

                return true;
            }

            return false;
        }

        public bool PostTripTotalizersAreNonZero()
        {
            // Null values count as zero. An empty collection passes, because All is true when
            // there are no items.
            return Totalizers.All(t => (t.Totalizer ?? 0M) > 0M);
        }

        /// <summary>
        /// Lists each meter from 1 to the trip's register count whose post-trip value minus its
        /// pre-trip value falls outside zero to the region threshold. Returns whether any did.
        /// </summary>
        public bool PostTripTotalizersAreOutOfWhack(out List<Tuple<int, decimal>> registers)
        {            
            registers = new List<Tuple<int, decimal>>();

            for (var i = 1; i <= Trip.RegisterCount; ++i)
            {
                // A missing pre-trip value counts as zero.
                var pretrip = Convert.ToDecimal(Trip.GetPreTripTotalizerValue(i) ?? 0);
                // Falls back to the row for meter 250 when no row has this meter's number.
                // SingleOrDefault throws if two rows share a MeterId.
                var postTrip = Totalizers.SingleOrDefault(t => t.MeterId == i) ??
                               Totalizers.SingleOrDefault(t => t.MeterId == 250);
                var diff = (postTrip?.Totalizer ?? 0M) - pretrip;
                // The limit depends on whether the device's current region uses the metric system:
                // 400000 if so, otherwise 100000.
                var threshold = RegionInfo.CurrentRegion.IsMetric ? 400000 : 100000;

                // A difference of exactly 0 or exactly the threshold passes. A missing post-trip
                // row counts as 0, so a meter with pre-trip 5,000 is listed with -5,000.
                if (diff <= threshold && (diff >= 0)) continue;

                registers.Add(new Tuple<int, decimal>(i, diff));
            }

            return registers.Any();
        }

        /// <summary>
        /// Nothing is released here. The meter connection is closed only inside GetMeterTotalizers.
        /// </summary>
        public override void Dispose()
        {

        }
        #endregion //Methods
    }
}
