using Acr.UserDialogs;
using obbeRa.Components;
using obbeRa.Extensions;
using obbeRa.Models;
using obbeRa.Models.DataModel;
using static obbeRa.Models.DataModel.Audit;
using obbeRa.Models.DTO;
using obbeRa.Models.Events;
using obbeRa.Models.Exceptions;
using obbeRa.Models.ViewModels;
using obbeRa.Resources;
using MeterService;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace obbeRa.ViewModels
{
    public abstract partial class MeteredDeliveryViewModelBase : DeliveryViewModelBase
    {
        /// <summary>
        /// Sets the compartment
        /// </summary>
        /// <param name="barcode">The scanned compartment barcode</param>
        /// <param name="forceRefresh">If true the current compartment is cleared first</param>
        /// <returns>True iff the given parameters caused the compartment to change</returns>
        public Boolean TrySetCompartment(String barcode, Boolean forceRefresh)
        {
            // Captured before a forced refresh clears Compartment, so the return value reports a
            // change from the compartment selected before this call. It is compared untrimmed but
            // case-insensitively against the trimmed scanned name.
            String currentCompartment = Compartment?.Compartment ?? "";
            if (forceRefresh)
                Compartment = null;

            // Stored compartment names are trimmed before comparison, but the barcode is not. A
            // barcode with surrounding spaces therefore matches nothing.
            CompartmentViewModel scannedCompartment = _allCompartments.FirstOrDefault(c => c.Compartment.Trim().Equals(barcode, StringComparison.InvariantCultureIgnoreCase));

            List<String> compartmentsWithProductSelected;
            if (!Detail.IsPickup)
            {
                // For deliveries, these are the compartments that actually hold the ordered item
                // (quantity above zero). The catch-all "other" compartment is excluded. They are
                // the alternatives offered whenever the scanned compartment holds a different
                // product.
                compartmentsWithProductSelected = _allCompartments.Where(c => c.ItemRefId == Detail.ItemRefId && c.Quantity > 0 && !c.Compartment.Trim().Equals("other", StringComparison.OrdinalIgnoreCase))
                                                                  .Select(c => c.Compartment.Trim())
                                                                  .ToList();
                // The scanned compartment exists but carries another product. Every path in this
                // block ends in an exception, and the caller is expected to turn it into a prompt
                // or a substitution.
                if (scannedCompartment != null && scannedCompartment.ItemRefId != Detail.ItemRefId)
                {
                    // Substitution checks run only when substitution is permitted. Otherwise the
                    // scan is either redirected to a matching compartment or rejected as
                    // incompatible.
                    if (_canSubstituteDelivery)
                    {
                        var substitutingItem = database.GetItem(scannedCompartment.ItemRefId);
                        var itemSubGroup = Detail.ResolvedItemSubGroup;

                        var productsForSubstitution = podHelpers.GetProductsForSubstitution(itemSubGroup);

                        // Acceptable compartment detected but no inventory found for compatible substitution to any compartment found
                        if (!productsForSubstitution.Any())
                        {
                            // Whenever a compartment with the exact ordered product exists, the
                            // driver is sent to pick it instead of substituting. The same rule is
                            // repeated before each substitution outcome below.
                            if (compartmentsWithProductSelected.Any())
                                throw new SubstitutionWithExactProductException(null, scannedCompartment.Compartment.Trim(), compartmentsWithProductSelected, AppResources.MainPage_T2T_AssignCompartmentActionSheetText);

                            // Snapshot of every compartment with its quantity and item id, kept
                            // for the audit trail. Items that cannot be resolved are logged with
                            // the not-found text instead of null.
                            var payload = new { barcode, ProductCode, Compartments = _allCompartments.Select(c => new { Compartment = c.Compartment.Trim(), c.Quantity, ItemId = database.GetItem(c.ItemRefId)?.ItemId ?? AppResources.Global_NotFound }) };
                            database.CreateAuditRecord(JsonConvert.SerializeObject(payload), "INVALID_COMPARTMENT",
                                                       LogLevel.ERROR, Detail.DetailRefId, nameof(OrderDetail));
                            throw new NoCompatibleInventoryException();
                        }

                        // Compatible substitution compartment detected against other compartments found
                        if (!productsForSubstitution.Any(i => i.ItemRefID == scannedCompartment.ItemRefId))
                        {
                            if (compartmentsWithProductSelected.Any())
                                throw new SubstitutionWithExactProductException(null, scannedCompartment.Compartment.Trim(), compartmentsWithProductSelected, AppResources.MainPage_T2T_AssignCompartmentActionSheetText);

                            throw new IncompatibleProductException();
                        }

                        // Not null here, because the check just above guarantees a matching
                        // substitution product exists.
                        var inv = productsForSubstitution.FirstOrDefault(i => i.ItemRefID == scannedCompartment.ItemRefId);

                        // A valid substitution compartment detected
                        // But an order has already been started
                        if (AssetFillingRecords.Any())
                        {
                            if (compartmentsWithProductSelected.Any())
                                throw new SubstitutionWithExactProductException(null, scannedCompartment.Compartment.Trim(), compartmentsWithProductSelected, AppResources.MainPage_T2T_AssignCompartmentActionSheetText);

                            throw new SubstitutionAfterDeliveryException(inv, scannedCompartment.Compartment.Trim(), "Substitution");
                        }

                        // A valid substitution compartment detected
                        // A record is not yet saved
                        if (compartmentsWithProductSelected.Any())
                            throw new SubstitutionWithExactProductException(inv, scannedCompartment.Compartment, compartmentsWithProductSelected, AppResources.MainPage_T2T_AssignCompartmentActionSheetText);

                        // A valid substitution with nothing dispensed yet and no exact-product
                        // compartment available. The caller decides whether to apply it through
                        // PerformSubstitution.
                        throw new SubstitutionBeforeDeliveryException(inv, scannedCompartment.Compartment, AppResources.Global_Substitution);
                    }

                    if (compartmentsWithProductSelected.Any())
                        throw new SubstitutionWithExactProductException(null, barcode, compartmentsWithProductSelected, AppResources.MainPage_T2T_AssignCompartmentActionSheetText);

                    var errorData = new { barcode, ProductCode, Compartments = _allCompartments.Select(c => new { Compartment = c.Compartment.Trim(), c.Quantity, ItemId = database.GetItem(c.ItemRefId)?.ItemId ?? AppResources.Global_NotFound }) };
                    database.CreateAuditRecord(JsonConvert.SerializeObject(errorData), "INVALID_COMPARTMENT", LogLevel.ERROR, Detail.DetailRefId, nameof(OrderDetail));
                    throw new IncompatibleProductException();
                }

                // No compartment is selected and the barcode matches none on the truck. The scan
                // is logged and rejected, unless an exact-product compartment can be offered
                // instead.
                if (Compartment == null && scannedCompartment == null)
                {
                    if (compartmentsWithProductSelected.Any())
                        throw new SubstitutionWithExactProductException(null, barcode, compartmentsWithProductSelected, "Select Compartment");

                    database.CreateAuditRecord($"Compartment {barcode} not found on truck", "MISSING_COMPARTMENT", LogLevel.WARNING,
                                               Detail.DetailRefId, nameof(OrderDetail));
                    throw new MissingCompartmentException(AppResources.MeteredDeliveryPage_MissingCompartmentExceptionMessageFormat.FormatWith(ItemDesc));
                }

                // If a compartment is already selected and the barcode is unknown, execution falls
                // through to return false. The current compartment is kept.
                if (scannedCompartment != null)
                {
                    Compartment = scannedCompartment;
                    return !currentCompartment.Equals(scannedCompartment.Compartment.Trim(), StringComparison.OrdinalIgnoreCase);
                }
            }
            else
            {
                // Pickups also accept compartments holding the item with zero quantity, since an
                // empty compartment can receive product. Unlike the delivery list, these names are
                // not trimmed.
                compartmentsWithProductSelected = _allCompartments.Where(c => c.ItemRefId == Detail.ItemRefId && c.Quantity >= 0 && !c.Compartment.Trim().Equals("other", StringComparison.OrdinalIgnoreCase))
                                                                  .Select(c => c.Compartment).ToList();
                if (scannedCompartment != null && scannedCompartment.ItemRefId != Detail.ItemRefId)
                {
                    if (compartmentsWithProductSelected.Any())
                        throw new SubstitutionWithExactProductException(null, barcode, compartmentsWithProductSelected, "Select Compartment");

                    var errorData = new { barcode, ProductCode, Compartments = _allCompartments.Select(c => new { Compartment = c.Compartment.Trim(), c.Quantity, ItemId = database.GetItem(c.ItemRefId)?.ItemId ?? AppResources.Global_NotFound }) };
                    database.CreateAuditRecord(JsonConvert.SerializeObject(errorData), "INVALID_COMPARTMENT", LogLevel.ERROR, Detail.DetailRefId, nameof(OrderDetail));
                    throw new IncompatibleProductException();
                }

                // For pickups, an unknown barcode can still become a compartment, as long as it
                // matches the vehicle's compartment list or the vehicle lists none.
                if (Compartment == null && scannedCompartment == null)
                {
                    if (_deliveryVehicle.Compartments.Any())
                    {
                        // Compared without trimming the barcode. The compartment created below
                        // stores the trimmed id.
                        OrgAssetCompartmentDto foundCompartment = _deliveryVehicle.Compartments.FirstOrDefault(c => c.CompartmentId.Equals(barcode, StringComparison.OrdinalIgnoreCase));
                        if (foundCompartment != null)
                        {
                            // A new empty compartment is assigned the ordered item, so later
                            // lookups treat it as holding the right product.
                            scannedCompartment = new CompartmentViewModel()
                            {
                                Compartment = foundCompartment.CompartmentId.Trim(),
                                ItemRefId = Detail.ItemRefId,
                                ProductCode = Detail.ItemID,
                                Quantity = 0
                            };
                            // Added to the shared list so that later scans and PerformSubstitution
                            // lookups can find it.
                            _allCompartments.Add(scannedCompartment);
                        }
                        else
                        {
                            database.CreateAuditRecord($"Compartment {barcode} not found on truck", "MISSING_COMPARTMENT", LogLevel.WARNING,
                                                       Detail.DetailRefId, nameof(OrderDetail));
                            throw new MissingCompartmentException(AppResources.MeteredDeliveryPage_NoCompartmentOnTruckExceptionMessageFormat.FormatWith(barcode));
                        }
                    }
                    else
                    {
                        // The vehicle defines no compartments, so any barcode is accepted as a
                        // compartment name.
                        scannedCompartment = new CompartmentViewModel()
                        {
                            Compartment = barcode,
                            ItemRefId = Detail.ItemRefId,
                            ProductCode = Detail.ItemID,
                            Quantity = 0
                        };
                        _allCompartments.Add(scannedCompartment);
                    }
                }

                if (scannedCompartment != null)
                {
                    Compartment = scannedCompartment;
                    return !currentCompartment.Equals(scannedCompartment.Compartment.Trim(), StringComparison.OrdinalIgnoreCase);
                }
            }

            return false;
        }

        /// <summary>
        /// Switches the order line to the substitute product and records the change in an audit
        /// record and in the line notes. The compartment is re-selected afterwards.
        /// </summary>
        private async Task PerformSubstitution(String compartment, Inventory inv)
        {
            database.CreateAuditRecord($"Product {Detail.ItemID} substituted with {inv.ItemID} in compartment {compartment}",
                                       "PRODUCT_SUBSTITUTION", LogLevel.INFO, Detail.DetailRefId, nameof(OrderDetail));
            // When a BOL is required and none exists for the substitute, the method returns before
            // Detail is touched. The line then stays on the original product.
            if (_requireBol)
            {
                var listOfBols = database.GetBolNumbers(inv.ItemRefID, false);

                if (!listOfBols.Any() && !(await GetNoBolDeliveryInfo(listOfBols, inv.ItemRefID, inv.ItemID, _orderNumber)))
                {
                    return;
                }
            }

            var originalItem = database.GetItem(inv.ItemRefID);

            // The original values are only filled when still empty. After a second substitution,
            // they still describe the product first ordered. They must be captured before the Item
            // fields are overwritten below.
            Detail.OriginalItemRefId = Detail.OriginalItemRefId ?? Detail.ItemRefId;
            Detail.OriginalItemID           = String.IsNullOrEmpty(Detail.OriginalItemID) ? Detail.ItemID : Detail.OriginalItemID;
            Detail.OriginalItemDesc         = String.IsNullOrEmpty(Detail.OriginalItemDesc) ? Detail.ItemDesc : Detail.OriginalItemDesc;
            Detail.OriginalItemGroupName    = String.IsNullOrEmpty(Detail.OriginalItemGroupName) ? Detail.ItemGroupName : Detail.OriginalItemGroupName;
            Detail.OriginalItemSubGroupName = String.IsNullOrEmpty(Detail.OriginalItemSubGroupName) ? Detail.ItemSubGroupName : Detail.OriginalItemSubGroupName;
            Detail.CustomerItemDescription  = String.IsNullOrEmpty(Detail.CustomerItemDescription) ? Detail.ItemDesc : Detail.CustomerItemDescription;
            Detail.CustomerItemNo           = String.IsNullOrEmpty(Detail.CustomerItemNo) ? Detail.ResolvedItemId : Detail.CustomerItemNo;

            Detail.ItemRefId               = inv.ItemRefID;
            Detail.ItemID                  = inv.ItemID;
            Detail.ItemDesc                = inv.ItemDescription;
            Detail.ItemGroupName           = inv.ItemGroup;
            Detail.ItemSubGroupName        = inv.ItemSubGroup;
            Detail.LineNotes += "\n***SUBSTITUTED " + inv.ItemID + " for " + Detail.ResolvedItemId + "***";
            // The BOL belonged to the previous product and is cleared here. BuildBolList below
            // rebuilds the choices for the substitute.
            Detail.BOL                     = null;

            // The changes are persisted before the view-model properties are refreshed from
            // Detail.
            database.SaveOrderDetailInfo(Detail);

            ItemRefId                      = inv.ItemRefID;
            ItemDesc                       = Detail.ItemDesc;
            ProductCode                    = Detail.ResolvedItemId;
            LineNotes                      = Detail.LineNotes;
            ItemNotes                      = originalItem?.ItemNotes ?? String.Empty;

            BuildBolList(Detail.ItemRefId, false);

            // Re-resolved from the list by name, so Compartment points at the list entry rather
            // than a stale reference.
            CompartmentViewModel scannedCompartment = _allCompartments.FirstOrDefault(c => c.Compartment.Trim().Equals(compartment, StringComparison.InvariantCultureIgnoreCase));
            Compartment = scannedCompartment;
        }

        /// <summary>
        /// Determines new model setup depending on value of the entered barcode
        /// </summary>
        /// <param name="rawBarcode">The barcode entered</param>
        /// <param name="entryMethod">The method used to enter the barcode</param>
        /// <param name="forceCompartmentRefresh">If true then the current compartment will be cleared before scanning and the compartment will need to be rescanned</param>
        /// <param name="asset">asset to be populated in the new WetHosing Setup if meter bol is Hose</param>
        /// <returns></returns>
        public async Task ProcessBarcode(String rawBarcode, BarcodeEntryMethod entryMethod,
                                         Boolean forceCompartmentRefresh = false, Asset asset = null)
        {
            // The scan is treated as an asset (hose) barcode only when no asset is active yet.
            Boolean hoseBarcodeScan = CurrentAsset == null,
                compartmentBarcodeScan = false;

            // The barcode counts as a compartment scan whenever a refresh is forced or no
            // compartment is selected yet. Otherwise it counts as one only if TrySetCompartment
            // actually changed the compartment. Pickups skip this unless forced.
            if (forceCompartmentRefresh || !Detail.IsPickup)
                compartmentBarcodeScan = forceCompartmentRefresh || Compartment == null || TrySetCompartment(rawBarcode, forceCompartmentRefresh);

            // Asset setup and meters start only for a scan that was not consumed as a compartment.
            if (hoseBarcodeScan && !compartmentBarcodeScan)
            {
                await SetupNewWethosingModel(rawBarcode, entryMethod, asset);
                await StartAutoMeters();
            }
        }

        /// <summary>
        /// Returns true only when online and the service accepts the no-BOL delivery. When offline
        /// it always alerts the user and returns false.
        /// </summary>
        private async Task<Boolean> GetNoBolDeliveryInfo(List<BolViewModel> bolsForProduct, Guid itemRefId, String itemId, String orderNumber)
        {
            var mess = AppResources.MeteredDeliveryPage_NoBOLsForProductFound + "  " + AppResources.Global_PleaseCallSupport;
            if (CrossConnectivity.Current.IsConnected)
            {
                if (!(await podService.HandleNoBolResponse(orderNumber, itemId, itemRefId, bolsForProduct)))
                {
                    await Shell.Current.DoContextAwareActionAsync(async (_, dialogService) =>
                    {
                        await dialogService.DisplayAlertAsync(AppResources.Global_Oops, mess, AppResources.Global_OkButtonText);
                    });
                    return false;
                }
            }
            else
            {
                await Shell.Current.DoContextAwareActionAsync(async (_, dialogService) =>
                {
                    await dialogService.DisplayAlertAsync(AppResources.Global_Oops, mess, AppResources.Global_OkButtonText);
                });
                return false;
            }

            return true;
        }

        /// <summary>
        /// Stands up a new Wethosing activity if one provided both by the passed parameters and by the state
        /// of the delivery, can be done
        /// </summary>
        /// <param name="barcode"></param>
        /// <param name="entryMethod"></param>
        public virtual async Task SetupNewWethosingModel(String barcode, BarcodeEntryMethod entryMethod, Asset asset = null)
        {
            TransactionActionType txnAction = TransactionActionType.Filling;
            String assetId = "";

            if (Detail.IsPickup)
                txnAction = TransactionActionType.Unfilling;

            Boolean validBolType = database.BolTypeIsMeter(Detail.BOL);

            // A supplied asset takes precedence over the barcode, but only when automatic meters
            // are enabled.
            if (asset != null && GlobalSettings.AutoMetersEnabled == true)
            {
                CurrentAsset = asset;
            }
            else if (!BarcodeValidators.ValidateWethosingBarcode(barcode)
                && (entryMethod == BarcodeEntryMethod.Scanner
                || (entryMethod == BarcodeEntryMethod.Manual && !(bool)ManualFillPin)))
            {
                var mess = String.Format(AppResources.Global_BarcodeInvalid, AppResources.Global_Asset);
                // Nulling an invalid barcode prevents the asset lookup below. The barcode can
                // still be passed on to asset creation if the BOL type is a meter.
                barcode = null;

                await Shell.Current.DoContextAwareActionAsync(async (_, dialogService) =>
                {
                    await dialogService.DisplayAlertAsync(AppResources.Global_Oops, mess, AppResources.Global_OkButtonText);
                });
            }

            // The lookup response is JSON. A response that cannot be parsed plays a failure sound
            // and aborts setup, and nothing is created.
            if (CurrentAsset == null && BarcodeValidators.ValidateWethosingBarcode(barcode) && validBolType)
            {
                String techInfo = "";
                try
                {
                    techInfo = await podService.HandleAssetValidationBenchen(_orderNumber, barcode, validBolType);
                    CurrentAsset = JsonConvert.DeserializeObject<Asset>(techInfo);
                }
                catch (JsonReaderException e)
                {
                    IDisposable playback = DependencyService.Get<IPlayBackSoundService>().StartPlayingSoundPersistent("scanfail");
                    Play.StartAndForget(playback.Dispose);

                    barcode = null;
                    await Shell.Current.DoContextAwareActionAsync(async (_, dialogService) =>
                    {
                        await dialogService.DisplayAlertAsync(AppResources.Global_Error, e.Message, AppResources.Global_OkButtonText);
                    });

                    return;
                }
                catch (Exception e)
                {
                    Logger.Error(e, e.StackTrace);
                    await Shell.Current.DoContextAwareActionAsync(async (_, dialogService) =>
                    {
                        await dialogService.DisplayAlertAsync(AppResources.Global_Error, e.Message, AppResources.Global_OkButtonText);
                    });

                    barcode = null;
                    return;
                }
            }

            // No existing asset was found, so a new one is created. Its capacity defaults to the
            // requested delivery quantity.
            if (CurrentAsset == null && validBolType)
            {
                await CreateNewAsset(barcode, entryMethod);
                CurrentAsset.Capacity = Detail.RequestedDelivQty;
            }

            if (CurrentAsset != null)
            {
                assetId = CurrentAsset.AssetId;
                var record = database.GetVehicleMaintenanceRecords(CurrentAsset.AssetId).FirstOrDefault();

                if (record != null)
                {
                    var isAllowed = await database.GetNextServiceLimitAsync(CurrentAsset.AssetId, d: GlobalSettings.LatestDiameter);

                    // An existing maintenance record is reused only while both the volume and the
                    // days since last service are under the limits. Volumes are compared at 3
                    // decimals.
                    if (Math.Round(record.VolumeSinceLastService, 3) < Math.Round(isAllowed.volume, 3) && record.DaysSinceLastService < isAllowed.days)
                    {
                        CurrentAssetFillingRecord = podHelpers.TranslateWethosingRecord(record);
                    }
                    else
                    {
                        await Shell.Current.DoContextAwareActionAsync(async (_, dialogService) =>
                        {
                            var userResponse = await dialogService.DisplayAlertAsync(String.Format(AppResources.MeteredDeliveryPage_UnitMaintenanceDueSingle, CurrentAsset.AssetId),
                            "New maintenance records now being applied.",
                            AppResources.Global_OkButtonText,
                            AppResources.Global_CancelButton);

                            // Cancelling the maintenance prompt keeps the existing record.
                            // Pressing OK leaves the filling record to be opened below.
                            if (!userResponse)
                            {
                                CurrentAssetFillingRecord = podHelpers.TranslateWethosingRecord(record);
                            }
                        });
                    }
                }
            }
            else
            {
                // Reached only when the BOL type is not a meter and no asset is set. The asset is
                // created directly without the lookup.
                using (UserDialogs.Instance.Loading(AppResources.MeteredDeliveryPage_CreatingWethousingActivity))
                {
                    CurrentAsset = await podService.CreateAssetAsync(rawBarcode: barcode,
                                                                    itemRefId: ItemRefId != Guid.Empty ? ItemRefId : Detail.ItemRefId,
                                                                    assetId: null, serialNumber: null,
                                                                    networkDescription: null, network2Description: null,
                                                                    assetOwner: null, falconcode: null, vin: null,
                                                                    macCode: null, equipmentType: null, assetType: null,
                                                                    capacity: Detail.RequestedDelivQty, assetGroup: null,
                                                                    barcode: barcode,
                                                                    transactionType: Detail.IsPickup ? TransactionActionType.Unfilling : TransactionActionType.Filling,
                                                                    bolNumber: Detail.BolNumber, bolItemNumber: Detail.NextDetailNumber,
                                                                    transactionDate: DateTime.Now, itemId: Detail.ItemID,
                                                                    itemDescription: Detail.ItemDesc, itemGroup: Detail.ItemGroupName,
                                                                    itemSubGroup: Detail.ItemSubGroupName, deviceDate: DateTime.Now);

                    if (CurrentAsset != null && GlobalSettings.AutoMetersEnabled != true)
                    {
                        UserDialogs.Instance.Toast(AppResources.MeteredDeliveryPage_AssetCreationSucceeded);
                    }
                }
                CurrentAssetFillingRecord.AssetId = CurrentAsset.AssetId;
                assetId = CurrentAsset.AssetId;
            }

            if (AssetFillingRecords == null)
            {
                // Lazily created so that the Any and Insert calls below never see null.
                AssetFillingRecords = new FullyObservableCollection<WetHosingViewModel>();
            }

            // we need a flag to know if we've spun up a new asset
            Boolean assetHasChanged = true;
            // Records are inserted at index 0, so the first one is the most recent. Reusing it
            // means no new record is opened and the asset counts as unchanged.
            if (AssetFillingRecords.Any())
            {
                CurrentAssetFillingRecord = AssetFillingRecords.FirstOrDefault();
                assetHasChanged = false;
            }
            else
            {
                try
                {
                    CurrentAssetFillingRecord = await podService.HandleNewWethosingRecord(_orderNumber, CurrentAsset.AssetId, Detail.ItemID,
                                                                                          Detail.DetailRefId, Detail.BOL!, (double)Detail.NextDetailNumber,
                                                                                          Detail.CustomerNumber, Compartment != null ? GetCompartment() : null,
                                    // 20 hrs, convert to seconds for TimeoutInterval
                                    TimeSpan.FromHours(20).TotalSeconds);
                }
                catch (Exception e)
                {
                    Logger.Error(e, e.StackTrace);
                    await Shell.Current.DoContextAwareActionAsync(async (_, dialogService) =>
                    {
                        await dialogService.DisplayAlertAsync(AppResources.Global_Error, e.Message, AppResources.Global_OkButtonText);
                    });

                    barcode = null;
                    return;
                }

                // SetMethodValue is 1 for opaque assets and 2 for all other fills.
                if (CurrentAsset is OpaqueAsset)
                {
                    CurrentAssetFillingRecord.FillMethod = EmptyFillAutoMethod.Text;
                    CurrentAssetFillingRecord.SetMethodValue = 1;
                }
                else if (Detail.IsPickup)
                {
                    CurrentAssetFillingRecord.FillMethod = ManualEmptyeFillAutoMethod.Text;
                    CurrentAssetFillingRecord.SetMethodValue = 2;
                }
                else
                {
                    // manual fill
                    CurrentAssetFillingRecord.FillMethod = ManualEmptyeFillAutoMethod.Text;
                    CurrentAssetFillingRecord.SetMethodValue = 2;
                }

                if ((CurrentAssetFillingRecord.IsEmptyFill ?? false)
                    || Detail.ResolvedItemSubGroup.ToUpper().StartsWith(GlobalSettings.PumpSubGroupPrefix)
                    )
                {
                    CustomFieldEmptyEntryView ed = new CustomFieldEmptyEntryView(new CustomFieldEmptyEntryViewModel()
                                                                                 {
                                                                                     AllowOverFill = (Int16)(this._allowOverfill ? 1 : 0),
                                                                                     FillWindow = $"Fill Range: {CurrentAssetFillingRecord.OpeningReading.ToString("F2")} - { AssetMaxFillAmount.ToString("F2")}",
                                                                                     Reading = Detail.RequestedDelivQty.ToString(),
                                                                                     SetMethodValue = CurrentAssetFillingRecord.SetMethodValue
                                                                                 });

                    await Shell.Current.DoContextAwareActionAsync(async (_, dialogService) =>
                    {
                        await dialogService.DisplayAlertAsync(AppResources.Global_Done, AppResources.Global_EntryCompleted, AppResources.Global_CloseButton);
                    });
                }
            }

            UserDialogs.Instance.HideLoading();
            if (!String.IsNullOrEmpty(CurrentAssetFillingRecord.BOL) || CurrentAsset is OpaqueAsset)
            {
                Detail.BOL = CurrentAssetFillingRecord.BOL;
            }

            if (!string.IsNullOrWhiteSpace(CurrentAssetFillingRecord.BOL) || CurrentAsset is OpaqueAsset)
            {
                Detail.BOL = CurrentAssetFillingRecord.BOL;
            }

            var data = AssetFillingRecords.ToList();

            // Recalculates every existing record before the current one is added.
            if (data.Count > 0)
            {
                foreach (WetHosingViewModel record in data)
                {
                    specialFillCalculations(record);
                }
            }

            // special handling for on-the-fly opaque fills,
            // close the fill right away, unless there are already asset filling records.
            if (CurrentAsset is OpaqueAsset oa && !AssetFillingRecords.Any() && Detail.IsPickup)
            {
                CurrentAssetFillingRecord.ClosingReading = 0;
            }
            if (CurrentAsset is OpaqueAsset && !AssetFillingRecords.Any() && Detail.IsPickup == false)
            {
                CurrentAssetFillingRecord.ClosingReading = Detail.RequestedDelivQty;
            }

            // Newest first, which the reuse of the first record above relies on.
            AssetFillingRecords.Insert(0, CurrentAssetFillingRecord);

            // A closing reading of 0 or a closed record finishes this asset. Otherwise the fill
            // limit is computed and meters start.
            if (CurrentAssetFillingRecord.ClosingReading == 0 || CurrentAssetFillingRecord.IsClosed == true)
            {
                await ResetForNextAsset();
            }
            else
            {
                CalculateMaxAssetFillInfo();
                await StartAutoMeters(assetHasChanged);
            }
        }

        /// <summary>
        /// Sets AssetMaxFillAmount to the smaller of remaining tank room and compartment quantity,
        /// and records which one limited it. For example, capacity 500 with 120 previously filled
        /// leaves 380. A compartment holding 300 then gives a max of 300 with type "compartment".
        /// </summary>
        private void CalculateMaxAssetFillInfo()
        {
            List<Tuple<Decimal, String>> maxFillAmountOptions = new List<Tuple<Decimal, String>>();

            // 999999.9 stands for no tank limit. It applies when there is no asset, zero capacity,
            // or a transient asset.
            Decimal capacity = CurrentAsset?.Capacity ?? 999999.9m;

            if (capacity == Decimal.Zero)
            {
                capacity = 999999.9m;
            }

            if (CurrentAsset?.AssetType?.Equals("transient", StringComparison.OrdinalIgnoreCase) == true)
            {
                capacity = 999999.9m;
            }

            // The previous fill reduces remaining room only when overfill is not allowed.
            Decimal currentFill = !this._allowOverfill ? this.CurrentAssetFillingRecord.PreviousFillQuantity : 0.00m;

            Decimal maxFillAmount = capacity - (currentFill);

            maxFillAmountOptions.Add(new Tuple<Decimal, String>(maxFillAmount, "tank"));

            Decimal compamrtmentQuantity;
            try
            {
                // A missing compartment uses a large fallback, so the tank limit wins. A failed
                // conversion falls back to 999999.9.
                compamrtmentQuantity = Convert.ToDecimal(Compartment?.Quantity ?? 999999.875);
            }
            catch
            {
                compamrtmentQuantity = 999999.9m;
            }
            maxFillAmountOptions.Add(new Tuple<Decimal, String>(compamrtmentQuantity, "compartment"));

            (Decimal max, String description) = maxFillAmountOptions.MinBy(t => t.Item1);
            this.AssetMaxFillAmount = max;
            this._maxFillType = description;
        }

        /// <summary>
        /// No-op by default. Derived classes that drive meters override it.
        /// </summary>
        protected virtual async Task StartAutoMeters(Boolean assetHasChanged = true)
        {
            await Task.CompletedTask;
        }

        private async Task CreateNewAsset(String barcode, BarcodeEntryMethod entryMethod)
        {
            using (UserDialogs.Instance.Loading(AppResources.MeteredDeliveryPage_CreatingWethousingActivity))
            {
                this.CurrentAsset = await this.podService.CreateAssetAsync(rawBarcode: barcode,
                                                                           itemRefId: (this.ItemRefId != Guid.Empty) ? this.ItemRefId : this.Detail.ItemRefId,
                                                                           assetId: null, serialNumber: null,
                                                                           networkDescription: null, network2Description: null,
                                                                           assetOwner: null, falconcode: null, vin: null,
                                                                           macCode: null, equipmentType: null, assetType: null,
                                                                           capacity: Detail.RequestedDelivQty, assetGroup: null, barcode: barcode,
                                                                           transactionType: Detail.IsPickup ? TransactionActionType.Unfilling : TransactionActionType.Filling,
                                                                           bolNumber: Detail.BolNumber, bolItemNumber: Detail.NextDetailNumber,
                                                                           transactionDate: DateTime.Now, itemId: Detail.ItemID,
                                                                           itemDescription: Detail.ItemDesc, itemGroup: Detail.ItemGroupName,
                                                                           itemSubGroup: Detail.ItemSubGroupName, deviceDate: DateTime.Now);

                if (this.CurrentAsset != null && GlobalSettings.AutoMetersEnabled != true)
                {
                    UserDialogs.Instance.Toast(AppResources.MeteredDeliveryPage_AssetCreationSucceeded);
                }
            }
        }
    }

}
