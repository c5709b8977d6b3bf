/*
 * Adds to the metered delivery view model the capture of a required photo and reason when an asset
 * is not filled, the loading of a delivery detail into bindable properties and asset filling
 * records, and small helpers for scanning, progress display and event cleanup. The no-fill flow
 * runs wholly on the main thread. It writes the chosen reason into both the passed filling record
 * and CurrentAssetFillingRecord before saving the photo against the order detail. PopulateValues
 * reads _detail and the Asset and AssetReading tables, builds a WetHosingViewModel per filling
 * record and records non-transient barcodes in _previousAssetFills.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using Acr.UserDialogs;
using Unity;
using Unity.Resolution;
using obbeRa.Services.Interfaces;
using obbeRa.Models;
using obbeRa.Models.DataModel;
using obbeRa.Components;
using obbeRa.Components.Extensions;
using obbeRa.Models.ViewModels;
using obbeRa.Models.ViewModels.DataPreservation;
using obbeRa.Resources;
using obbeRa.Views;
using BarcodeScanning.Components;
using Humanizer;
using Newtonsoft.Json;
using MoreLinq;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace obbeRa.ViewModels
{
    public abstract partial class MeteredDeliveryViewModelBase : DeliveryViewModelBase
    {
        #region Fields
        /// <summary>
        /// Static, so one flag is shared by all instances of this class and its subclasses;
        /// OnBarcodeProcessed sets it back to true while clearing IsBusy.
        /// </summary>
        protected static bool _isSafeToScan = true;
        #endregion

        #region Methods
        #region Asset Filling
        /// <summary>
        /// Loops until a no-fill photo is captured and saved, so the driver cannot leave this step
        /// without a photo unless the device cannot take pictures. Only the camera cancel and the
        /// reason dialogs return to the camera. Capture errors show an alert and then retry the
        /// camera, except an unsupported camera, which ends the step.
        /// </summary>
        private async Task GetZeroFillAssetPhoto(AssetFillingRecord fillingRecord)
        {
            // Stays null after a camera cancel or a capture error; with goOn it drives the loop
            // condition, which repeats while no photo is held or goOn is false.
            FileResult orderPhoto = null;
            var goOn = true;

            await userDialogs.AlertAsync(
                AppResources.MeteredDeliveryPage_NoFillAssetPhotoRequiredAlertText,
                AppResources.StopViewModel_RejectPhotoRequiredAlertTitle,
                AppResources.Global_Ok);

            // The whole capture loop, dialogs included, runs in this main-thread callback, and the
            // outer await finishes only when the loop ends or the unsupported-camera branch
            // returns from the callback.
            await Device.InvokeOnMainThreadAsync(async () =>
            {
            do
            {
                // Reset on each pass so a false left by a cancelled reason or a failed save does
                // not carry into the next attempt.
                goOn = true;
                try
                {
                    // The camera title uses CurrentAssetFillingRecord's asset id, not the passed
                    // fillingRecord.
                    orderPhoto = await MediaPicker.CapturePhotoAsync(new MediaPickerOptions { Title = $"Asset {CurrentAssetFillingRecord.AssetId}" });

                    // User canceled
                    if (orderPhoto == null) goOn = false;
                }
                catch (FeatureNotSupportedException fnsEx)
                {
                    // Feature is not supported on the device
                    goOn = true;
                    orderPhoto = null;

                    await userDialogs.AlertAsync(
                        AppResources.MeteredDeliveryPage_NoFillAssetPhotoNotSupportedAlertText,
                        AppResources.Global_Error,
                        AppResources.Global_Ok);

                    instrumentation.Error($"Capture asset images: 'take picture' is not supported on this device (asset={CurrentAssetFillingRecord.AssetId}): {fnsEx.Message}");
                    // Leaves only the main-thread callback, the method's last step, so an
                    // unsupported camera ends the step with no photo and no reason stored.
                    return;
                }
                catch (PermissionException pEx)
                {
                    // orderPhoto stays null, so after the alert the loop reopens the camera; each
                    // further denial repeats the alert.
                    orderPhoto = null;
                    goOn = true;

                    await userDialogs.AlertAsync(
                        AppResources.StopViewModel_RejectPhotoNotAllowedTextFormat.UnescapeFormattingCharacters(),
                        AppResources.Global_Error,
                        AppResources.Global_Ok);

                    instrumentation.Error($"Capture asset images: permission was not granted to capture images (asset={CurrentAssetFillingRecord.AssetId}): {pEx.Message}");
                }
                catch (Exception ex)
                {
                    goOn = true;
                    orderPhoto = null;

                    await userDialogs.AlertAsync(
                        AppResources.StopViewModel_RejectPhotoCaptureErrorTextFormat.UnescapeFormattingCharacters(),
                        AppResources.Global_Error,
                        AppResources.Global_Ok);

                    instrumentation.Error($"Capture asset images: an error occurred (asset={CurrentAssetFillingRecord.AssetId}): {ex.Message}");
                }

                if (orderPhoto != null)
                {
                    try
                    {
                        // Stays empty when no reason codes exist; the photo is then saved with an
                        // empty reason and neither record's Comments changes.
                        var noFillReasonCode = "";

                        if (_noFillReasonCodes.Any())
                        {
                            // Changes the shared list itself, so the Other option is added once
                            // and kept for later calls; the Contains check prevents a duplicate.
                            if (!_noFillReasonCodes.Contains(AppResources.Global_Other)) _noFillReasonCodes.Add(AppResources.Global_Other);

                            // The rest of this block stays on the main thread.
                            await Task.Delay(250);

                            noFillReasonCode = await userDialogs.ActionSheetAsync(
                                "Why did you not fill this unit?",
                                AppResources.Global_Cancel,
                                null,
                                null,
                                _noFillReasonCodes.ToArray());

                            // ActionSheetAsync returns the cancel button's text when cancel is
                            // chosen.
                            if (noFillReasonCode == AppResources.Global_Cancel)
                            {
                                await userDialogs.AlertAsync(
                                    "You have to explain why you didn't fill this unit.",
                                    AppResources.Global_Alert,
                                    AppResources.Global_Ok);

                                goOn = false;
                                // In a do-while, continue jumps to the loop condition; with a
                                // photo held and goOn false it loops, takes a new photo and
                                // discards this one.
                                continue;
                            }

                            if (noFillReasonCode.Equals(AppResources.Global_Other, StringComparison.OrdinalIgnoreCase))
                            {
                                var result = await userDialogs.PromptAsync(
                                    "Why did you not fill this unit?",
                                    AppResources.Global_Reason,
                                    AppResources.Global_Save,
                                    AppResources.Global_Cancel,
                                    AppResources.Global_EnterReason,
                                    InputType.Default);

                                // A cancelled prompt, or an entry whose trimmed length is below
                                // _minimumOtherLength, is rejected; with a minimum of 5, "  ab "
                                // trims to length 2 and fails.
                                if (!result.Ok || result.Text.Trim().Length < _minimumOtherLength)
                                {
                                    await userDialogs.AlertAsync(
                                        "You have to explain why you didn't fill this unit.",
                                        AppResources.Global_Alert,
                                        AppResources.Global_Ok);

                                    goOn = false;
                                    continue;
                                }

                                // The stored reason becomes the option text, a pipe, then the
                                // trimmed entry: option Other with entry Gate locked gives
                                // Other|Gate locked.
                                noFillReasonCode += $"|{result.Text.Trim()}";
                            }

                            fillingRecord.Comments = noFillReasonCode;
                            CurrentAssetFillingRecord.Comments = noFillReasonCode;
                        }

                        // Saved under AssetNoFill- plus the asset id, labelled No Fill with the
                        // reason, and attached to the order detail through _detail.DetailRefId.
                        await photoHelpers.SavePhotoAsync(orderPhoto, $"AssetNoFill-{CurrentAssetFillingRecord.AssetId}", "No Fill", noFillReasonCode, _detail.DetailRefId, "OrderDetail", 1200);
                    }
                    catch (Exception ex)
                    {
                        // A failed save also sets goOn false, so after the alert the loop reopens
                        // the camera and asks for the reason again.
                        goOn = false;

                        instrumentation.Error($"Capture customer images: an error occurred saving images to the database (asset={CurrentAssetFillingRecord.AssetId}): {ex.Message}");

                        await userDialogs.AlertAsync(
                            string.Format(AppResources.StopViewModel_RejectPhotoSaveErrorTextFormat.UnescapeFormattingCharacters(), ex.Message),
                            AppResources.Global_Error,
                            AppResources.Global_Ok);
                    }
                }
            } while (orderPhoto == null || !goOn);
            });
        }
        #endregion

        /// <summary>
        /// Empty hooks that subclasses may override; the base versions do nothing.
        /// </summary>
        protected virtual void ResetMeterService() { }
        protected virtual void CloseoutRegister() { }

        /// <summary>
        /// Re-enables scanning and clears the busy state once a barcode has been handled.
        /// </summary>
        protected void OnBarcodeProcessed()
        {
            IsBusy = false;
            _isSafeToScan = true;
        }

        protected void ShowProgressDialog()
        {
            // Does nothing when no progress dialog was created.
            if (_progressDialog != null) _progressDialog.Show();
        }

        protected void HideProgressDialog()
        {
            if (_progressDialog != null) _progressDialog.Hide();
        }

        protected virtual void OnMeterConnectionError() { }

        public override void Dispose()
        {
            // Unsubscribes from BarcodeEvent only when a subscription token was stored.
            if (barcodeToken != null) eventAggregator.GetEvent<BarcodeEvent>().Unsubscribe(barcodeToken);
        }
        #endregion

        #region Helper Methods
        /// <summary>
        /// _init is true only while values are copied; the finally block clears it, raises
        /// AssetFillingRecords and AssetFillingTotal changes and refreshes the footer even if
        /// loading throws part way.
        /// </summary>
        private void PopulateValues()
        {
            try
            {
                _init = true;

                DeliverQty = _detail.ResolvedDeliveredQuantity;
                OrderQty = _detail.ResolvedOrderedQuanity;
                BackorderedQuantity = _detail.BackorderQuantity;
                // Shows the harmonized customer description and code instead of the internal ones
                // when _showCustomerProductInfo is set.
                ItemDesc = _showCustomerProductInfo ? _detail.HarmonizedProductDescription : _detail.ItemDesc;
                ProductCode = _showCustomerProductInfo ? _detail.HarmonizedProductCode : _detail.ItemID;
                ItemRefId = _detail.ItemRefId;
                UOM = _detail.Uom;

                var lineNotes = (_detail.LineNotes ?? "").Trim();

                // A negative ordered quantity marks a pickup: the upper-cased pickup text between
                // triple asterisks goes on its own line above the notes, so notes "Gate code" end
                // up on the second line; null notes leave the banner and a trailing newline.
                if (OrderQty < 0)
                    lineNotes = $"***{AppResources.MeteredDeliveryPage_PickupNotes.ToUpper()}***\n{lineNotes}";

                LineNotes = lineNotes;

                // Asset Filling Records
                var assets = database.GetTable<Asset>().Select(a => new AssetRefIdTypeTuple(a.AssetRefId, a.AssetType)).Distinct(new AssetRefIdTypeTupleEqualityComparer()).ToList();
                var readings = database.GetTable<AssetReading>().ToList();

                foreach (var ar in _detail.AssetFillingRecords)
                {
                    // Null when no asset has this ref id; SingleOrDefault throws
                    // InvalidOperationException when more than one tuple shares it.
                    var type = assets.SingleOrDefault(a => a.AssetRefId == ar.AssetRefId)?.AssetType;
                    var readingsForAsset = readings.Where(r => r.AssociatedObjectRefId == ar.AssetFillingRecordRefId).ToList();
                    // Resolves a new view model per record from the container, passing the record
                    // as the assetFill constructor argument.
                    var w = App.IocContainer.Resolve<WetHosingViewModel>(new ParameterOverride("assetFill", ar));

                    // A missing type falls back to vehicle; only tank, in any case, makes IsTank
                    // true.
                    w.IsTank = (type ?? "vehicle").ToLowerInvariant() == "tank";
                    w.AssetReadings = readingsForAsset;
                    w.CanEdit = CanEdit;

                    AssetFillingRecords.Add(w);
                    // A null type is not equal to transient, so barcodes of unknown assets are
                    // also recorded.
                    if (!string.Equals(type, "transient", StringComparison.OrdinalIgnoreCase))
                    {
                        _previousAssetFills.Add(w.Barcode);
                    }
                }

                assets = null;
                readings = null;

                // Stick Readings
                _stickReadings = _detail.StickReadings;
            }
            finally
            {
                RaisePropertyChanged(nameof(AssetFillingRecords));
                RaisePropertyChanged(nameof(AssetFillingTotal));
                UpdatePageFooter();
                _init = false;
            }
        }

        /// <summary>
        /// Predicate selecting compartments whose ItemRefId equals _itemRefId.
        /// </summary>
        private bool CompareByCompartmentItemRefId(CompartmentViewModel c) => c.ItemRefId == _itemRefId;

        /// <summary>
        /// Snapshot of one wet hosing entry with the current compartment and BOL number; each is
        /// null when Compartment or BOL is unset.
        /// </summary>
        private WetHosingDataPreserver ConvertToPreserver(WetHosingViewModel input) => new WetHosingDataPreserver
        {
            AssetFill = input.GetFillingRecord(),
            IsNew = input.IsNew,
            IsManual = input.IsManual,
            BeginAmount = input.BeginAmount,
            EndAmount = input.EndAmount,
            AssetReadings = input.AssetReadings,
            Compartment = Compartment?.Compartment,
            BOLNumber = BOL?.BOLNumber
        };

        private bool CompareByAssetIdThenItemRefId(WetHosingViewModel a)
        {
            // Returns false early for a different asset, so item ref ids are compared only for the
            // asset of _currentWetHosing.
            if (a.AssetId != _currentWetHosing.AssetId)
            {
                return false;
            }

            // We should hypothetically need to compare ItemRefId's since if our detail
            // doesn't have a key for the tank we want to do a transfer from, then we
            // never picked it up on the way out
            return a.ItemRefId.Equals(_itemRefId);
        }
        #endregion
    }
}
