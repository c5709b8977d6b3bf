using Acr.UserDialogs;
using obbeRa.Components;
using obbeRa.Events;
using obbeRa.Extensions;
using obbeRa.Models;
using obbeRa.Models.DataModel;
using obbeRa.Models.ViewModels;
using obbeRa.Resources;
using MeterService.Models;
using Newtonsoft.Json;
using Prism.Common;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using static obbeRa.AppConstants;

namespace obbeRa.ViewModels
{
    /// <summary>
    /// Base class for metered asset filling/delivery ViewModels
    /// </summary>
    public abstract partial class MeteredDeliveryViewModelBase : DeliveryViewModelBase
    {
        #region ViewModel Properties

        /// <summary>
        /// Gets or sets the Barcode entered
        /// </summary>
        public string Barcode
        {
            get
            {
                return _barcode;
            }
            set
            {
                // The previous value is captured before SetProperty, so _lastBarcode holds the old
                // barcode even when the new value is equal and no change event fires.
                _lastBarcode = _barcode;
                SetProperty(ref _barcode, value);
            }
        }

        public override CompartmentViewModel Compartment
        {
            get => _compartment;
            set
            {
                // Only a real change away from an existing compartment is remembered; first
                // assignment or re-selecting the same compartment leaves _lastCompartment as it
                // was.
                if (!(_compartment is null))
                {
                    if (!(value?.Equals(_compartment) ?? false))
                    {
                        // Keep track of the compartment that might be leaving, so we can clear it out in CheckChangeCompartment
                        // if they don't want to change to a different compartment
                        _lastCompartment = _compartment;
                    }
                }

                SetProperty(ref _compartment, value, () =>
                {
                    RaisePropertyChanged(nameof(CompartmentString));

                    // Changing compartment while a fill record is open is treated as moving on to
                    // the next asset; with no open record or a null compartment nothing is logged
                    // or advanced.
                    if (!(CurrentAssetFillingRecord is null || _compartment is null))
                    {
                        // Runs on the main thread after the setter returns, so the setter stays
                        // synchronous while the log entry and NextAssetHandler run later.
                        deviceService.BeginInvokeOnMainThread(async () =>
                        {
                            // Log the compartment change
                            instrumentation.Info($"Compartment changed from '{_lastCompartment?.Compartment ?? "Not Set"}' to '{_compartment.Compartment}' on truck '{_deliveryVehicle.AssetID}' for product '{ItemDesc}' on order {OrderNumber}.",
                                "COMPARTMENT_CHANGE", _detail.DetailRefId, "OrderDetail");

                            await NextAssetHandler();
                        });
                    }

                    EvaluateUIVisibility();
                });
            }
        }

        public string AssetId
        {
            get
            {
                return _assetId;
            }
            set
            {
                SetProperty(ref _assetId, value);
            }
        }

        public string RegisterName
        {
            get
            {
                return _registerName;
            }
            protected set
            {
                SetProperty(ref _registerName, value);
            }
        }

        public virtual RegisterInfo Register { get; set; }

        /// <summary>
        /// Gets or sets the collection of AssetFillingRecords
        /// If substitutions exist, only the substitution will be included in the collection.
        /// A personnaly copy of the original inventory will be made and moved to the substitutredInventoryList.
        /// This collection is initialized from Detail.AssetFillingRecords and also has name/data
        /// sync between the Detail model so changes are reflected back to it.
        /// </summary>
        public FullyObservableCollection<WetHosingViewModel> AssetFillingRecords
        {
            get
            {
                return _assetFillingRecords;
            }
            set
            {
                SetProperty(ref _assetFillingRecords, value);
            }
        }

        /// <summary>
        /// Gets or Sets the OrderDetail object this VM is handling
        /// </summary>
        public override OrderDetail Detail
        {
            get
            {
                return _detail;
            }
            set
            {
                SetProperty(ref _detail, value, () =>
                {
                    PopulateValues();
                });
            }
        }

        public virtual bool UseAutoMeters
        {
            get => _useAutoMeters;
            set
            {
                SetProperty(ref _useAutoMeters, value);
            }
        }

        /// <summary>
        /// ItemRef for product on the order.... and each wet hosing.
        /// </summary>
        public Guid ItemRefId
        {
            get
            {
                return _itemRefId;
            }
            set
            {
                SetProperty(ref _itemRefId, value);
            }
        }

        /// <summary>
        /// Represents the total amount of unique assets recorded to have been filled,
        /// including both the assets filled transiently this session and the assets
        /// already filled on this order on previous sessions.
        /// </summary>
        public int TotalAssetsFilled
        {
            get
            {
                return _totalVehiclesFilled;
            }
            set
            {
                SetProperty(ref _totalVehiclesFilled, value);
            }
        }

        /// <summary>
        /// Represents the total amount of unique assets recorded to have been filled transiently this session.
        /// </summary>
        public int TransientAssetsFilled
        {
            get
            {
                return _transientVehiclesFilled;
            }
            set
            {
                SetProperty(ref _transientVehiclesFilled, value);
            }
        }

        /// <summary>
        /// Represents the total amount of assets remaining to be filled based on the
        /// assets that exist in the destination customer's asset table.
        /// This value is pretty much TotalAssetsFilled subtracted from the number of
        /// assets the customer Has in their asset master. May become negative if they have filled more
        /// assets than are specified in the asset master.
        /// </summary>
        public int CustomerAssetsLeft
        {
            get
            {
                return _vehiclesLeft;
            }
            set
            {
                SetProperty(ref _vehiclesLeft, value);
            }
        }

        /// <summary>
        /// A preset of any value, including 0, turns on the not-to-exceed check in IsItemValid.
        /// </summary>
        public bool NotToExceed => PresetAmount.HasValue;
        public double? PresetAmount
        {
            get
            {
                return _presetAmount;
            }
            set
            {
                SetProperty(ref _presetAmount, value, () => RaisePropertyChanged(nameof(NotToExceed)));
            }
        }

        public string FillingCountSummaryString => $"{TotalAssetsFilled} ({TransientAssetsFilled}) Asset(s) Filled, {CustomerAssetsLeft} Asset(s) left";

        /// <summary>
        /// The cumulative total of all assets filled this session (quantity not count). Does not include meter calculations.
        /// </summary>
        public double TotalSessionQuantity => _assetFillingRecords?.Count > 0 ? _assetFillingRecords.ToList().Where(r => r.IsNew).Sum(r2 => r2.Quantity) : 0;

        /// <summary>
        /// Gets or sets the last AssetFillingRecords that was processed
        /// </summary>
        public WetHosingViewModel LastAssetFilled
        {
            get
            {
                return _lastFill;
            }
            set
            {
                SetProperty(ref _lastFill, value, () =>
                {
                    RaisePropertyChanged(nameof(ShowLastDelivery));
                    RaisePropertyChanged(nameof(LastAssetBarcode));
                    RaisePropertyChanged(nameof(LastAssetId));
                    RaisePropertyChanged(nameof(LastAssetQuantity));
                });
            }
        }

        /// <summary>
        /// Gets a value indicating whether or not to display the last AssetFillingRecord summary information
        /// </summary>
        public bool ShowLastDelivery => _lastFill is object;

        public string LastAssetBarcode => _lastFill?.Barcode;

        public string LastAssetId => _lastFill?.AssetId;

        public double LastAssetQuantity => _lastFill?.Quantity ?? 0;


        #endregion

        /// <summary>
        /// Updates various bits that need to be updated on the page footer when things
        /// are changed on the page.
        /// </summary>
        private void UpdatePageFooter()
        {
            DeliverQty = AssetFillingTotal;
            RefreshVehicleFillingCounts();
            RaisePropertyChanged(nameof(TotalSessionQuantity));
        }

        public double AssetFillingTotal
        {
            get
            {
                // Starts from the last cached total so a null collection returns the previous
                // sum; an empty collection sums to zero.
                var tempTotal = _assetFillingTotal;
                if (_assetFillingRecords != null)
                {
                    try
                    {
                        // Summing over a ToList copy lets the total be read while records are
                        // being changed; if the sum throws, the cached total from the last good
                        // sum is returned.
                        _assetFillingTotal = _assetFillingRecords.ToList().Sum(a => a.Quantity);
                        tempTotal = _assetFillingTotal;
                    }
                    catch (ArgumentException ex)
                    {
                        tempTotal = _assetFillingTotal;
                    }
                    catch (System.Reflection.TargetInvocationException ex)
                    {
                        tempTotal = _assetFillingTotal;
                    }
                    
                }
                return tempTotal;
            }
        }

        #region Commands

        private async Task PickBolCommandHandler()
        {
            var options = BOLList.Select(b => b.DisplayString).Distinct().ToArray();
            var actionResult = await userDialogs.ActionSheetAsync(AppResources.Global_ChooseBOL, AppResources.Global_Cancel, null, buttons: options);
            var selectedBol = actionResult;
            if (selectedBol != AppResources.Global_Cancel)
            {
                var bol = BOLList.FirstOrDefault(b => b.DisplayString == selectedBol);
                BOL = bol;
            }
        }

        private async Task GenerateMassAssetsCommandHandler()
        {
        }

        private void HandleMenuCommand()
        {
            if (_detail is null)
            {
                return;
            }

            try
            {
                ActionSheetConfig menu = new ActionSheetConfig()
                {
                    Title = AppResources.Global_Menu
                };

                menu.SetCancel(AppResources.Global_Cancel);

                menu.Add(AppResources.MeteredDeliveryPage_Menu_SaveDelivery, async () =>
                {
                    await Close();
                });

                if (CanEdit)
                {
                    // When a compartment is required and none is chosen, the next-asset and
                    // barcode-entry options are left off the menu.
                    bool compartmentIsNotNull = (CompartmentRequired && Compartment is object) || !CompartmentRequired;

                    if (CanTakePicture && CurrentAssetFillingRecord is object)
                    {
                        menu.Add(AppResources.MeteredDeliveryPage_Menu_TakeAssetPhoto, async () =>
                        {
                            await DoTakePhoto();
                        });
                        menu.Add(AppResources.MeteredDeliveryPage_Menu_ViewAssetPhotos, async () =>
                        {
                            await DoViewFiles();
                        });
                    }

                    // Next Asset needs either auto meters or an open fill record; transport orders
                    // never get it.
                    if ((!_isTransport && (UseAutoMeters || CurrentAssetFillingRecord is object) && AllowNewDeliveries) && compartmentIsNotNull)
                    {
                        menu.Add(AppResources.MeteredDeliveryPage_Menu_NextAsset, async () =>
                        {
                            await NextAssetHandler();
                        });
                    }

                    // Barcode entry and the undelivered-asset list appear only when auto meters
                    // are on or no fill record is open, so a manual fill must be finished first.
                    if (((UseAutoMeters || CurrentAssetFillingRecord is null) && AllowNewDeliveries) && compartmentIsNotNull)
                    {
                        menu.Add(AppResources.MeteredDeliveryPage_Menu_EnterAssetBarcode, async () =>
                        {
                            await ValidateItemScanned();
                        });

                        menu.Add(AppResources.MeteredDeliveryPage_Menu_ViewUndeliveredAssets, async () =>
                        {
                            await DoShowUndeliveredList();
                        });
                    }

                    if (!_isTransport && _allowBackorderEdit)
                    {
                        menu.Add(AppResources.MeteredDeliveryPage_Menu_EnterBackorderedAmount, async () =>
                        {
                            await ValidateBackorderQuantityAndLevel();
                        });
                    }

                    menu.Add(AppResources.MeteredDeliveryPage_Menu_ReportAProblem, async () =>
                    {
                        await DoQualezaIssue();
                    });
                }

                // Transport orders show stick readings only when the stick reading preference is
                // not Off.
                if (!_isTransport || _stickReadingPreference != TriStateSettingsPreferences.Off)
                {
                    if (_detail is object)
                    {
                        menu.Add(AppResources.MeteredDeliveryPage_Menu_ViewStickReadings, async () =>
                        {
                            await DoShowStickList();
                        });
                    }
                }

                if (!_isTransport)
                {
                    menu.Add(AppResources.MeteredDeliveryPage_Menu_ViewFilledAssets, async () =>
                    {
                        await DoShowSummaryList();
                    });
                }

                userDialogs.ActionSheet(menu);
            }
            catch (System.NullReferenceException)
            {

            }            
        }


        /// <summary>
        /// Handles either resetting for the next asset, or preparing the meters for the next asset
        /// </summary>
        protected async Task NextAssetHandler()
        {
            if (CurrentAssetFillingRecord is object)
            {
                // Auto meters do their own move to the next asset; the manual path clears the
                // screen and re-enables scanning only when ResetForNextAsset reports success.
                if (UseAutoMeters)
                {
                    // If we're using auto meters, prepare them for the next asset
                    await PrepareMetersForNextAsset();
                }
                else if (await ResetForNextAsset(false))
                {
                    // Call this event so the scan button enables
                    OnBarcodeProcessed();
                }
            }
        }

        /// <summary>
        /// Method associated with preparing the meters (from auto meter/meter scanning) for beginning the next asset filling
        /// </summary>
        protected virtual async Task PrepareMetersForNextAsset()
        {

        }

        /// <summary>
        /// Method associated with preparing the meters (from auto meter/meter scanning) for a new barcode.
        /// Returns False if preparing the meters failed
        /// </summary>
        protected virtual Task<bool> PrepareMetersForNewBarcode()
        {
            // User has chosen not to start a meter session, so return true to continue the filling process
            return Task.FromResult(true);
        }

        #endregion

        /// <summary>
        /// Evaluates data, returns whether or not barcode is valid
        /// </summary>
        protected virtual async Task<bool> IsItemValid()
        {
            if (!await OnGoingBackAsync())
                return false;

            // The limit is checked against the last finished fill; with no previous fill the check
            // is skipped.
            if (NotToExceed && LastAssetFilled is WetHosingViewModel vm)
            {
                if (vm.Quantity > PresetAmount)
                {
                    await userDialogs.AlertAsync(AppResources.MeteredDeliveryPage_OverLimitMessage);
                    return false;
                }
                else if (vm.Quantity == PresetAmount)
                {
                    await userDialogs.AlertAsync(AppResources.MeteredDeliveryPage_OverLimitMessage);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Saves a delivered inventory instance for substitiution later.
        /// Used cases: When a user does not want to use an existing inventory list item, and instead wants to
        /// add a new one. This allows us to remember the other instance of that product on the order so they can still use it
        /// later on.
        /// </summary>
        /// <param name="substitute">The item to save for substitution</param>
        /// <param name="compartment">The compartment name to save into the wethos rec</param>
        public async Task SaveForSubstitution(Inventory substitute, string compartment)
        {
            await SaveAndCloseScreen(compartment, substitute);
        }

        public override async Task Save()
        {
            // Check our data
            if (!await IsItemValid())
                return;

            instrumentation.Info($"Starting delivery view model {nameof(Save)} at {DateTimeOffset.Now}", "INSTRUMENTATION", _detail.DetailRefId, "OrderDetail");

            // Ensure the meters are closed down correctly and prepared to save this delivery
            await PrepareMetersToSaveDelivery();

            await SaveOrderDetailCore();

            await navigationService.GoBackAsync();
        }

        /// <summary>
        /// Method associated with closing down meters in preparation for saving the current order and assets.
        /// </summary>
        protected virtual Task PrepareMetersToSaveDelivery()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Core Save Code: Should be called from overridable save command methods
        /// </summary>
        /// <returns></returns>
        protected async Task<INavigationParameters> SaveOrderDetailCore()
        {
            // Calculate the total delivered quantity by going through the list of AssetFillingRecords and summing up the Quantities.
            try
            {
                // The footer total and counts are refreshed first; a failure there is logged and
                // the save goes on.
                UpdatePageFooter();
            }
            catch(Exception ex)
            {
                instrumentation.Error($"error calculating delivered total on line '{_detail.LineNum}' for product '{Detail.ItemID}' in order '{_orderNumber}': {ex}", ex, "MOBILE", _detail.DetailRefId, "OrderDetail");
            }

            // Save the order detail back so it has updated values in the database
            Detail.IsDelivered = true;
            // With no backorder entered, zero is stored.
            Detail.BackorderQuantity = _backorderQty ?? 0;

            // Hit save on the asset filling records
            Detail.AssetFillingRecords.Clear();

            foreach (var afrvm in AssetFillingRecords)
            {
                // Each record is turned into its stored form so that its RefId can be used to save
                // its readings.
                var afr = afrvm.GetFillingRecord();

                foreach (var ar in afrvm.AssetReadings)
                {
                    database.SaveAssetReading(afr.AssetFillingRecordRefId, ar.AssetRefId, ar.ReadingValue, ar.ReadingTime.DateTime, ar.ReadingType, _orderNumber);
                }
            }

            // This is an extra query but helps us avoid issue up the road if the frontend doesn't always reflect all details in the collection before saving has occurred.
            var savedAssetFills = database.GetAssetFills(Detail.DetailRefId);

            Detail.AssetFillingRecords.AddRange(savedAssetFills);

            // Set net qty
            Detail.ResolvedDeliveredQuantity = IsPickup ? Math.Abs(Math.Round(savedAssetFills.Sum(r => r.Quantity), 2)) * -1 : Math.Round(savedAssetFills.Sum(r => r.Quantity), 2);
            Detail.NetQty = Detail.Qty;

            Detail.ItemTotalPrice = ItemTotalPrice;
            Detail.ItemTotalTax = ItemTotalTax;
            Detail.ItemTotal = ItemTotal;

            // Actually save it
            database.CreateAuditRecord($"{_detail.Qty:F1}{_uom} {(IsPickup ? "picked up" : "delivered")} on line '{_detail.LineNum}' for product '{_detail.ItemID}' in order '{_orderNumber}'", g_AUDITTYPE_MOBILE, Models.DataModel.Audit.LogLevel.Info, _detail.DetailRefId, "OrderDetail");
            database.SaveOrderDetailInfo(_detail);

            try
            {
                // The finally block makes sure the success toast shows and the preserved recovery
                // data is cleared even when meter finalizing or printing throws; that exception
                // still reaches the caller.
                await FinalizeAndPrintMeterSession();
            }
            finally
            {
                userDialogs.Toast(AppResources.MeteredDeliveryPage_SaveSuccessToastMessage);
                dataPreserver.Clear();
            }

            // Published only after the detail is saved, so anyone listening reads the stored
            // values.
            eventAggregator.GetEvent<OrderDetailUpdatedEvent>().Publish(_detail);

            var p = new NavigationParameters
            {
                { "detailRefId", _detail.DetailRefId },
                { "orderId", _detail.OrderRefId }
            };

            return p;
        }

        /// <summary>
        /// Call this to save the current detail to the database after the filling records have
        /// all been put into the Asset Filling Collection. This will create new AssetFillingRecords for the Order Detail
        /// and save the order detail back to the database.
        /// </summary>
        /// <param name="recovery">Should be true when this is saving after an app state is recovered, else false.</param>
        protected virtual async Task SaveOrderDetail(bool recovery = false)
        {
            await SaveOrderDetailCore();

            // During recovery the screen stays open and is not navigated away from.
            if (!recovery)
            {
                await navigationService.GoBackAsync();
            }
        }

        /// <summary>
        /// Method to set up an auto meter to begin processing fills
        /// </summary>
        public virtual Task OpenDeliverySession()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Method to retrieve meter totals and print them out
        /// </summary>
        public virtual Task FinalizeAndPrintMeterSession()
        {
            return Task.CompletedTask;
        }

        public override async Task Close()
        {
            instrumentation.Info($"Starting delivery view model {nameof(Close)} at {DateTimeOffset.Now}", "INSTRUMENTATION", _detail.DetailRefId, "OrderDetail");

            // The prompt depends on pickup versus delivery and on whether this order already had
            // fills.
            var prompt = string.Empty;
            if (!IsPickup)
            {
                prompt = _previousAssetFills.Count > 0 ? AppResources.MeteredDeliveryPage_ConfirmCloseMessageCompleted : AppResources.MeteredDeliveryPage_ConfirmCloseMessage;
            }
            else
            {
                prompt = _previousAssetFills.Count > 0 ? AppResources.MeteredDeliveryPage_ConfirmPickupCloseMessageCompleted : AppResources.MeteredDeliveryPage_ConfirmPickupCloseMessage;
            }
            bool result = await userDialogs.ConfirmAsync(prompt, AppResources.Global_Confirmation, AppResources.Global_ContinueText, AppResources.Global_Cancel);
            if (result)
            {
                await CheckDelivery();
            }
        }

        protected void RefreshVehicleFillingCounts()
        {
            // All of the customer's assets are loaded with no subgroup filter, while the count of
            // assets left below is filtered by the detail's subgroup.
            var customerAssetRefIdList = database.GetCustomerAssets(_customerRefId, null).Select(a => a.AssetRefId).ToList();

            // The total number of unique assets filled
            var uniqueAssetsFilled = AssetFillingRecords.Select(w => w.AssetRefId).Distinct().Count();

            // The number of unique assets filled found to be a part of the customer's assets
            var undeliveredFilledAssets = AssetFillingRecords.Where(f => customerAssetRefIdList.Contains(f.AssetRefId)).Select(f => f.AssetRefId).Distinct().Count();

            // How many assets are left to be filled in relation to those in the customer's asset list
            var vehiclesLeftThing = podHelpers.GetUndeliveredAssets(_customerRefId, _detail.ItemSubGroupName, AssetFillingRecords.Select(w => w.AssetRefId).Distinct().ToList(), null, true).Count();

            TotalAssetsFilled = uniqueAssetsFilled;
            // For example, with 5 distinct assets filled, 3 of them on the customer list with one
            // fill each, this gives 5 - 3 = 2 transient assets.
            TransientAssetsFilled = uniqueAssetsFilled - undeliveredFilledAssets;
            CustomerAssetsLeft = vehiclesLeftThing;

            RaisePropertyChanged(nameof(FillingCountSummaryString));
        }

        /// <summary>
        /// Handles logic for a selection of an undelivered asset from undelivered page
        /// </summary>
        /// <param name="asset"></param>
        /// <returns></returns>
        public async Task SelectUndeliveredAsset(Asset asset)
        {
            database.CreateAuditRecord($"Undelivered asset on order '{_orderNumber}' with barcode '{asset.AssetBarcode}' selected", g_AUDITTYPE_MOBILE, Models.DataModel.Audit.LogLevel.Info, _detail.DetailRefId, "OrderDetail");
            await ProcessBarcode(asset.AssetBarcode, BarcodeEntryMethod.UndeliveredAssets, false, asset);
        }

        /// <summary>
        /// Handles logic for a selection of a delivered asset from undelivered page
        /// </summary>
        /// <param name="asset"></param>
        /// <returns></returns>
        public async Task RefillAsset(Asset asset)
        {
            database.CreateAuditRecord($"Previously filled asset on order '{_orderNumber}' with barcode '{asset.AssetBarcode}' selected", g_AUDITTYPE_MOBILE, Models.DataModel.Audit.LogLevel.Info, _detail.DetailRefId, "OrderDetail");
            await ProcessBarcode(asset.AssetBarcode, BarcodeEntryMethod.AlreadyFilledAssets, false, asset);
        }

        /// <summary>
        /// Handles setting up a new asset filling record for the barcode
        /// </summary>
        public async Task SelectNewAsset(string barcode, BarcodeEntryMethod entryMethod)
        {
            database.CreateAuditRecord($"New asset on order '{_orderNumber}' with barcode '{barcode}' created with '{entryMethod}' and selected", g_AUDITTYPE_MOBILE, Models.DataModel.Audit.LogLevel.Info, _detail.DetailRefId, "OrderDetail");
            // Auto meters are prepared before the reset, so the reset works from the meter state
            // meant for the new asset.
            if (UseAutoMeters)
            {
                await PrepareMetersForNewAsset();
            }

            // A new fill record is created only when the reset finishes, so a cancelled or failed
            // reset keeps the current record.
            if (await ResetForNextAsset(false))
            {
                await CheckBarcodeAsync(barcode, entryMethod);
            }
        }

        /// <summary>
        /// Method associated with preparing the meters (from auto meter/meter scanning) for saying a new asset is beginning to be filled
        /// </summary>
        protected virtual Task PrepareMetersForNewAsset()
        {
            return Task.CompletedTask;
        }

        protected virtual Task<double> PrepareMetersToStartDelivery()
        {
            return Task.FromResult(0.0);
        }

        protected virtual Task<AssetCleanupResult> CleanupAssetDelivery()
        {
            return Task.FromResult(new AssetCleanupResult { DeliveryTotal = decimal.Zero, Totalizer = 0 });
        }

        protected virtual void SetMaxFillValidation()
        {

        }

        /// <summary>
        /// Method to hand back the scanned barcode (as string) back to the appropriate viewmodel. See appropriate method overrides in child view model
        /// </summary>
        /// <param name="barcode"></param>
        /// <returns></returns>
        public async Task ProcessCameraScan(string barcode, CameraScanTypes scanType)
        {
            // Scans that come in before a detail is loaded are dropped without an audit record.
            if (_detail is object)
            {
                database.CreateAuditRecord($"Scanned barcode '{barcode}' with camera", g_AUDITTYPE_MOBILE, Models.DataModel.Audit.LogLevel.Info, _detail.DetailRefId, "OrderDetail");
                await ProcessBarcode(barcode, BarcodeEntryMethod.Camera, scanType == CameraScanTypes.Compartment);
            }
        }
    }
}
