/*
 * Collects the pre-trip meter totalizer readings for a metered vehicle and decides whether the
 * driver may move on to the pre-trip summary page. InitializeAsync reads the navigation
 * parameters, resolves the vehicle, loads the incomplete-totalizer preference and the previous
 * readings, and seeds placeholder rows through the MeterCount setter. OnNavigatedTo then calls
 * GetShowMeterInput, which reads digital meters through GetMeterTotalizers and skips the page by
 * calling HandleNextButtonCommand when the reads succeed on a non-hybrid vehicle. Every forward
 * navigation passes through CanNavigateAsync, where each check follows the tri-state preference:
 * No blocks, Ask requires a confirmation, and Yes requires a confirmation plus a validated PIN.
 * All of these methods share the Totalizers collection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using obbeRa.Components.Extensions;
using obbeRa.Extensions;
using obbeRa.Models.DataModel;
using static obbeRa.Models.DataModel.Audit;
using obbeRa.Models.DTO;
using obbeRa.Resources;
using obbeRa.Services;
using obbeRa.Services.Interfaces;
using MeterService;
using MeterService.Models;
using MeterService.Models.ViewModels;
using Prism.Commands;
using Prism.Common;
using Prism.Navigation;
using Log = obbeRa.Models.DataModel.Log;

namespace obbeRa.ViewModels
{
    public class PretripTotalizersPageViewModel : ViewModelBase, IConfirmNavigationAsync
    {
        /// <summary>
        /// The vehicle's configured register count, captured once in InitializeAsync. It is the
        /// lowest value the meter slider accepts, the threshold for the register-count mismatch
        /// alert, and the source of the mock meter count.
        /// </summary>
        private int _baseMeterCount;
        private bool _useAllProducts;
        /// <summary>
        /// Re-entrancy guard for the meter slider. HandleMeterSliderValueChanged closes it while it
        /// writes MeterCount itself, so the MeterCount setter does not call the handler again.
        /// </summary>
        private bool _canChangeMeterCount = true;

        private bool _hasDigitalMeters;
        private bool _isMeteredVehicle;
        private bool _isHybridMeteredVehicle;
        private int _foundRegisterCount;
        private int _meterCount;
        /// <summary>
        /// Starts as Ask until InitializeAsync loads the stored preference. It selects the branch
        /// taken in every switch in CanNavigateAsync.
        /// </summary>
        private TriStateSettingsPreferences _canProceedWithIncompleteTotalizers = TriStateSettingsPreferences.Ask;

        private OrgAsset _vehicle;
        private Guid _vehicleRefid = Guid.Empty;

        /// <summary>
        /// Kept from InitializeAsync so that it can be forwarded to the summary page, passed back
        /// on back navigation, and read for the tripRefId and tripCode values written into audit
        /// records.
        /// </summary>
        private INavigationParameters originalParams;

        private ObservableCollection<TotalizerViewModel> _totalizers;
        private List<RegisterInfo> _registers;

        /// <summary>
        /// Previous readings returned by the API for this vehicle. They supply LastProduct labels
        /// and the baseline for the order-of-magnitude check in CanNavigateAsync.
        /// </summary>
        private List<TotalizerDTO> _lastTotalizers = new List<TotalizerDTO>();

        private readonly INavigationService navigationService;
        private readonly IDeliveryDb database;
        private readonly IUserDialogs userDialogs;
        private readonly IMeterHelpers meterHelpers;
        private readonly IMeterService meterService;
        private readonly IPODHelpers pODHelpers;
        private readonly IInstrumentation instrumentation;
        private readonly ISolneRenAPI solneRenApi;

        public PretripTotalizersPageViewModel(INavigationService navigationService, IDeliveryDb database, IUserPrompts userPrompts, IUserDialogs userDialogs, IMeterHelpers meterHelpers, IMeterService meterService, IPODHelpers pODHelpers, IInstrumentation instrumentation, ISolneRenAPI solneRenApi)
        {
            this.instrumentation = instrumentation;
            this.solneRenApi = solneRenApi;
            this.pODHelpers = pODHelpers;
            this.meterService = meterService;
            this.meterHelpers = meterHelpers;
            this.userDialogs = userDialogs;
            this.userPrompts = userPrompts;
            this.database = database;
            this.navigationService = navigationService;


            // GetMeterTotalizers rethrows InvalidOperationException after the WiFi mismatch alert,
            // so that case ends in a generic error alert here. ObservesProperty re-evaluates
            // CanExecute only when IsMeteredVehicle changes, not when meter connection support
            // changes.
            RefreshTotalizersCommand = new DelegateCommand(async () =>
            {
                try
                {
                    await GetMeterTotalizers();
                }
                catch (InvalidOperationException)
                {
                    await userDialogs.AlertAsync(AppResources.TotalizersPage_TotalizerErrorAlertText, AppResources.Global_Error);
                }
            }, () => IsMeteredVehicle && meterHelpers.IsMeterConnectionSupported()).ObservesProperty(() => IsMeteredVehicle);

            // Navigating forward from here still has to pass the checks in CanNavigateAsync.
            NextButtonCommand = new DelegateCommand(async () => { await HandleNextButtonCommand(); });
            BackButtonCommand = new DelegateCommand(async () => { await navigationService.GoBackAsync(originalParams); });
        }

        /// <summary>
        /// The steps run in a fixed order: IsMeteredVehicle and the vehicle must be set before the
        /// meter flags, and _lastTotalizers must be loaded before MeterCount is set, because
        /// setting it creates rows whose LastProduct comes from those readings.
        /// </summary>
        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);

            originalParams = parameters;
            IsMeteredVehicle = originalParams.GetValue<bool>(AppConstants.NavParamKey_isMetered);
            // Resolves the metered asset from the vehicle and trailer navigation values. Later
            // steps read its register count, calibration flag, refid and SSID.
            _vehicle = meterHelpers.CoalesceMeteredVehicleForTrip(parameters.GetValue<string>(AppConstants.NavParamKey_vehicle), parameters.GetValue<string>(AppConstants.NavParamKey_trailer));
            HasDigitalMeters = meterHelpers.GetHasDigitalMeters(IsMeteredVehicle);
            IsHybridMeteredVehicle = meterHelpers.GetHasMechanicalMeters(_vehicle.AssetRefId);
            Totalizers = new ObservableCollection<TotalizerViewModel>();
            // The value stored under this key decides, in CanNavigateAsync, whether an incomplete
            // or suspicious reading is blocked, confirmed, or confirmed and PIN-checked.
            _canProceedWithIncompleteTotalizers = database.GetPreferenceValue<TriStateSettingsPreferences>(AppConstants.g_ALLOW_INCOMPLETE_PREPOSTTRIP_TOTALIZER_VALUES_PREFERENCE_KEY, AppConstants.g_ALLOW_INCOMPLETE_PREPOSTTRIP_TOTALIZER_VALUES_DEFAULT_VALUE);

            _vehicleRefid = _vehicle?.AssetRefId ?? Guid.Empty;
            // Stores the configured register count in the mock meter controller's preferences, so
            // that a mock meter service reports the same number of meters as the vehicle.
            Xamarin.Essentials.Preferences.Set(MockMeterService.Helpers.Settings.MockMeterCountKey, _vehicle?.RegisterCount ?? 0, "MockMeterController");

            _lastTotalizers = await solneRenApi.GetLastTotalizerReadings(_vehicleRefid);

            // Setting MeterCount fires the slider handler when the value changes. For example,
            // with RegisterCount 3 and an empty Totalizers, the handler adds rows with MeterId 1,
            // 2 and 3 and a totalizer of 0. With RegisterCount 0 the value does not change, so no
            // rows are added.
            _baseMeterCount = _vehicle?.RegisterCount ?? 0;
            FoundRegisterCount = _baseMeterCount;
            MeterCount = FoundRegisterCount;

            // Passed to every GetTotalizerValue call in GetMeterTotalizers.
            _useAllProducts = _vehicle?.UseAllCalibrations ?? false;
        }

        /// <summary>
        /// Back navigation returns to the rows already on screen without reading the meters again.
        /// On any other arrival, a false result from GetShowMeterInput sends the driver straight on
        /// through HandleNextButtonCommand.
        /// </summary>
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            if (parameters.GetNavigationMode() != NavigationMode.Back)
            {
                var showInput = await GetShowMeterInput();
                if (!showInput)
                {
                    await HandleNextButtonCommand();
                }
            }
        }

        /// <summary>
        /// Prism calls this before leaving the page, and returning false keeps the driver here.
        /// Going back is always allowed. Moving forward must pass these checks in order: no rows on
        /// a metered vehicle, zero readings, fewer rows than configured registers, manual entries
        /// on digital meters, and manual values far from the previous readings.
        /// </summary>
        public async Task<bool> CanNavigateAsync(INavigationParameters parameters)
        {
            if (parameters.GetNavigationMode() == NavigationMode.Back) return true;
            // A metered vehicle with no totalizer rows at all. Under Ask the driver only confirms.
            // Under Yes the driver also has to enter a PIN. Every answer is written as an audit
            // record against the trip.
            if (IsMeteredVehicle && Totalizers.Count == 0)
            {
                var result = false;
                switch (_canProceedWithIncompleteTotalizers)
                {
                    // Only a Yes answer lets the checks continue. A No answer keeps the driver on
                    // the page.
                    case TriStateSettingsPreferences.Ask:
                        result = await userPrompts.ConfirmAsync(AppResources.PretripTotalizersPage_MeteredVehicleNoRegistersConfirmText.UnescapeFormattingCharacters(),
                            AppResources.PretripTotalizersPage_NoMetersConfirmTitle, AppResources.Global_Yes, AppResources.Global_No);
                        database.CreateAuditRecord("Driver responded '" + (result ? "Yes" : "No") + "' when asked to confirm that there are no totalizers on truck '" + _vehicle.AssetID + "'",
                            AppConstants.g_AUDITTYPE_DRIVER_RESPONSE, LogLevel.Info, (Guid) originalParams["tripRefId"], "Trip");

                        if (!result)
                        {
                            return false;
                        }

                        break;
                    // The Yes preference asks the same question as Ask, then adds a PIN step.
                    case TriStateSettingsPreferences.Yes:
                        result = await userPrompts.ConfirmAsync(AppResources.PretripTotalizersPage_MeteredVehicleNoRegistersConfirmText.UnescapeFormattingCharacters(),
                            AppResources.PretripTotalizersPage_NoMetersConfirmTitle, AppResources.Global_Yes, AppResources.Global_No);
                        database.CreateAuditRecord("Driver responded '" + (result ? "Yes" : "No") + "' when asked to confirm that there are no totalizers on truck '" + _vehicle.AssetID + "'",
                            AppConstants.g_AUDITTYPE_DRIVER_RESPONSE, LogLevel.Info, (Guid) originalParams["tripRefId"], "Trip");

                        if (!result)
                        {
                            return false;
                        }

                        var noMetersPromptResult = await userPrompts.PromptAsync(AppResources.PretripTotalizersPage_eMeterNoTotalizersPINPromptText,
                            AppResources.Global_EnterPIN, AppResources.Global_EnterPIN, AppResources.Global_Cancel, AppResources.Global_PinNumber);
                        // Cancelling the PIN prompt blocks navigation, just as a No answer does.
                        if (!noMetersPromptResult.Ok)
                        {
                            return false;
                        }

                        var noMetersPIN = noMetersPromptResult.Text.Trim();
                        using (var loading = userDialogs.Loading($"{AppResources.Global_CheckingPinPrompt}...", null, null, true))
                        {
                            // An empty PIN is rejected without calling the validator. Otherwise
                            // IsResetPINValid checks it under the "pretrip-totalizers" context
                            // while the loading dialog is shown.
                            if (string.IsNullOrEmpty(noMetersPIN) || !await pODHelpers.IsResetPINValid(noMetersPIN, "pretrip-totalizers"))
                            {
                                await userPrompts.AlertAsync(AppResources.Global_GenericInvalidPinMessage, AppResources.Global_InvalidPIN);
                                loading.Hide();
                                return false;
                            }

                            loading.Hide();
                        }

                        break;
                    case TriStateSettingsPreferences.No: // failure case, can't proceed without answering yes
                        await userPrompts.AlertAsync(AppResources.PretripTotalizersPage_eMetersNoMetersAlertText, AppResources.Global_Warning, AppResources.Global_Ok);
                        return false;
                }
            }

            // Runs only when at least one row exists, because the empty case was handled above.
            // PreTripTotalizersAreNonZero is false when any row is null or not greater than zero.
            if (IsMeteredVehicle && Totalizers.Any() && !PreTripTotalizersAreNonZero())
            {
                var result = false;
                switch (_canProceedWithIncompleteTotalizers)
                {
                    // Under No, a zero reading can't be accepted, so the driver is warned and kept
                    // on the page.
                    case TriStateSettingsPreferences.No:
                        await userPrompts.AlertAsync(AppResources.PretripTotalizersPage_eMetersTotalizerWithZeroGallonsAlertText, AppResources.Global_Warning, AppResources.Global_Ok);
                        return false;
                    case TriStateSettingsPreferences.Ask:
                        result = await userPrompts.ConfirmAsync(AppResources.PretripTotalizersPage_ZeroTotalizerConfirmText.UnescapeFormattingCharacters(), AppResources.Global_Confirm, AppResources.Global_Yes, AppResources.Global_No);
                        database.CreateAuditRecord("Driver responded '" + (result ? "Yes" : "No") + "' at the beginning of the trip when asked to confirm that there are some totalizers with a value of zero on truck '" + _vehicle.AssetID + "'",
                            AppConstants.g_AUDITTYPE_DRIVER_RESPONSE, LogLevel.Info, (Guid) originalParams["tripRefId"], "Trip");

                        if (!result)
                        {
                            return false;
                        }

                        break;
                    // As with Ask, but after a Yes answer a PIN must also validate before the
                    // checks continue.
                    case TriStateSettingsPreferences.Yes:
                        result = await userPrompts.ConfirmAsync(AppResources.PretripTotalizersPage_ZeroTotalizerConfirmText.UnescapeFormattingCharacters(), AppResources.Global_Confirm, AppResources.Global_Yes, AppResources.Global_No);
                        database.CreateAuditRecord("Driver responded '" + (result ? "Yes" : "No") + "' at the beginning of the trip when asked to confirm that there are some totalizers with a value of zero on truck '" + _vehicle.AssetID + "'",
                            AppConstants.g_AUDITTYPE_DRIVER_RESPONSE, LogLevel.Info, (Guid) originalParams["tripRefId"], "Trip");

                        if (!result)
                        {
                            return false;
                        }

                        var promptznResult = await userPrompts.PromptAsync(AppResources.PretripTotalizersPage_eMetersZeroGallonsPINPromptText,
                            AppResources.Global_EnterPIN, AppResources.Global_EnterPIN, AppResources.Global_Cancel, AppResources.Global_PinNumber);
                        if (!promptznResult.Ok)
                        {
                            return false;
                        }

                        var enteredPIN4 = promptznResult.Text.Trim();
                        using (var loading = userDialogs.Loading($"{AppResources.Global_CheckingPinPrompt}...", null, null, true))
                        {
                            if (string.IsNullOrEmpty(enteredPIN4) || !await pODHelpers.IsResetPINValid(enteredPIN4, "pretrip-totalizers"))
                            {
                                await userPrompts.AlertAsync(AppResources.Global_GenericInvalidPinMessage, AppResources.Global_InvalidPIN);
                                loading.Hide();
                                return false;
                            }

                            loading.Hide();
                        }

                        break;
                }
            }

            // This check does not depend on IsMeteredVehicle. For example, RegisterCount 4 with 3
            // rows triggers it. An empty collection that was just accepted above also triggers it
            // again whenever RegisterCount is above 0.
            if (Totalizers.Count < _vehicle.RegisterCount)
            {
                var result = false;
                switch (_canProceedWithIncompleteTotalizers)
                {
                    case TriStateSettingsPreferences.No:
                        await userPrompts.AlertAsync(AppResources.PretripTotalizersPage_eMeterTotalizerCountMismatchAlertText, AppResources.Global_Warning, AppResources.Global_Ok);
                        return false;
                    case TriStateSettingsPreferences.Ask:
                        result = await userPrompts.ConfirmAsync(AppResources.PretripTotalizersPage_eMeterTotalizerCountMismatchConfirmText.UnescapeFormattingCharacters(),
                            AppResources.Global_Confirm, AppResources.Global_Yes, AppResources.Global_No);
                        // The audit text records both counts, such as 3 rows against 4 configured
                        // registers.
                        database.CreateAuditRecord("Driver responded '" + (result ? "Yes" : "No") + "' when asked to confirm that there are only " + Totalizers.Count + " on truck '" + _vehicle.AssetID + "' when it's configured for " + _vehicle.RegisterCount + " registers",
                            AppConstants.g_AUDITTYPE_DRIVER_RESPONSE, LogLevel.Info, (Guid) originalParams["tripRefId"], "Trip");

                        if (!result)
                        {
                            return false;
                        }

                        break;
                    case TriStateSettingsPreferences.Yes:
                        result = await userPrompts.ConfirmAsync(AppResources.PretripTotalizersPage_eMeterTotalizerCountMismatchConfirmText.UnescapeFormattingCharacters(),
                            AppResources.Global_Confirm, AppResources.Global_Yes, AppResources.Global_No);
                        database.CreateAuditRecord("Driver responded '" + (result ? "Yes" : "No") + "' when asked to confirm that there are only " + Totalizers.Count + " on truck '" + _vehicle.AssetID + "' when it's configured for " + _vehicle.RegisterCount + " registers",
                            AppConstants.g_AUDITTYPE_DRIVER_RESPONSE, LogLevel.Info, (Guid) originalParams["tripRefId"], "Trip");

                        if (!result)
                        {
                            return false;
                        }

                        var promptResult = await userPrompts.PromptAsync(AppResources.PretripTotalizersPage_eMeterTotalizerCountMismatchPINPromptText,
                            AppResources.Global_EnterPIN, AppResources.Global_EnterPIN, AppResources.Global_Cancel, AppResources.Global_PinNumber);
                        if (!promptResult.Ok)
                        {
                            return false;
                        }

                        var enteredPIN = promptResult.Text.Trim();
                        using (var loading = userDialogs.Loading($"{AppResources.Global_CheckingPinPrompt}...", null, null, true))
                        {
                            if (string.IsNullOrEmpty(enteredPIN) || !await pODHelpers.IsResetPINValid(enteredPIN, "pretrip-totalizers"))
                            {
                                await userPrompts.AlertAsync(AppResources.Global_GenericInvalidPinMessage, AppResources.Global_InvalidPIN);
                                loading.Hide();
                                return false;
                            }

                            loading.Hide();
                        }

                        break;
                }
            }

            // When every row came straight from the meter without an error, navigation is allowed.
            // The manual-entry and previous-value checks are then skipped.
            if (Totalizers.All(t => !t.ManuallyEntered && !t.Error))
            {
                return true;
            }

            // Only vehicles with digital and no mechanical meters are questioned about manual
            // entries. A row marked Error but not ManuallyEntered does not raise this prompt.
            if (HasDigitalMeters && !IsHybridMeteredVehicle)
            {
                var promptNeeded = Totalizers.Any(t => t.ManuallyEntered);
                if (promptNeeded)
                {
                    switch (_canProceedWithIncompleteTotalizers)
                    {
                        // Under No, manual entries on a digital-only vehicle block the trip start.
                        case TriStateSettingsPreferences.No:
                            await userPrompts.AlertAsync(AppResources.PretripTotalizersPage_eMeterManualEntriesAlertText, AppResources.Global_Warning, AppResources.Global_Ok);
                            return false;
                        case TriStateSettingsPreferences.Yes:
                            var result = await userPrompts.ConfirmAsync(AppResources.PretripTotalizersPage_eMeterManualEntriesConfirmText.UnescapeFormattingCharacters(),
                                AppResources.Global_Confirm, AppResources.Global_Yes, AppResources.Global_No);
                            database.CreateAuditRecord("Driver responded '" + (result ? "Yes" : "No") + "' before trip started when asked to confirm that some of the totalizers on truck '" + _vehicle.AssetID + "' were entered manually",
                                AppConstants.g_AUDITTYPE_DRIVER_RESPONSE, LogLevel.Info, (Guid) originalParams["tripRefId"], "Trip");

                            if (!result)
                            {
                                return false;
                            }

                            var promptResult = await userPrompts.PromptAsync(AppResources.PretripTotalizersPage_eMeterManualEntriesPINPromptText,
                                AppResources.Global_EnterPIN, AppResources.Global_EnterPIN, AppResources.Global_Cancel, AppResources.Global_PinNumber);
                            if (!promptResult.Ok)
                            {
                                return false;
                            }

                            var enteredPIN = promptResult.Text.Trim();
                            using (var loading = userDialogs.Loading($"{AppResources.Global_CheckingPinPrompt}...", null, null, true))
                            {
                                if (string.IsNullOrEmpty(enteredPIN) || !await pODHelpers.IsResetPINValid(enteredPIN, "pretrip-totalizers"))
                                {
                                    await userPrompts.AlertAsync(AppResources.Global_GenericInvalidPinMessage, AppResources.Global_InvalidPIN);
                                    loading.Hide();
                                    return false;
                                }

                                loading.Hide();
                            }

                            break;
                        // Ask only confirms and audits, with no PIN step, unlike the Yes branch
                        // above.
                        case TriStateSettingsPreferences.Ask:
                            result = await userPrompts.ConfirmAsync(AppResources.PretripTotalizersPage_eMeterManualEntriesConfirmText.UnescapeFormattingCharacters(),
                                AppResources.Global_Confirm, AppResources.Global_Yes, AppResources.Global_No);
                            database.CreateAuditRecord("Driver responded '" + (result ? "Yes" : "No") + "' before trip started when asked to confirm that some of the totalizers on truck '" + _vehicle.AssetID + "' were entered manually",
                                AppConstants.g_AUDITTYPE_DRIVER_RESPONSE, LogLevel.Info, (Guid) originalParams["tripRefId"], "Trip");

                            if (!result)
                            {
                                return false;
                            }

                            break;
                    }
                }
            }

            // Without previous readings there is nothing to compare against, so navigation is
            // allowed.
            if (!_lastTotalizers.Any())
            {
                return true;
            }

            // Only manually entered rows are compared. Each one is matched by register number, and
            // SingleOrDefault throws if two previous readings share the same register number.
            bool allConfirmed = true;

            foreach (var tot in Totalizers)
            {
                if (!tot.ManuallyEntered)
                {
                    continue;
                }

                var prevTot = _lastTotalizers.SingleOrDefault(t => t.registerNumber == tot.MeterId);
                if (prevTot == null)
                {
                    continue;
                }

                // A zero result from OrderOfMagnitudeDifference counts as consistent with the
                // previous reading. Any other result asks the driver to confirm the entered value.
                if (prevTot.totalizer.OrderOfMagnitudeDifference(tot.Totalizer.GetValueOrDefault()) == 0)
                {
                    continue;
                }

                var result = await userDialogs.ConfirmAsync(string.Format(AppResources.PretripTotalizersPage_TotalizerMismatchConfirmTextFormat.UnescapeFormattingCharacters(), tot.MeterId, tot.Totalizer.GetValueOrDefault(), prevTot.totalizer),
                    AppResources.PretripTotalizersPage_TotalizerMismatchConfirmTitle, AppResources.Global_Yes, AppResources.Global_No);

                database.CreateAuditRecord($"Driver responded '{(result ? "Yes" : "No")}' when asked if mismatched totalizer value for register {prevTot.registerNumber} on truck {_vehicle.AssetID} for trip {originalParams[AppConstants.NavParamKey_tripCode]} is correct: current={tot.Totalizer.GetValueOrDefault():F1}; previous={prevTot.totalizer:F1}",
                        AppConstants.g_AUDITTYPE_DRIVER_RESPONSE, LogLevel.Info, (Guid) originalParams["tripRefId"], "Trip");

                // Every mismatched row is still asked about after a No answer, but a single No
                // makes the method return false.
                allConfirmed &= result;

                // A confirmed mismatch also gets a Warning-level TOTALIZER_VALIDATION audit
                // record, which holds the current and previous values to one decimal place.
                if (result)
                {
                    database.CreateAuditRecord($"The Totalizer entered for meter {tot.MeterId} on truck {originalParams[AppConstants.NavParamKey_primaryVehicle]} for trip {originalParams[AppConstants.NavParamKey_tripCode]}" +
                                               $" is different from the previous totalizer for meter {tot.MeterId} on this truck: current={tot.Totalizer.GetValueOrDefault():F1}; previous={prevTot.totalizer:F1}",
                            "TOTALIZER_VALIDATION", LogLevel.Warning, new Guid(originalParams["tripRefId"].ToString()), "Trip");
                }
            }

            return allConfirmed;
        }

        public DelegateCommand BackButtonCommand { get; private set; }
        public DelegateCommand NextButtonCommand { get; private set; }
        public DelegateCommand RefreshTotalizersCommand { get; private set; }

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

        /// <summary>
        /// The change callback calls the slider handler only while the guard is open. When the
        /// handler itself resets MeterCount, the guard is closed, so the callback does not recurse.
        /// </summary>
        public int MeterCount
        {
            get => _meterCount;
            set => SetProperty(ref _meterCount, value, () =>
                {
                    if (_canChangeMeterCount)
                    {
                        HandleMeterSliderValueChanged(_meterCount);
                    }
                },
                nameof(MeterCount));
        }

        public ObservableCollection<TotalizerViewModel> Totalizers
        {
            get => _totalizers;
            set => SetProperty(ref _totalizers, value);
        }

        /// <summary>
        /// Assigning the list copies its count into MeterCount, and that can run the slider handler
        /// against the current Totalizers collection.
        /// </summary>
        public List<RegisterInfo> Registers
        {
            get => _registers;
            set => SetProperty(ref _registers, value, () => { MeterCount = _registers.Count; });
        }


        /// <summary>
        /// Rebuilds the parameters from originalParams without the totalizer and digital-meter
        /// keys, then adds the current rows and flag, so each key appears once with the up-to-date
        /// value. The rows are copied into a List before they are passed on.
        /// </summary>
        private async Task HandleNextButtonCommand()
        {
            var navParams = new NavigationParameters();
            foreach (var i in originalParams.Keys)
            {
                if (i != AppConstants.NavParamKey_totalizers && i != AppConstants.NavParamKey_hasDigitalMeters)
                {
                    navParams.Add(i, originalParams[i]);
                }
            }

            navParams.Add(AppConstants.NavParamKey_totalizers, Totalizers.ToList());
            navParams.Add(AppConstants.NavParamKey_hasDigitalMeters, HasDigitalMeters);

            var result = await navigationService.NavigateAsync(AppConstants.NavPageKey_PretripSummaryPage, navParams, false, true);

            // A failure whose message starts with "IConfirm" is not reported to the driver. Any
            // other failure is logged and shown in a navigation error alert.
            if (!result.Success && !result.Exception.Message.StartsWith("IConfirm"))
            {
                instrumentation.Verbose($"Could not reach the pre-trip summary page: {result.Exception}");
                await userPrompts.AlertAsync(string.Format(AppResources.Global_GenericNavigationErrorFormat, "pre-trip summary page", result.Exception.Message));
            }
        }

        /// <summary>
        /// The slider can add or remove rows, but it can never go below FoundRegisterCount. For
        /// example, with 3 found registers, moving from 3 to 5 adds MeterId 4 and 5 with a
        /// totalizer of 0, moving from 5 to 4 removes the last row, and moving to 2 snaps the
        /// slider back to 3.
        /// </summary>
        public void HandleMeterSliderValueChanged(int args)
        {
            if (_canChangeMeterCount)
            {
                _canChangeMeterCount = false;
                var oldCount = FoundRegisterCount;
                if (args >= oldCount)
                {
                    var newCount = args;

                    var items = Totalizers.Count;
                    if (newCount != items)
                    {
                        if (newCount < items)
                        {
                            // Rows are removed from the end, so the lower meter numbers keep their
                            // readings.
                            for (var i = items - 1; i > newCount - 1; i--)
                            {
                                Totalizers.RemoveAt(i);
                            }
                        }
                        else
                        {
                            // New rows are numbered from the current count plus 1. Their
                            // LastProduct comes from the previous reading for that register, or
                            // Unspecified when there is none.
                            for (var i = items; i < newCount; i++)
                            {
                                Totalizers.Add(new TotalizerViewModel
                                {
                                    MeterId = i + 1,
                                    MeterName = $"{i + 1}",
                                    Totalizer = 0M,
                                    LastProduct = _lastTotalizers.FirstOrDefault(t => t.registerNumber == i + 1)?.lastProduct ?? AppResources.Global_Unspecified
                                });
                            }
                        }
                    }
                }
                else
                {
                    FoundRegisterCount = oldCount;
                    // The guard is closed here, so this write only moves the bound slider back and
                    // does not run the handler again.
                    MeterCount = FoundRegisterCount;
                }

                // The guard is reopened on every path that entered it, so later slider moves are
                // handled again.
                _canChangeMeterCount = true;
            }
        }

        /// <summary>
        /// Reads every register over the meter connection and rebuilds Totalizers. It returns true
        /// only when readings were obtained with no errors and no register shortfall. A non-metered
        /// vehicle returns false at once. A metered vehicle with the null meter service returns
        /// true without reading anything.
        /// </summary>
        public async Task<bool> GetMeterTotalizers(bool disconnect = true)
        {
            if (meterService is NullMeterService || !_isMeteredVehicle)
            {
                return _isMeteredVehicle;
            }

            var gotTotalizers = false;
            var hasError = false;
            var retry = true;

            try
            {
                // A WiFi mismatch alerts the driver and throws InvalidOperationException. The
                // catch below rethrows it so that callers can react, while every other exception
                // becomes a false result.
                var wifiConfigCorrect = meterHelpers.ConfirmWiFiConfiguration(_vehicle);
                if (!wifiConfigCorrect.Item1)
                {
                    await userPrompts.AlertAsync(string.Format(AppResources.PostTripTotalizerPage_WiFiMismatchAlertTextFormat.UnescapeFormattingCharacters(), wifiConfigCorrect.Item2, _vehicle.ObcSsid),
                        AppResources.Global_Warning, AppResources.Global_Ok);
                    throw new InvalidOperationException();
                }

                // A base count of 0 is passed to Connect as null instead of 0.
                var mockCount = (int?) _baseMeterCount;
                if (mockCount.Value == 0)
                {
                    mockCount = null;
                }

                // A failed connection returns false straight away, without the retry loop.
                var connectionResults = await meterHelpers.Connect(null, null, mockCount, true);
                if (!connectionResults.IsConnected)
                {
                    return false;
                }

                List<RegisterInfo> registers;

                // Repeats the whole read while no totalizer was obtained or an error was seen, and
                // only while the driver's latest answer was to retry. The flags are reset at the
                // start of each pass.
                do
                {
                    gotTotalizers = false;
                    hasError = false;
                    retry = true;

                    registers = meterHelpers.GetRegisters();
                    FoundRegisterCount = registers.Count;
                    // The registers are sorted by number so that the gap-filling below can walk
                    // the register numbers in ascending order.
                    registers.Sort((a, b) => a.RegisterNumber.CompareTo(b.RegisterNumber));

                    Totalizers.Clear();

                    var items = new ObservableCollection<TotalizerViewModel>();

                    if (registers.Count > 0)
                    {
                        var i = 1;
                        foreach (var reg in registers)
                        {
                            Tuple<decimal?, bool> val = null;
                            using (var loading = UserDialogs.Instance.Loading($"{AppResources.Global_Working}...", null, null, true))
                            {
                                val = await meterService.GetTotalizerValue(reg.RegisterNumber, _useAllProducts);
                            }

                            gotTotalizers = true;

                            // A register counts as an error when the meter flags it or when its
                            // value is null or zero. Such rows stay editable.
                            var showError = val.Item2 || (val.Item1 ?? 0m).Equals(0m);
                            hasError |= showError;

                            // Register number 250 moves the counter straight to 250, so no MISSING
                            // rows are created for the numbers in between.
                            if (reg.RegisterNumber == 250)
                            {
                                i = 250;
                            }

                            // Fills any gap with editable MISSING rows. For example, registers 1
                            // and 4 give the rows 1, MISSING 2, MISSING 3 and 4.
                            while (i < reg.RegisterNumber)
                            {
                                items.Add(new TotalizerViewModel
                                {
                                    MeterId = i,
                                    MeterName = AppResources.TotalizersPage_Missing.ToUpper(),
                                    Totalizer = 0,
                                    CanChange = true,
                                    Error = false,
                                    LastProduct = AppResources.Global_Unspecified
                                });
                                ++i;
                            }

                            // After the gap loop, i has reached this register's number, so the
                            // previous product is looked up by that number.
                            items.Add(new TotalizerViewModel
                            {
                                MeterId = (int) reg.RegisterNumber,
                                MeterName = reg.Name,
                                Totalizer = val.Item1 ?? 0m,
                                CanChange = showError,
                                Error = showError,
                                LastProduct = _lastTotalizers.FirstOrDefault(t => t.registerNumber == i)?.lastProduct ?? AppResources.Global_Unspecified
                            });
                            i = reg.RegisterNumber;
                            ++i;

                            // hasError is cumulative. Once any register has failed, the driver is
                            // asked about a retry after every later register as well, and the last
                            // answer decides the loop.
                            if (!hasError)
                            {
                                continue;
                            }

                            retry = await userPrompts.ConfirmAsync(AppResources.TotalizerPage_FetchErrorConfirmText, AppResources.Global_Warning, AppResources.Global_Yes, AppResources.Global_No);
                            database.CreateAuditRecord(
                                    $"Driver responded '{(retry ? "Yes" : "No")}' when asked to retry getting the totalizers on truck {_vehicle.AssetID} for trip {originalParams[AppConstants.NavParamKey_tripCode]}",
                                    AppConstants.g_AUDITTYPE_DRIVER_RESPONSE, LogLevel.Info, (Guid) originalParams["tripRefId"], "Trip");
                        }

                        // At most one trailing MISSING row is added. For example, with a base
                        // count of 4 and registers 1 and 2, i is 3, so only MeterId 3 is appended.
                        if (i < _baseMeterCount && i < 250)
                        {
                            items.Add(new TotalizerViewModel
                            {
                                MeterId = i,
                                MeterName = AppResources.TotalizersPage_Missing.ToUpper(),
                                Totalizer = 0,
                                CanChange = true,
                                LastProduct = AppResources.Global_Unspecified
                            });
                        }
                    }
                    else
                    {
                        // When no registers are found, the pass is an error, and the driver
                        // decides whether to read again.
                        hasError = true;
                        retry = await userPrompts.ConfirmAsync(AppResources.PretripTotalizersPage_CantFetchTotalizersErrorAlertText, AppResources.Global_Warning, AppResources.Global_Yes, AppResources.Global_No);
                        database.CreateAuditRecord(
                                $"Driver responded '{(retry ? "Yes" : "No")}' when asked to retry getting the totalizers on truck {_vehicle.AssetID} for trip {originalParams[AppConstants.NavParamKey_tripCode]} because none were identified",
                                AppConstants.g_AUDITTYPE_DRIVER_RESPONSE, LogLevel.Info, (Guid) originalParams["tripRefId"], "Trip");
                    }

                    // Registers is set before Totalizers. The MeterCount change it triggers
                    // therefore acts on the collection cleared above, and then items becomes the
                    // displayed list.
                    Registers = registers;
                    Totalizers = items;
                } while ((!gotTotalizers || hasError) && retry);

                // GetShowMeterInput passes false and keeps the connection open. The refresh
                // command uses the default and disconnects.
                if (disconnect)
                {
                    await meterService.Disconnect(() => Task.FromResult<object>(null), arg => Task.FromResult(false));
                }

                // Finding fewer registers than configured alerts the driver and turns the result
                // into false, even after a clean read.
                if (registers.Count < _baseMeterCount)
                {
                    await userDialogs.AlertAsync(string.Format(AppResources.TotalizersPage_MeterCountMismatchErrorAlertTextFormat.UnescapeFormattingCharacters(), registers.Count, _baseMeterCount),
                        AppResources.TotalizersPage_MeterCountMismatchAlertTitle);
                    hasError = true;
                }

                return gotTotalizers && !hasError;
            }
            catch (InvalidOperationException)
            {
                throw;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns whether the page should stay visible. A false result makes OnNavigatedTo move on
        /// at once. Non-metered vehicles return false, and mechanical-only vehicles always return
        /// true so that the driver can enter the values.
        /// </summary>
        public async Task<bool> GetShowMeterInput()
        {
            if (!IsMeteredVehicle)
            {
                return false;
            }

            var canContinue = false;

            if (HasDigitalMeters)
            {
                try
                {
                    // false keeps the meter connection open after reading.
                    var success = await GetMeterTotalizers(false);
                    canContinue = success;
                }
                catch (InvalidOperationException)
                {
                    // A WiFi mismatch sends the driver back. Returning true stops OnNavigatedTo
                    // from also moving forward.
                    await navigationService.GoBackAsync(originalParams);
                    return true;
                }
                catch (Exception ex)
                {
                    // Any other failure is saved as a debug log and shown to the driver, and the
                    // page stays open for manual entry.
                    database.SaveLog(new Log(Log.LogLevel.Debug, ex.ToString()));
                    await userPrompts.AlertAsync(AppResources.TotalizersPage_FetchErrorAlertText, AppResources.Global_Error, AppResources.Global_Ok);
                    return true;
                }
            }
            else
            {
                return true;
            }

            // Pages are skipped only after a successful digital read on a vehicle without
            // mechanical meters.
            if (canContinue && !IsHybridMeteredVehicle)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// A null reading counts as zero. An empty collection returns true, because All holds for
        /// no elements.
        /// </summary>
        public bool PreTripTotalizersAreNonZero()
        {
            return Totalizers.All(t => (t.Totalizer ?? 0m) > 0m);
        }

        public override void Dispose()
        {
        }
    }
}
