/*
 * Handles a barcode entered during a metered delivery. The prefix is stripped, and the code may
 * set a compartment or handle product substitution, enforce a required BOL, and treat a rescan of
 * the current hose asset specially. It also guards refills of assets that were already filled,
 * resets state for the next asset and hands off to CheckBarcodeAsync. Most early exits call
 * OnBarcodeProcessed, but some paths do not, such as a scanner or camera rescan of the current
 * asset or a successful check. A static stopwatch tracks repeat scans across calls. GetNoBol
 * confirms a delivery without a BOL, gathers an optional BOL number and remaining quantity, and
 * writes an audit record.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using obbeRa.Components.Extensions;
using obbeRa.Extensions;
using obbeRa.Models;
using obbeRa.Models.DataModel;
using static obbeRa.Models.DataModel.Audit;
using obbeRa.Models.Exceptions;
using obbeRa.Models.ViewModels;
using obbeRa.Resources;
using Humanizer;
using MoreLinq.Extensions;
using MvvmHelpers;

namespace obbeRa.ViewModels
{
    public abstract partial class MeteredDeliveryViewModelBase : DeliveryViewModelBase
    {
        /// <summary>
        /// A non-null asset with a satisfied compartment skips the compartment and BOL stage and
        /// goes straight to the rescan and refill checks.
        /// </summary>
        public async Task ProcessBarcode(string rawBarcode, BarcodeEntryMethod entryMethod, bool forceCompartmentRefresh = false, Asset asset = null)
        {
            var barcode = podHelpers.GetBarcodeWithoutPrefix(rawBarcode);

            // If no barcode was entered, we'll just treat this as a "next" swipe
            if (string.IsNullOrWhiteSpace(barcode))
            {
                OnBarcodeProcessed();
                return;
            }

            // The block runs when no asset was supplied or a required compartment is still unset;
            // for example, a supplied asset with CompartmentRequired false skips it entirely.
            if (asset == null || (CompartmentRequired && Compartment == null))
            {
                if (CompartmentRequired)
                {
                    // Starts true so every caught exception and the successful compartment return
                    // are signalled by the finally block; it becomes false only when the barcode
                    // is not a compartment and falls through.
                    var compartmentHandled = true;

                    try
                    {
                        // A true result means the barcode selected a compartment, so processing
                        // stops here and the finally block signals completion.
                        if (TrySetCompartment(barcode.Trim(), forceCompartmentRefresh))
                            return;

                        compartmentHandled = false;
                    }
                    catch (NoCompatibleInventoryException e)
                    {
                        await userPrompts.AlertAsync(e.Message, AppResources.MeteredDeliveryPage_SubstitutionProblemAlertTitle);
                        // Makes the view re-read the compartment text after a rejected compartment
                        // scan.
                        RaisePropertyChanged(nameof(CompartmentString));
                        return;
                    }
                    catch (IncompatibleProductException e)
                    {
                        await userPrompts.AlertAsync(e.Message, AppResources.InvMgmtOpsPage_InvalidCompartment);
                        RaisePropertyChanged(nameof(CompartmentString));
                        return;
                    }
                    catch (MissingCompartmentException e)
                    {
                        await userPrompts.AlertAsync(e.Message, AppResources.InvMgmtOpsPage_MissingCompartment);
                        RaisePropertyChanged(nameof(CompartmentString));
                        return;
                    }
                    catch (SubstitutionWithExactProductException e)
                    {
                        // With no substitute product, the user only gets an alert listing the
                        // available compartments; with one, they are asked whether to substitute.
                        if (e.SubstituteProduct == null)
                        {
                            await userPrompts.AlertAsync(
                                          string.Format(
                                                        AppResources.MeteredDeliveryPage_SubstitutionWithExactMatchAlertTextFormat
                                                                    .UnescapeFormattingCharacters(),
                                                        Detail.ItemDesc,
                                                        e.Compartment,
                                                        e.AvailableCompartments.Humanize(AppResources.Global_And),
                                                        e.AvailableCompartments.Humanize(AppResources.Global_Or)),
                                          e.Message,
                                          AppResources.Global_Ok);
                        }
                        else
                        {
                            var result = await userPrompts.ConfirmAsync( 
                                             string.Format( 
                                                           AppResources.MeteredDeliveryPage_SubstitutionAlertConfirmTextFormat  
                                                                       .UnescapeFormattingCharacters(),
                                                           Detail.ItemDesc,
                                                           e.AvailableCompartments.Humanize(AppResources.Global_And),
                                                           e.SubstituteProduct.ItemDescription),
                                             AppResources.MeteredDeliveryPage_SubstitutionAlertConfirmTitle,
                                             AppResources.Global_Yes,
                                             AppResources.Global_No);

                            // Declining leaves the product unchanged, and the method still returns
                            // without processing the barcode as an asset.
                            if (result)
                                await PerformSubstitution(e.Compartment, e.SubstituteProduct);
                        }

                        return;
                    }
                    catch (SubstitutionBeforeDeliveryException e)
                    {
                        var result = await userPrompts.ConfirmAsync(
                                         string.Format(AppResources.MeteredDeliveryPage_SubstituteBeforeDeliveryConfirmTextFormat,
                                             Detail.ItemDesc,
                                             e.SubstituteProduct.ItemDescription),
                                         AppResources.MeteredDeliveryPage_SubstitutionAlertConfirmTitle,
                                         AppResources.Global_Yes,
                                         AppResources.Global_No);

                        if (result)
                        {
                            await PerformSubstitution(e.Compartment, e.SubstituteProduct);
                        }

                        return;
                    }
                    catch (SubstitutionAfterDeliveryException e)
                    {
                        var result = await userPrompts.ConfirmAsync(
                                         string.Format(AppResources.MeteredDeliveryPage_SubstituteAfterDeliveryConfirmTextFormat,
                                             _detail.ItemDesc),
                                         AppResources.MeteredDeliveryPage_SubstitutionAlertConfirmTitle,
                                         AppResources.Global_Yes,
                                         AppResources.Global_No);

                        if (result)
                        {
                            // After delivery, the substitution is first audited and then saved
                            // with SaveForSubstitution, unlike the before-delivery path, which
                            // calls PerformSubstitution.
                            database.CreateAuditRecord(
                                $"Product {Detail.ItemDesc} substituted with {e.SubstituteProduct.ItemDescription} in compartment {e.Compartment}",
                                "PRODUCT_SUBSTITUTION",
                                LogLevel.Information,
                                Detail.DetailRefId);

                            await SaveForSubstitution(e.SubstituteProduct, e.Compartment);
                        }

                        return;
                    }
                    finally
                    {
                        // Signals completion after every path through the compartment handling,
                        // including the early return on a successful compartment set and each
                        // handled exception, but not when the barcode falls through to asset setup.
                        // Exceptions of other types still propagate after this runs.
                        if (compartmentHandled)
                            OnBarcodeProcessed();
                    }
                }

                // This is reached when no compartment is required, or the barcode was not a
                // compartment, and stops processing until a BOL is chosen.
                if (_requireBol && BOL == null)
                {
                    await userPrompts.AlertAsync(AppResources.MeteredDeliveryPage_BolRequiredAlertText, AppResources.Global_BOLRequired);
                    OnBarcodeProcessed();
                    return;
                }
            }

            // Matches a rescan of the current hose's barcode case-insensitively; a null _asset
            // counts as non-transient because its type becomes an empty string.
            if (_currentWetHosing?.Barcode.Equals(barcode, StringComparison.OrdinalIgnoreCase) == true &&
                !(_asset?.AssetType ?? "").Equals("transient", StringComparison.OrdinalIgnoreCase))
            {
                if (UseAutoMeters)
                {
                    // With no flow detected, the rescan restarts the automatic meters.
                    if (_noFlowCondition)
                    {
                        await StartAutoMeters();
                        OnBarcodeProcessed();
                    }
                    else if (entryMethod == BarcodeEntryMethod.UndeliveredAssets ||
                             entryMethod == BarcodeEntryMethod.AlreadyFilledAssets)
                    {
                        OnBarcodeProcessed();
                    }
                    else if (entryMethod == BarcodeEntryMethod.Scanner ||
                             entryMethod == BarcodeEntryMethod.Camera)
                    {
                        // A scanner or camera rescan advances to the next asset; this branch does
                        // not call OnBarcodeProcessed itself, and any other entry method takes no
                        // action before the return.
                        await NextAssetHandler();
                    }
                }
                else
                {
                    OnBarcodeProcessed();
                }

                return;
            }
            else
            {
                // Starts true so that, without auto meters, only the refill check below can block
                // the new barcode.
                var result = true;

                if (UseAutoMeters)
                    result = await PrepareMetersForNewBarcode();

                if (!result)
                {
                    OnBarcodeProcessed();
                    return;
                }

                // The comparison ignores case using the current culture, so "abc1" matches a
                // previous fill of "ABC1".
                if (_previousAssetFills.Contains(barcode, StringComparer.Create(CultureInfo.CurrentCulture, ignoreCase: true)))
                {
                    switch (entryMethod)
                    {
                        case BarcodeEntryMethod.Keyboard:
                            // Keyboard entry asks the user to confirm the refill, and the answer
                            // decides whether processing continues.
                            result = await userDialogs.ConfirmAsync(AppResources.MeteredDeliveryPage_RefillAssetConfirmText, AppResources.MeteredDeliveryPage_RefillAssetConfirmTitle, AppResources.Global_Yes, AppResources.Global_No);
                            break;

                        case BarcodeEntryMethod.Scanner:
                        case BarcodeEntryMethod.Camera:
                            // The first repeat scan shows a toast, starts the stopwatch and is
                            // rejected. A second scan at 4 s gives 4 < 10, so the result is true
                            // and the refill goes ahead. A second scan at 15 s is rejected and
                            // resets the stopwatch, so the next scan shows the toast again.
                            result = false;

                            // Ignore very quick repeated scans
                            if (_repeatScanStopwatch.IsRunning)
                            {
                                _repeatScanStopwatch.Stop();
                                result |= _repeatScanStopwatch.Elapsed < TimeSpan.FromSeconds(10);
                                _repeatScanStopwatch.Reset();
                            }
                            else
                            {
                                userPrompts.Toast(AppResources.MeteredDeliveryPage_AssetAlreadyScannedToastMessage,
                                                  TimeSpan.FromSeconds(8),
                                                  textColor: Color.Yellow,
                                                  backgroundColor: Color.DimGray);
                                _repeatScanStopwatch.Restart();
                            }

                            break;

                        default:
                            // Other entry methods, such as picking from the asset lists, proceed
                            // with the refill without asking.
                            result = true;
                            break;
                    }
                }
                else
                {
                    // A barcode that was not previously filled clears any pending repeat window,
                    // so it cannot carry over to a different asset.
                    _repeatScanStopwatch.Stop();
                    _repeatScanStopwatch.Reset();
                }

                if (result)
                {
                    // If the reset fails, the current record and barcode are cleared so that no
                    // partial state for the new asset remains.
                    if (!await ResetForNextAsset(false))
                    {
                        CurrentAssetFillingRecord = null;
                        Barcode = string.Empty;
                        OnBarcodeProcessed();
                        return;
                    }
                }
                else
                {
                    OnBarcodeProcessed();
                    return;
                }
            }

            try
            {
                // On success, only the progress dialog is hidden. On any exception, the error is
                // logged, the record and barcode are cleared, and completion is signalled.
                await CheckBarcodeAsync(barcode, entryMethod, asset);
                HideProgressDialog();
            }
            catch (Exception e)
            {
                instrumentation.Error($"Error setting up barcode '{barcode}'", e);
                CurrentAssetFillingRecord = null;
                Barcode = string.Empty;
                OnBarcodeProcessed();
            }
        }

        /// <summary>
        /// Static, so one repeat-scan window is shared by every instance of this view model and its
        /// subclasses.
        /// </summary>
        private static readonly Stopwatch _repeatScanStopwatch = new Stopwatch();

        /// <summary>
        /// Returns false only when the user declines the first confirmation and true otherwise;
        /// bolsForProduct must not be null because Any is called on it.
        /// </summary>
        private async Task<bool> GetNoBol(List<BolViewModel> bolsForProduct, Guid itemRefId, string itemId, string orderNumber)
        {
            // No BOLs defined.  Ask user to confirm that BOLs are never going to be assigned
            // to this order.
            if (!await userPrompts.ConfirmAsync(
                    AppResources.MeteredDeliveryPage_NoBOLsConfirmText,
                    AppResources.MeteredDeliveryPage_NoBOLsConfirmTitle,
                    AppResources.Global_Yes,
                    AppResources.Global_No))
                return false;

            string noBolKeyboard = database.GetPreferenceValue<string>(AppConstants.g_BOL_KEYBOARD_TYPE_PREFERENCE_KEY, AppConstants.g_BOL_KEYBOARD_TYPE_DEFAULT_VALUE);

            var noBol = "NOBOL";
            // The preference value "alpha" selects keyboard type 0, and any other value selects 3.
            var keyboardType = noBolKeyboard == "alpha" ? 0 : 3;

            var result = await userPrompts.PromptAsync(
                             AppResources.MeteredDeliveryPage_HaveBolPromptText,
                             AppResources.MeteredDeliveryPage_HaveBolPromptTitle,
                             AppResources.Global_Next,
                             AppResources.Global_Cancel,
                             "NOBOL",
                             keyboardType);

            // If the prompt is cancelled or the entry is blank, the BOL number stays "NOBOL".
            if (result.Ok)
            {
                var bolNum = (result.Text ?? "").Trim();

                if (!string.IsNullOrWhiteSpace(bolNum))
                    noBol = bolNum;
            }

            // The default quantity is used when no BOL number was given or when the quantity
            // prompt is cancelled or its text does not parse.
            var qty = 99999.0;

            if (noBol != "NOBOL")
            {
                result = await userPrompts.PromptAsync(
                             AppResources.MeteredDeliveryPage_BolRemainingQuantityPromptText,
                             AppResources.MeteredDeliveryPage_BolRemainingQuantityPromptTitle,
                             AppResources.Global_Ok,
                             AppResources.Global_Cancel,
                             "0",
                             4);

                if (result.Ok)
                {
                    // The text is parsed with the current culture; for example, an entry of " 250
                    // " is trimmed and gives 250.
                    if (double.TryParse((result.Text ?? "").Trim(), out var value))
                        qty = value;
                }
            }

            // Don't create the BOL if there are BOLs already defined for the product,
            // this is because we need to make sure the user knows which BOLs are actually valid (e.g. it's
            // not another customer's BOL).  By not creating it, if the user performs another delivery and scans
            // the same BOL in, the app won't have to guess what the remaining quantity should be as after this
            // first delivery, there should now be a valid BOL record to be used for the breakdown.
            if (!bolsForProduct.Any())
            {
                podHelpers.UpdateBolInventory(itemRefId, noBol, qty);
            }

            // The audit record is written whether or not the BOL inventory was updated above.
            database.CreateAuditRecord(
                $"NOBOL Delivery for item {itemId} on order {orderNumber}. BOL={noBol}",
                "NOBOL_DELIVERY",
                LogLevel.Information,
                Detail.DetailRefId);

            return true;
        }
    }
}
