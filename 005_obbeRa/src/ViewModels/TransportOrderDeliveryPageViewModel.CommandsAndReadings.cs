/*
 * Drives the tank-by-tank delivery screen of a transport order: it turns menu picks, BOL choices,
 * camera or scanner barcodes and manual entries into calls to ProcessBarcode and the reset
 * routines, and it holds the stick-reading inputs. Scans pass through the static _isSafeToScan
 * gate, which barcodeProcessed closes and OnBarcodeProcessed reopens. The largest allowed drop is
 * the smallest of tank capacity, BOL quantity and compartment quantity, and it is copied into
 * DropQuantity. Readings are typed as a whole-number string plus a fraction choice, or as a
 * decimal, and are combined by BuildReadingString before GetReadingValueFromString parses them.
 * Warning CS4014 (call not awaited) is turned off for this file.
 */
#pragma warning disable 4014
using BarcodeScanning.Components;
using Prism.Commands;
using Prism.Events;
using Prism.Extensions.Validation;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using obbeRa.ViewModels;
using obbeRa.Components;
using obbeRa.Components.Extensions;
using obbeRa.Events;
using obbeRa.Extensions;
using obbeRa.Models.DataModel;
using obbeRa.Models.ViewModels;
using obbeRa.Resources;
using MeterService;
using Xamarin.Forms;

namespace obbeRa.ViewModels {
    public partial class TransportOrderDeliveryPageViewModel : DeliveryViewModelBase {

        #region Fields 

        private static Stopwatch _repeatScanStopwatch = new Stopwatch();

        /// <summary>
        /// The field is static, so one gate is shared by every instance. A scan is handled only
        /// while it is true.
        /// </summary>
        protected static bool _isSafeToScan = true;

        #endregion

        #region Constructors

        #endregion

        #region Command Handlers

        /// <summary>
        /// The sheet shows distinct display strings. If several BOLs share a string, the first one
        /// with that string is chosen. A result that matches no string leaves BOL null.
        /// </summary>
        private async Task PickBolCommandHandler() {
            var bols = BOLList.Select(b => b.DisplayString).Distinct().ToArray();
            var bol = await userDialogs.ActionSheetAsync(AppResources.Global_ChooseBOL, AppResources.Global_Cancel, null, null, bols);
            var selectedBol = bol;
            if (selectedBol != AppResources.Global_Cancel) {
                var bolStr = BOLList.FirstOrDefault(b => b.DisplayString == selectedBol);
                BOL = bolStr;
                // The fill limit depends on the BOL, so it is recomputed once a compartment is
                // selected. Until then the compartment limit is not in play.
                if(Compartment != null) {
                    CalculateMaxAssetFillInfo();
                    SetMaxFillValidation();
                }
            }
        }

        /// <summary>
        /// Save is always offered. Every other entry appears only while the delivery can be edited,
        /// and each has its own further condition.
        /// </summary>
        private void MenuCommandHandler() {
            var config = new ActionSheetConfig { Title = AppResources.Global_Menu };
            config.SetCancel(AppResources.Global_Cancel);

            config.Add(AppResources.MeteredDeliveryPage_Menu_SaveDelivery, async () => {
                await Close();
            });

            if (CanEdit) {
                if (CanTakePicture) {
                    config.Add(AppResources.TransportDeliveryPage_Menu_TakePicture, async () => {
                        var takePhotosPageParameters = new NavigationParameters();
                        takePhotosPageParameters.Add("parentRefId", CurrentAsset.AssetRefId);
                        takePhotosPageParameters.Add("parentType", Photo.PARENT_TYPE_ASSET);
                        takePhotosPageParameters.Add("parentNumber", CurrentAsset.AssetID);
                        var takePhotosPageResult = await navigationService.NavigateAsync("PhotoPage", takePhotosPageParameters);
                        if (!takePhotosPageResult.Success) {
                            await userPrompts.AlertAsync(string.Format(AppResources.Global_GenericNavigationErrorFormat, "take photos page", takePhotosPageResult.Exception.Message), AppResources.Global_NavigationErrorTitle);
                        }
                    });

                    config.Add(AppResources.TransportDeliveryPage_Menu_ViewPhotos, async () => {
                        var filesPageParameters = new NavigationParameters();
                        filesPageParameters.Add("parentRefId", CurrentAsset.AssetRefId);
                        filesPageParameters.Add("parentType", "Asset");
                        filesPageParameters.Add("parentNumber", CurrentAsset.AssetID);
                        var filesPageResult = await navigationService.NavigateAsync("EntityFilesPage", filesPageParameters, false, true);
                        if (!filesPageResult.Success) {
                            await userPrompts.AlertAsync(string.Format(AppResources.Global_GenericNavigationErrorFormat, "files page", filesPageResult.Exception.Message), AppResources.Global_NavigationErrorTitle);
                        }
                    });
                }

                // Moving to the next tank needs a filling record in progress to close off.
                if (CurrentAssetFillingRecord != null && AllowNewDeliveries) {
                    config.Add(AppResources.TransportDeliveryPage_Menu_NextTank, async () => {
                        await NextAssetHandler();
                    });
                }

                // These conditions match CanExecuteUndeliveredAssetsCommand, so tanks can only be
                // chosen before a compartment is picked.
                if (CanScanBarcode && Compartment == null && AllowNewDeliveries) {
                    config.Add(AppResources.TransportDeliveryPage_Menu_EnterTankBarcode, async () => {
                        await ManualBarcodeEntryHandler();
                    });

                    config.Add(AppResources.TransportDeliveryPage_Menu_UndeliveredTanks, async () => {
                        await UndeliveredAssetsHandler(null);
                    });
                }

                config.Add(AppResources.TransportDeliveryPage_Menu_ViewFilledTanks, async () => {
                    await ViewSummaryListHandler();
                });
            }

            userDialogs.ActionSheet(config);
        }

        private Task DropCommandHandler() {
            return ResetForNextCompartment(false, false);
        }

        #endregion

        #region Undelivered Asset Handling

        /// <summary>
        /// Logs an audit entry, then sends the asset's barcode through the same path as a scan. The
        /// asset object goes along so ProcessBarcode does not have to look it up.
        /// </summary>
        public async Task SelectUndeliveredAsset(Asset asset) {
            database.CreateAuditRecord($"Undelivered asset on order '{_orderNumber}' with barcode '{asset.AssetBarcode}' selected", AppConstants.g_AUDITTYPE_MOBILE, Audit.LogLevel.INFO, _detail.DetailRefId, nameof(OrderDetail));
            await ProcessBarcode(asset.AssetBarcode, asset);
        }

        /// <summary>
        /// Same flow as SelectUndeliveredAsset. Only the audit text differs, marking the tank as
        /// one that was filled before.
        /// </summary>
        public async Task RefillAsset(Asset asset) {
            database.CreateAuditRecord($"Previously filled asset on order '{_orderNumber}' with barcode '{asset.AssetBarcode}' selected", AppConstants.g_AUDITTYPE_MOBILE, Audit.LogLevel.INFO, _detail.DetailRefId, nameof(OrderDetail));
            await ProcessBarcode(asset.AssetBarcode, asset);
        }

        #endregion

        #region Barcode Scanning

        /// <summary>
        /// Scans are dropped silently until an order detail is loaded, because the audit record
        /// needs its DetailRefId. This path does not check _isSafeToScan.
        /// </summary>
        public async Task ProcessCameraScan(string barcode) {
            if (_detail != null) {
                database.CreateAuditRecord($"Scanned barcode '{barcode}' with camera", AppConstants.g_AUDITTYPE_MOBILE, Audit.LogLevel.INFO, _detail.DetailRefId, nameof(OrderDetail));
                await ProcessBarcode(barcode);
            }
        }
        #endregion

        /// <summary>
        /// Reopens the scan gate that barcodeProcessed closed, so the next scan is accepted.
        /// </summary>
        protected void OnBarcodeProcessed() {
            _isSafeToScan = true;
        }

        protected void ShowProgressDialog() {
            _progressDialog?.Show();
        }

        protected void HideProgressDialog() {
            _progressDialog?.Hide();
        }

        #region Utilities
        public ICommand BeforeTextChangedCommand { get; private set; }
        /// <summary>
        /// Each of the three limits falls back to 999999.9 when it is missing. The smallest one
        /// wins, and its label goes to _maxFillType. Example: capacity 500, BOL 1200, compartment
        /// 800 gives 500 with label "tank".
        /// </summary>
        private void CalculateMaxAssetFillInfo() {
            var maxInfo = new List<Tuple<decimal, string>>();
            var tankMax = CurrentAsset?.Capacity ?? 999999.9M;
            // A capacity of zero is treated as no limit rather than as a limit of 0.
            if(tankMax == 0) tankMax = 999999.9M;
            maxInfo.Add(new Tuple<decimal, string>(tankMax, "tank"));

            decimal bolMax;
            try {
                // Convert.ToDecimal throws on NaN, infinity or values outside the decimal range.
                // The catch then falls back to the large default.
                bolMax = Convert.ToDecimal(BOL?.Quantity ?? 999999.875);
            } catch {
                bolMax = 999999.9M;
            }

            maxInfo.Add(new Tuple<decimal, string>(bolMax, "bol"));

            decimal cmptMax;
            try {
                cmptMax = Convert.ToDecimal(Compartment?.Quantity ?? 999999.875);
            } catch {
                cmptMax = 999999.9M;
            }
            
            maxInfo.Add(new Tuple<decimal, string>(cmptMax, "compartment"));

            var max = maxInfo.MinBy(t => t.Item1);
            AssetMaxFillAmount = max.Item1;
            _maxFillType = max.Item2;
        }

        /// <summary>
        /// Closes the current compartment first if a tank is selected, then moves to the next tank.
        /// The scan gate reopens only when ResetForNextAsset reports success.
        /// </summary>
        protected async Task NextAssetHandler() {
            if(CurrentAssetFillingRecord != null) {
                if(CurrentAsset != null) {
                    await ResetForNextCompartment(true);
                }

                if (await ResetForNextAsset(true)) {
                    OnBarcodeProcessed();
                }
            }
        }

        /// <summary>
        /// The parameterless save delegates to Save(false).
        /// </summary>
        public override Task Save() {
            return Save(false);
        }

        protected void RefreshVehicleFillingCounts() {
            // Example: filled assets A, B and C, where the customer owns A and B. filledAssetCount
            // is 3, transientAssetCount is 2, so TransientAssetsFilled is 1.
            var customerAssetRefIdList = database.GetCustomerAssets(_customerRefId).Select(a => a.AssetRefId).ToList();
            var filledAssetCount = AssetFillingRecords.Select(w => w.AssetRefId).Distinct().Count();
            // This counts distinct filled assets that are customer-owned tanks.
            // Transient tanks are the filled assets not owned by this customer.
            var transientAssetCount = AssetFillingRecords.Select(w => w.AssetRefId).Distinct().Count(id => customerAssetRefIdList.Contains(id));
            // The distinct IDs of filled assets are passed to the undelivered-asset lookup along
            // with the customer and item subgroup.
            var availableAssetCount = podHelpers.GetUndeliveredAssets(_customerRefId, _detail.ItemSubGroupName, AssetFillingRecords.Select(w => w.AssetRefId).Distinct()).Count();

            TotalAssetsFilled = filledAssetCount;
            TransientAssetsFilled = filledAssetCount - transientAssetCount;
            CustomerAssetsLeft = availableAssetCount;
            // The summary string is derived from the three counts, so it needs its own change
            // notice.
            RaisePropertyChanged(nameof(FillingCountSummaryString));
        }

        #endregion

        #region Sequence Hooks

        /// <summary>
        /// Visibility flags are computed properties with no setters. Reading setters call this
        /// method so bindings re-query them after each change.
        /// </summary>
        protected override void EvaluateUIVisibility() {
            RaisePropertyChanged(nameof(CanScanBarcode));
            RaisePropertyChanged(nameof(CanShowTankInfo));
            RaisePropertyChanged(nameof(CanShowBeforeReading));
            RaisePropertyChanged(nameof(CanShowDeliveryInfo));
            RaisePropertyChanged(nameof(CanDropProduct));
        }

        protected void SetMaxFillValidation() {
            // DropQuantity is a double, so the decimal limit is converted. For example the
            // fallback 999999.9M becomes 999999.9.
            DropQuantity = Convert.ToDouble(AssetMaxFillAmount);
        }

        #endregion

        #region Meter Reading Properties

        /// <summary>
        /// True only when a tank is selected and both the before and after readings evaluate to
        /// zero. A reading that cannot be parsed counts as not empty, so it is still validated.
        /// </summary>
        public bool IsEmpty {
            get {
                try {
                    // BuildReadingString turns a blank reading into "0". With a tank selected, a
                    // blank before-reading and a "0" after-reading therefore count as empty.
                    return !(CurrentAsset is null) && GetReadingValueFromString(BuildReadingString(BeforeReadingString, BeforeFraction)).Equals(0) &&
                           GetReadingValueFromString(BuildReadingString(AfterReadingString, AfterFraction)).Equals(0);
                } catch (FormatException) {
                    return false;
                }
            }
        }

        #endregion

        #region Setter Invokees

        /// <summary>
        /// A blank input is treated as "0". The fraction picker stays enabled only for a
        /// whole-number reading, and only while the before-reading may be edited.
        /// </summary>
        private void HandleBeforeTextChanged(string input) {
            var number = "0";
            if (!string.IsNullOrWhiteSpace(input)) {
                number = input;
            }

            BeforeFractionEnabled = !number.Contains(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator) && CanEditBeforeReading;

            // Example: "12.5" with "." as the separator disables the picker and resets the
            // fraction to the first list entry. The list must hold at least one entry, or indexing
            // it throws.
            if (number.Contains(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator)) {
                BeforeFraction = _fractionList[0];
            }
        }

        #endregion
        public List<string> FractionsList {
            get => _fractionList;
            set => SetProperty(ref _fractionList, value);
        }

        public decimal WaterReading {
            get => _waterReading;
            set => SetProperty(ref _waterReading, value);
        }

        public DateTime? BeforeReadingDate {
            get => _beforeReadingDate;
            set => SetProperty(ref _beforeReadingDate, value);
        }

        public double BeforeReading {
            get => _beforeReading;
            // Each reading setter re-runs the visibility checks, because they depend on the
            // readings. The date setters do not.
            set => SetProperty(ref _beforeReading, value, () => EvaluateUIVisibility());
        }

        public string BeforeReadingString {
            get => _beforeReadingString;
            set => SetProperty(ref _beforeReadingString, value, () => EvaluateUIVisibility());
        }

        public string BeforeFraction {
            get => _beforeFraction;
            set => SetProperty(ref _beforeFraction, value, () => EvaluateUIVisibility());
        }

        public DateTime? AfterReadingDate {
            get => _afterReadingDate;
            set => SetProperty(ref _afterReadingDate, value);
        }

        public double AfterReading {
            get => _afterReading;
            set => SetProperty(ref _afterReading, value, () => EvaluateUIVisibility());
        }

        public string AfterReadingString {
            get => _afterReadingString;
            set => SetProperty(ref _afterReadingString, value, () => EvaluateUIVisibility());
        }

        public string AfterFraction {
            get => _afterFraction;
            set => SetProperty(ref _afterFraction, value, () => EvaluateUIVisibility());
        }

        /// <summary>
        /// Copied into MaxReading when GetStickReading builds a reading.
        /// </summary>
        public double Max {
            get => _max;
            set => SetProperty(ref _max, value);
        }

        public bool Water {
            get => _water;
            set => SetProperty(ref _water, value);
        }

        /// <summary>
        /// Any parse failure throws a FormatException, so callers can tell a bad reading from a
        /// zero reading.
        /// </summary>
        private double GetReadingValueFromString(string readingString) {
            try {
                // Blank gives 0. Text without the culture's decimal separator goes through
                // ParseDoubleFromString. Text with the separator is parsed as a culture-formatted
                // double. Every failure is rethrown as a FormatException that keeps the inner
                // exception.
                return string.IsNullOrWhiteSpace(readingString) ? 0 :
                    !readingString.Contains(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator) ?
                        readingString.ParseDoubleFromString() :
                        double.Parse(readingString.Trim());
            } catch (Exception ex) {
                throw new FormatException(ex.Message, ex);
            }
        }


        /// <summary>
        /// A decimal reading is returned as is and the fraction is dropped. Otherwise the whole
        /// number and fraction are joined with a space, so "12" and "0/8" give "12 0/8". A null
        /// fraction gives just "12" after Trim.
        /// </summary>
        private string BuildReadingString(string number, string fraction) {

            if (!string.IsNullOrWhiteSpace(number)) {
                if (number.Contains(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator)) {
                    return number;
                } else {
                    return string.Format("{0} {1}", number, fraction).Trim();
                }
            } else {
                return "0";
            }
        }

        public bool BeforeFractionEnabled {
            get => _beforeFractionEnabled;
            set => SetProperty(ref _beforeFractionEnabled, value);
        }

        public bool AfterFractionEnabled {
            get => _afterFractionEnabled;
            set => SetProperty(ref _afterFractionEnabled, value);
        }

        #region Other Methods

        private void detail_PropertyChanged(object sender, ItemPropertyChangedEventArgs e) {
            // Changes are ignored during initialisation. Afterwards only Quantity changes refresh
            // the total and the footer.
            if (!_init && e.PropertyName == "Quantity") {
                RaisePropertyChanged(nameof(AssetFillingTotal));
                UpdatePageFooter();
            }
        }

        private void AssetFillingRecords_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e) {
            // The list, total and footer notices are held back until initialisation is finished.
            if (!_init) {
                RaisePropertyChanged(nameof(AssetFillingRecords));
                RaisePropertyChanged(nameof(AssetFillingTotal));
                UpdatePageFooter();
            }
        }

        /// <summary>
        /// The before-reading is re-parsed from its text and fraction, and throws FormatException
        /// on bad input. The after-reading is taken from the numeric AfterReading property. Water
        /// is set whenever the water reading is above zero.
        /// </summary>
        public StickReading GetStickReading() {
            var stickReading = new StickReading {
                DetailRefId = Detail.DetailRefId,
                TankID = CurrentAsset?.AssetID,
                TankShape = CurrentAsset?.TankShape,
                TankDescription = CurrentAsset?.Description,
                IsBelowGround = CurrentAsset?.IsBelowGround ?? false,
                BeforeReading = GetReadingValueFromString(BuildReadingString(BeforeReadingString, BeforeFraction)),
                AfterReading = AfterReading,
                MaxReading = _max,
                WaterReading = _waterReading,
                Water = (_waterReading > 0M),
                BeforeReadingDateTime = _beforeReadingDate,
                AfterReadingDateTime = _afterReadingDate
            };

            return stickReading;
        }

        /// <summary>
        /// An empty reading skips every check and counts as valid. Otherwise a tank ID and a
        /// before-reading that parses are both required, and all errors are shown together in one
        /// alert.
        /// </summary>
        private bool IsStickReadingValid() {
            var errors = new StringBuilder();
            var valid = true;

            bool empty = false;
            try {
                empty = IsEmpty;
            } catch (FormatException) {
                errors.AppendLine(AppResources.StickReading_Validation_NonNumber);
                empty = true;
            }

            if (!empty) {
                if (string.IsNullOrWhiteSpace(CurrentAsset?.AssetID)) {
                    errors.AppendLine(AppResources.StickReadingPage_Validation_TankIdRequired);
                    valid = false;
                }

                try {
                    // A missing fraction is treated as "0/8". The parsed value is written to the
                    // backing field, so no change notice or visibility check runs.
                    _beforeReading = GetReadingValueFromString(BuildReadingString(BeforeReadingString, BeforeFraction ?? "0/8"));
                } catch {
                    errors.AppendLine(AppResources.StickReadingPage_Validation_BeforeNotNumber);
                    valid = false;
                }

                if (!valid) {
                    userDialogs.Alert(string.Format(AppResources.StickReadingPage_Validation_ErrorAlertTextFormat.UnescapeFormattingCharacters(), errors), AppResources.LoginPage_ValidationErrorTitle);
                }
            }

            return valid;
        }

        /// <summary>
        /// Each event is unsubscribed only if its token was set, so disposal works even when a
        /// subscription never happened.
        /// </summary>
        public override void Dispose() {
            if (barcodeToken != null) {
                eventAggregator.GetEvent<BarcodeEvent>().Unsubscribe(barcodeToken);
            }

            if (overrideToken != null) {
                eventAggregator.GetEvent<WetHosingOverrideEvent>().Unsubscribe(overrideToken);
            }
        }

        private void barcodeProcessed(BarcodeEventArgs e) {
            // The gate is closed before any work starts, so a second scan arriving while one is
            // being processed is dropped.
            if (_isSafeToScan && CanEdit && CanScanBarcode && AllowNewDeliveries) {
                _isSafeToScan = false;
                // Scanners may add a trailing newline or carriage return, which is stripped. A
                // null event or barcode becomes an empty string.
                var barcodeData = e?.Barcode?.TrimEnd('\n', '\r') ?? "";

                if (!string.IsNullOrEmpty(barcodeData)) {
                    instrumentation.Info($"Barcode '{barcodeData}' scanned on order '{_orderNumber}'", AppConstants.g_AUDITTYPE_MOBILE, _detail.DetailRefId, nameof(OrderDetail));

                    // Processing is posted to the main thread, and this handler returns without
                    // waiting for it.
                    deviceService.BeginInvokeOnMainThread(async () => {
                        await ProcessBarcode(barcodeData);
                    });
                } else {
                    // Nothing was processed, so the gate is reopened at once. Otherwise scanning
                    // would stay blocked.
                    _isSafeToScan = true;
                }
            }
        }

        /// <summary>
        /// Only sets a flag that an override event happened.
        /// </summary>
        private void overrideCompleted() {
            _overridesOccurred = true;
        }

        #endregion

        #region Command Definitions

        #endregion

        #region Command Handler Definitions

        /// <summary>
        /// These async void wrappers adapt the Task-returning handlers to the void delegates that
        /// commands call.
        /// </summary>
        private async void ExecuteDropCommand() {
            await DropCommandHandler();
        }

        private async void ExecuteScanBarcodeCommand() {
            await ScanBarcodeCommandHandler();
        }

        private async void ExecutePickBolCommand() {
            await PickBolCommandHandler();
        }

        /// <summary>
        /// A typed compartment number goes through the same ProcessBarcode path as a scan. A
        /// cancelled or empty entry does nothing.
        /// </summary>
        private async void ExecuteEnterCompartmentCommand() {
            var compartmentNumber = await GetCompartmentNumber();
            if (!string.IsNullOrEmpty(compartmentNumber)) {
                await ProcessBarcode(compartmentNumber);
            }
        }

        private async void ExecuteUndeliveredAssetsCommand() {
            await UndeliveredAssetsHandler(null);
        }

        #endregion

        #region Command Accessibility Handlers

        private bool CanExecuteDropCommand() {
            return CanDropProduct;
        }

        /// <summary>
        /// Camera scanning also needs a usable camera, on top of the conditions used for hardware
        /// scanner input.
        /// </summary>
        private bool CanExecuteScanBarcodeCommand() {
            return CanUseCamera && CanScanBarcode && AllowNewDeliveries;
        }

        private bool CanExecutePickBolCommand() {
            return CanChangeBol;
        }

        private bool CanExecuteEnterCompartmentCommand() {
            return CanEdit && AllowNewDeliveries;
        }

        /// <summary>
        /// Mirrors the menu rule: the undelivered-tank list is offered only before a compartment is
        /// chosen.
        /// </summary>
        private bool CanExecuteUndeliveredAssetsCommand() {
            return CanScanBarcode && Compartment == null && AllowNewDeliveries;
        }

        #endregion
    }
}
