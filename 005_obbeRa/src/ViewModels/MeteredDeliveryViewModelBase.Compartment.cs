/*
 * Resolves a scanned compartment barcode into the selected compartment of a metered delivery or
 * pickup, swaps the order line to a substitute product, and works out how much can be filled into
 * the current asset. TrySetCompartment reports rejected scans and possible substitutions by
 * throwing typed exceptions for the caller to act on, and otherwise returns whether the selection
 * changed. PerformSubstitution rewrites the shared Detail record and the view model fields that
 * mirror it, then re-selects the compartment from _allCompartments. CalculateMaxAssetFillInfo
 * reads CurrentAsset, CurrentAssetFillingRecord and Compartment, so it gives a stale limit if run
 * before those are set. CreateNewAsset opens the new-asset page with the order's customer and
 * product context.
 */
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
using Humanizer;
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
            // Captured before forceRefresh clears the selection, so rescanning the same
            // compartment with forceRefresh still returns false even though Compartment is
            // reassigned.
            String currentCompartment = Compartment?.Compartment ?? "";
            if (forceRefresh)
                Compartment = null;

            // Only the stored names are trimmed, not the barcode, so "C1" matches a stored "C1 "
            // but a barcode with padding finds nothing.
            CompartmentViewModel scannedCompartment = _allCompartments.FirstOrDefault(c => c.Compartment.Trim().Equals(barcode, StringComparison.InvariantCultureIgnoreCase));

            List<String> compartmentsWithProductSelected;
            // Deliveries and pickups build this list differently: deliveries keep only
            // compartments that still hold the line's product (Quantity above zero), while pickups
            // also keep empty ones; both leave out the "other" compartment.
            if (!Detail.IsPickup)
            {
                compartmentsWithProductSelected = _allCompartments.Where(c => c.ItemRefId == Detail.ItemRefId && c.Quantity > 0 && !c.Compartment.Trim().Equals("other", StringComparison.OrdinalIgnoreCase))
                                                                  .Select(c => c.Compartment.Trim())
                                                                  .ToList();
                // A known compartment holding a different product is never selected; each path
                // below ends in an exception.
                if (scannedCompartment != null && scannedCompartment.ItemRefId != Detail.ItemRefId)
                {
                    // In every delivery rejection, a non-empty list of compartments already
                    // holding the exact product takes priority, so the caller can offer those
                    // instead of the scanned one.
                    if (_canSubstituteDelivery)
                    {
                        var substitutingItem = database.GetItem(scannedCompartment.ItemRefId);
                        var itemSubGroup = Detail.ResolvedItemSubGroup;

                        var productsForSubstitution = podHelpers.GetProductsForSubstitution(itemSubGroup);

                        // Acceptable compartment detected but no inventory found for compatible substitution to any compartment found
                        if (!productsForSubstitution.Any())
                        {
                            // No substitute exists for this sub-group, so the scan cannot be used
                            // at all.
                            if (compartmentsWithProductSelected.Any())
                                throw new SubstitutionWithExactProductException(null, scannedCompartment.Compartment.Trim(), compartmentsWithProductSelected, AppResources.MainPage_T2T_AssignCompartmentActionSheetText);

                            // The audit payload lists every compartment with its quantity and
                            // product, falling back to a not-found text when the item lookup
                            // returns null.
                            var payload = new { barcode, ProductCode, Compartments = _allCompartments.Select(c => new { Compartment = c.Compartment.Trim(), c.Quantity, ItemId = database.GetItem(c.ItemRefId)?.ItemId ?? AppResources.Global_NotFound }) };
                            database.CreateAuditRecord(JsonConvert.SerializeObject(payload), "INVALID_COMPARTMENT",
                                                       LogLevel.ERROR, Detail.DetailRefId, nameof(OrderDetail));
                            throw new NoCompatibleInventoryException();
                        }

                        // Compatible substitution compartment detected against other compartments found
                        if (!productsForSubstitution.Any(i => i.ItemRefID == scannedCompartment.ItemRefId))
                        {
                            // Substitutes exist, but the product in the scanned compartment is not
                            // among them.
                            if (compartmentsWithProductSelected.Any())
                                throw new SubstitutionWithExactProductException(null, scannedCompartment.Compartment.Trim(), compartmentsWithProductSelected, AppResources.MainPage_T2T_AssignCompartmentActionSheetText);

                            throw new IncompatibleProductException();
                        }

                        // Never null here, because the check above already confirmed a match for
                        // this ItemRefId.
                        var inv = productsForSubstitution.FirstOrDefault(i => i.ItemRefID == scannedCompartment.ItemRefId);

                        // A valid substitution compartment detected
                        // But an order has already been started
                        if (AssetFillingRecords.Any())
                        {
                            // Once filling records exist, the substitution is reported as coming
                            // after delivery started rather than before it.
                            if (compartmentsWithProductSelected.Any())
                                throw new SubstitutionWithExactProductException(null, scannedCompartment.Compartment.Trim(), compartmentsWithProductSelected, AppResources.MainPage_T2T_AssignCompartmentActionSheetText);

                            throw new SubstitutionAfterDeliveryException(inv, scannedCompartment.Compartment.Trim(), "Substitution");
                        }

                        // A valid substitution compartment detected
                        // A record is not yet saved
                        if (compartmentsWithProductSelected.Any())
                            throw new SubstitutionWithExactProductException(inv, scannedCompartment.Compartment, compartmentsWithProductSelected, AppResources.MainPage_T2T_AssignCompartmentActionSheetText);

                        // The substitute inventory goes with the exception so the caller can
                        // confirm it and pass it to PerformSubstitution.
                        throw new SubstitutionBeforeDeliveryException(inv, scannedCompartment.Compartment, AppResources.Global_Substitution);
                    }

                    // Substitution is not allowed, so a compartment holding another product is
                    // only an error, unless exact-product compartments can be offered.
                    if (compartmentsWithProductSelected.Any())
                        throw new SubstitutionWithExactProductException(null, barcode, compartmentsWithProductSelected, AppResources.MainPage_T2T_AssignCompartmentActionSheetText);

                    var errorData = new { barcode, ProductCode, Compartments = _allCompartments.Select(c => new { Compartment = c.Compartment.Trim(), c.Quantity, ItemId = database.GetItem(c.ItemRefId)?.ItemId ?? AppResources.Global_NotFound }) };
                    database.CreateAuditRecord(JsonConvert.SerializeObject(errorData), "INVALID_COMPARTMENT", LogLevel.ERROR, Detail.DetailRefId, nameof(OrderDetail));
                    throw new IncompatibleProductException();
                }

                // An unknown barcode is only an error when nothing is selected; if a compartment
                // is already selected and forceRefresh was false, the method falls through and
                // returns false, keeping the current one.
                if (Compartment == null && scannedCompartment == null)
                {
                    if (compartmentsWithProductSelected.Any())
                        throw new SubstitutionWithExactProductException(null, barcode, compartmentsWithProductSelected, "Select Compartment");

                    database.CreateAuditRecord($"Compartment {barcode} not found on truck", "MISSING_COMPARTMENT", LogLevel.WARNING,
                                               Detail.DetailRefId, nameof(OrderDetail));
                    throw new MissingCompartmentException(AppResources.MeteredDeliveryPage_MissingCompartmentExceptionMessageFormat.FormatWith(ItemDesc));
                }

                // Example: current "C1", scanned stored as "c1 " gives a trimmed, case-insensitive
                // match, so the result is false even though Compartment is reassigned.
                if (scannedCompartment != null)
                {
                    Compartment = scannedCompartment;
                    return !currentCompartment.Equals(scannedCompartment.Compartment.Trim(), StringComparison.OrdinalIgnoreCase);
                }
            }
            else
            {
                // Unlike the delivery list, names here are not trimmed before being passed on.
                compartmentsWithProductSelected = _allCompartments.Where(c => c.ItemRefId == Detail.ItemRefId && c.Quantity >= 0 && !c.Compartment.Trim().Equals("other", StringComparison.OrdinalIgnoreCase))
                                                                  .Select(c => c.Compartment).ToList();
                // Pickups have no substitution path: a compartment holding another product is
                // rejected outright.
                if (scannedCompartment != null && scannedCompartment.ItemRefId != Detail.ItemRefId)
                {
                    if (compartmentsWithProductSelected.Any())
                        throw new SubstitutionWithExactProductException(null, barcode, compartmentsWithProductSelected, "Select Compartment");

                    var errorData = new { barcode, ProductCode, Compartments = _allCompartments.Select(c => new { Compartment = c.Compartment.Trim(), c.Quantity, ItemId = database.GetItem(c.ItemRefId)?.ItemId ?? AppResources.Global_NotFound }) };
                    database.CreateAuditRecord(JsonConvert.SerializeObject(errorData), "INVALID_COMPARTMENT", LogLevel.ERROR, Detail.DetailRefId, nameof(OrderDetail));
                    throw new IncompatibleProductException();
                }

                // Pickups may use a compartment not yet listed: it is checked against the
                // vehicle's configured compartments, or accepted as-is when the vehicle lists
                // none.
                if (Compartment == null && scannedCompartment == null)
                {
                    if (_deliveryVehicle.Compartments.Any())
                    {
                        // Matched against the raw barcode without trimming either side, unlike the
                        // lookup in _allCompartments.
                        OrgAssetCompartmentDto foundCompartment = _deliveryVehicle.Compartments.FirstOrDefault(c => c.CompartmentId.Equals(barcode, StringComparison.OrdinalIgnoreCase));
                        if (foundCompartment != null)
                        {
                            // A new empty entry for the line's product is added to
                            // _allCompartments, so later scans of the same barcode find it
                            // directly.
                            scannedCompartment = new CompartmentViewModel()
                            {
                                Compartment = foundCompartment.CompartmentId.Trim(),
                                ItemRefId = Detail.ItemRefId,
                                ProductCode = Detail.ItemID,
                                Quantity = 0
                            };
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
                        // With no configured compartments to check against, any barcode becomes a
                        // new compartment.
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

            // Reached only when a compartment was already selected and the barcode matched
            // nothing.
            return false;
        }

        /// <summary>
        /// Applies a confirmed substitution: it audits the swap, may ask about a missing BOL, then
        /// rewrites the order line to the substitute product and re-selects the compartment.
        /// </summary>
        private async Task PerformSubstitution(String compartment, Inventory inv)
        {
            database.CreateAuditRecord($"Product {Detail.ItemID} substituted with {inv.ItemID} in compartment {compartment}",
                                       "PRODUCT_SUBSTITUTION", LogLevel.INFO, Detail.DetailRefId, nameof(OrderDetail));
            // The line is left unchanged if no BOL is on record for the substitute and GetNoBol
            // returns false; that case is still audited above.
            if (_requireBol)
            {
                var listOfBols = database.GetBolNumbers(inv.ItemRefID, false);

                if (!listOfBols.Any() && !(await GetNoBol(listOfBols, inv.ItemRefID, inv.ItemID, _orderNumber)))
                {
                    return;
                }
            }

            // Looked up with the substitute's ItemRefID, so the notes loaded below belong to the
            // substituted-in product.
            var originalItem = database.GetItem(inv.ItemRefID);

            // Each Original and Customer field is filled only while empty, so repeated
            // substitutions keep the first product's values instead of overwriting them with an
            // earlier substitute.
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
            // BOL numbers are looked up per product (see GetBolNumbers above), so the old line's
            // BOL is cleared rather than carried over to the new product.
            Detail.BOL                     = null;

            database.SaveOrderDetailInfo(Detail);

            // Copies the saved line onto the view model's own properties so bound fields show the
            // substitute.
            ItemRefId                      = inv.ItemRefID;
            ItemDesc                       = Detail.ItemDesc;
            ProductCode                    = Detail.ResolvedItemId;
            LineNotes                      = Detail.LineNotes;
            ItemNotes                      = originalItem?.ItemNotes ?? String.Empty;

            // Rebuilt for the new ItemRefId, so the BOL choices match the substituted product.
            BuildBolList(Detail.ItemRefId, false);

            // Looked up again by name, without trimming the argument, the same way as in
            // TrySetCompartment.
            CompartmentViewModel scannedCompartment = _allCompartments.FirstOrDefault(c => c.Compartment.Trim().Equals(compartment, StringComparison.InvariantCultureIgnoreCase));
            Compartment = scannedCompartment;
        }

        /// <summary>
        /// Sets AssetMaxFillAmount to the lower of the tank headroom and the compartment quantity,
        /// and records in _maxFillType which of the two set the limit.
        /// </summary>
        private void CalculateMaxAssetFillInfo()
        {
            List<Tuple<Decimal, String>> maxFillAmountOptions = new List<Tuple<Decimal, String>>();

            // 999999.9 stands for no capacity limit; it is also used when capacity is zero or the
            // asset type is "transient".
            Decimal capacity = CurrentAsset?.Capacity ?? 999999.9m;

            if (capacity == Decimal.Zero)
            {
                capacity = 999999.9m;
            }

            if (CurrentAsset?.AssetType?.Equals("transient", StringComparison.OrdinalIgnoreCase) == true)
            {
                capacity = 999999.9m;
            }

            // With overfill allowed the previous fill is ignored, so the tank limit becomes the
            // full capacity.
            Decimal currentFill = !this._allowOverfill ? this.CurrentAssetFillingRecord.PreviousFillQuantity : 0.00m;

            // Example: capacity 1000 and previous fill 300 give 700 for "tank".
            Decimal maxFillAmount = capacity - (currentFill);

            maxFillAmountOptions.Add(new Tuple<Decimal, String>(maxFillAmount, "tank"));

            Decimal compartmentQuantity;
            try
            {
                // Without a selected compartment the fallback is a large value, so the tank limit
                // wins; a failed conversion falls back to 999999.9.
                compartmentQuantity = Convert.ToDecimal(Compartment?.Quantity ?? 999999.875);
            }
            catch
            {
                compartmentQuantity = 999999.9m;
            }
            maxFillAmountOptions.Add(new Tuple<Decimal, String>(compartmentQuantity, "compartment"));

            (Decimal max, String description) = maxFillAmountOptions.MinBy(t => t.Item1);
            // Continuing the example, a compartment quantity of 500 is below 700, so the maximum
            // is 500 and the type is "compartment".
            this.AssetMaxFillAmount = max;
            this._maxFillType = description;
        }

        /// <summary>
        /// Does nothing here; subclasses override it to start meters, and assetHasChanged tells
        /// them whether the asset changed.
        /// </summary>
        protected virtual async Task StartAutoMeters(Boolean assetHasChanged = true)
        {
            await Task.CompletedTask;
        }

        /// <summary>
        /// Passes the barcode, how it was entered, and the customer and product context so the new
        /// asset page can fill in its fields.
        /// </summary>
        private async Task CreateNewAsset(String barcode, BarcodeEntryMethod entryMethod)
        {
            var navParams = new NavigationParameters
            {
                {"barcode", barcode},
                {"customerRefId", _customerRefId},
                {"customerId", _customerAccountNumber},
                {"assetClass", _detail.ItemSubGroupName},
                {"lastDeliveredProductId", _detail.ItemID},
                {"parentAccountNumber", _parentAccountNumber},
                {"dropSale", _isDropSale},
                {"entryMethod", entryMethod},
                {"itemGroup", _detail.ItemGroupName}
            };

            // Requests modal navigation; on failure an alert shows the exception's message and no
            // asset is created here.
            var navigationResult = await navigationService.NavigateAsync("NavigationPage/NewAssetPage", navParams, true);
            if (!navigationResult.Success)
                await userPrompts.AlertAsync(string.Format(AppResources.Global_GenericNavigationErrorFormat, "new asset page", navigationResult.Exception.Message));
        }
    }

}
