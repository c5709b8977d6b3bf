/*
 * Fills the delivery page's fields from the current order detail, builds one asset-filling view
 * model per filling record using in-memory copies of the asset tables, and routes menu actions to
 * navigation, manual barcode entry and camera scanning. LoadData keeps _init set while it writes
 * properties and clears it in its finally block, together with change notifications and a footer
 * update. The parameterless async void handlers only await the matching Task-returning methods.
 * Both navigation handlers pass state through NavigationParameters and report a failed navigation
 * with an alert and a verbose log entry.
 */
using obbeRa.Models.DataModel;
using obbeRa.Models.ViewModels;
using Prism.Commands;
using Prism.Navigation;
using System;
using System.Linq;
using System.Threading.Tasks;
using obbeRa.Services.Interfaces;
using obbeRa.Resources;
using Prism.Services;
using Plugin.Geolocator;
using Humanizer;
using MeterService.Models;
using Prism.Ioc;
using obbeRa.Extensions;
using Plugin.Media;
using obbeRa.Models;
using Microsoft.AppCenter.Analytics;
using System.Runtime.CompilerServices;
using Xamarin.Essentials;
using Prism.Mvvm;
using Unity;
using Unity.Resolution;
using Xamarin.Forms;
using static obbeRa.Models.DataModel.Audit;
using obbeRa.Services;
using obbeRa.Components.Extensions;

namespace obbeRa.ViewModels
{
    public partial class TransportOrderDeliveryPageViewModel : DeliveryViewModelBase
    {
        private void LoadData()
        {
            try
            {
                // Set for the whole load and reset in finally, so the flag is cleared even if a
                // step below throws.
                _init = true;
                DeliverQty = _detail.ResolvedDeliveredQuantity;
                OrderQty = _detail.ResolvedOrderedQuanity;
                BackorderedQuantity = _detail.BackorderQuantity;

                // determine which BOL belongs to the tank
                if (!string.IsNullOrWhiteSpace(_detail.BOL))
                {
                    // Matches the detail's BOL number exactly against the route's list; the result
                    // is null when nothing matches.
                    BOL = BOLList.FirstOrDefault(b => b.BOLNumber == _detail.BOL);

                    if (BOL == null)
                    {
                        //handle situation where a BOL is assigned to the detail but it does not appear in the routes bol list.
                        var bol = new BolViewModel()
                        {
                            BOLNumber = _detail.BOL,
                            ItemRefId = _detail.ItemRefId,
                            Quantity = 0,
                            OpenDate = DateTime.Now
                        };
                        // The synthetic entry goes in at index 0 with zero quantity and the
                        // current time as open date, so reading BOLList[0] selects it.
                        BOLList.Insert(0, bol);
                        // The else branch only auto-selects when the route has exactly one BOL and
                        // a BOL is required; with zero or several, BOL is left unchanged.
                        BOL = BOLList[0];
                    }
                }
                else if (BOLList.Count == 1 && _requireBol)
                {
                    // only one bol on the route, bind to this tank.
                    BOL = BOLList[0];
                }

                // The flag picks harmonized description and code over the item's own description
                // and ID, and both properties follow the same choice.
                ItemDesc = _showCustomerProductInfo
                    ? _detail.HarmonizedProductDescription
                    : _detail.ItemDesc;

                ProductCode = _showCustomerProductInfo
                    ? _detail.HarmonizedProductCode
                    : _detail.ItemID;

                ItemRefId = _detail.ItemRefId;
                UOM = _detail.Uom;

                // Null notes become an empty string before trimming, so the pickup header below
                // never meets null.
                var lineNotes = (_detail.LineNotes ?? "").Trim();
                // A negative ordered quantity marks a pickup; e.g. OrderQty -5 with notes "Gate
                // code" gives the upper-cased pickup-notes resource between triple asterisks, a
                // newline, then "Gate code".
                if (OrderQty < 0)
                {
                    lineNotes = $"***{AppResources.MeteredDeliveryPage_PickupNotes.ToUpper()}***\n{lineNotes}";
                }

                LineNotes = lineNotes;

                //get tank stick readings, which are used to variable-map  tank quantities
                _stickReadings = _detail.StickReadings;

                // Both tables are read once before the loop, so each filling record is matched in
                // memory instead of querying the database per record.
                var assetCache = database
                    .GetTable<Asset>()
                    .Select(a => new { assetRefID = a.AssetRefId, assetType = a.AssetType })
                    .ToList();
                var readingCache = database
                    .GetTable<AssetReading>()
                    .ToList();

                foreach (var ar in _detail.AssetFillingRecords)
                {
                    // SingleOrDefault gives null when no asset has this ref id and throws if more
                    // than one does.
                    var tankType = assetCache
                        .SingleOrDefault(a => a.assetRefID == ar.AssetRefId)
                        ?.assetType;
                    var assetReadings = readingCache
                        .Where(r => r.AssociatedObjectRefId == ar.AssetFillingRecordRefId)
                        .ToList();

                    // The container builds the view model with this filling record supplied as its
                    // "assetFill" constructor argument.
                    var viewModel =
                        App.IocContainer.Resolve<WetHosingViewModel>(
                            new ParameterOverride("assetFill", ar));
                    // A missing asset type falls back to "vehicle", so IsTank is true only for a
                    // type equal to "tank" ignoring case.
                    viewModel.IsTank = (tankType ?? "vehicle").ToLowerInvariant() == "tank";
                    viewModel.AssetReadings = assetReadings;
                    viewModel.CanEdit = CanEdit;
                    viewModel.IsTransport = true;

                    AssetFillingRecords.Add(viewModel);

                    // Mark these as previously captured here, so we don't double count them with meter captures.
                    _previousAssetFills.Add(viewModel.Barcode);
                }
            }
            finally
            {
                // fire to update the UI to refresh AssetFillingTotal
                RaisePropertyChanged(nameof(AssetFillingRecords));
                // Raised in finally so the list and its total refresh even when loading stops
                // partway.
                RaisePropertyChanged(nameof(AssetFillingTotal));

                // update the page footer
                UpdatePageFooter();
                _init = false;
            }
        }

        /// <summary>
        /// Async void wrapper; no caller receives the task, so exceptions from Close surface on the
        /// synchronization context.
        /// </summary>
        private async void CloseHandler()
        {
            await Close();
        }

        private async void NextAssetScanHandler()
        {
            await NextAssetHandler();
        }

        private async void ManualEntryHandler()
        {
            await ManualBarcodeEntryHandler();
        }

        private async void UndeliveredAssetsScanHandler()
        {
            await UndeliveredAssetsHandler(null);
        }

        private async void ViewSummaryListScanHandler()
        {
            await ViewSummaryListHandler();
        }

        private bool CheckForDuplicateBarcodes(Asset a)
        {
            // True only for tank assets (case-insensitive) whose class equals the detail's item
            // subgroup and whose last delivered product equals the detail's item ID.
            return a.AssetType.Equals("tank", StringComparison.OrdinalIgnoreCase) &&
                   a.AssetClass == _detail.ItemSubGroupName && a.LastDeliveredProductId == _detail.ItemID;
        }

        private bool AreAssetsEqual(WetHosingViewModel a)
        {
            // True for fills created in this session that belong to CurrentAsset; CurrentAsset has
            // to be non-null here.
            return a.IsNew && a.AssetRefId == this.CurrentAsset.AssetRefId;
        }

        private bool AreNewAssetsAndIdEqual(WetHosingViewModel a)
        {
            // A new fill with the same AssetId as the last filled asset counts only when its
            // ItemRefId also equals _itemRefId; every other case is false.
            if (a.IsNew && a.AssetId == LastAssetFilled.AssetId)
            {
                return a.ItemRefId.Equals(_itemRefId);
            }

            return false;
        }

        #region Handlers navigate to other pages
        // Handler for showing the summary list
        public async Task ViewSummaryListHandler()
        {
            // The live AssetFillingRecords collection is passed, with the detail, subgroup and
            // order keys for the summary page.
            var parameters = new NavigationParameters()
            {
                { "assetFills", AssetFillingRecords },
                { "detailRefId", _detail.DetailRefId },
                { "itemSubGroup", _detail.ItemSubGroupName },
                { "orderRefId", _detail.OrderRefId },
            };
            // Prism navigation without modal presentation and with animation.
            var navResult = await this.navigationService.NavigateAsync("WetHosingSummaryPage", parameters, false, true);

            if (!navResult.Success)
            {
                // The alert names the page and shows the exception message, while the full
                // exception goes to the verbose log.
                await this.userPrompts.AlertAsync(
                    string.Format(AppResources.Global_GenericNavigationErrorFormat,
                        "filled tanks page", navResult.Exception.Message));
                this.instrumentation.Verbose(
                    $"Could not open summary list: {navResult.Exception}");
            }
        }

        // Handler for opening the undelivered products dialog
        public async Task UndeliveredAssetsHandler(string barcode)
        {
            // With no detail loaded, the handler does nothing.
            if (_detail != null)
            {
                // Current fills are sent as distinct asset ref ids, or null when the collection is
                // null; previous fills are not excluded and the page is opened in drop-sale mode.
                var parameters = new NavigationParameters()
                {
                    { "customerRefId", CustomerRefId },
                    { "assetClass", _detail.ItemSubGroupName },
                    { "currentAsset", CurrentAsset },
                    { "assetGroupingKey", _order?.ParentAccountNumber },
                    { "currentAssetFills", this.AssetFillingRecords?.Select(f => f.AssetRefId).Distinct().ToList() },
                    { "excludePrevious", false },
                    { "customerId", _customerAccountNumber },
                    { "dropSale", true }
                };

                // The barcode is only added when non-empty, so the null passed by
                // UndeliveredAssetsScanHandler opens the page without one.
                if (!string.IsNullOrEmpty(barcode))
                {
                    parameters.Add("barcode", barcode);
                }

                var navResult = await this.navigationService.NavigateAsync("UndeliveredAssetsPage", parameters, false, true);

                if (!navResult.Success)
                {
                    await this.userPrompts.AlertAsync(
                        string.Format(AppResources.Global_GenericNavigationErrorFormat,
                            "undelivered tanks page", navResult.Exception.Message));
                    this.instrumentation.Verbose(
                        $"Could not open undelivered asset list: {navResult.Exception}");
                }
            }
        }
        #endregion

        #region Next Asset Confirmation
        private async Task ManualBarcodeEntryHandler()
        {
            var barcode = "";
            try
            {
                var result = await this.userPrompts.PromptAsync(
                    null,
                    AppResources.TransportDeliveryPage_Menu_EnterTankBarcode,
                    AppResources.Global_Ok,
                    AppResources.Global_Cancel,
                    AppResources.Global_Barcode);

                // A cancelled prompt ends the handler with nothing audited.
                if (!result.Ok)
                {
                    return;
                }

                // Upper-cases the text and applies the non-alphanumeric removal extension; an
                // empty result ends the handler without an audit record.
                barcode = result.Text.ToUpper().RemoveNonAlphanumericCharacters();

                if (string.IsNullOrEmpty(barcode))
                {
                    return;
                }

                // The audit record is written before processing, at LogLevel.Error, linked to the
                // detail ref id under the "OrderDetail" object type.
                database.CreateAuditRecord(
                    "Barcode '" + barcode + "' manually entered on order '" + _orderNumber + "'",
                    AppConstants.g_AUDITTYPE_MOBILE,
                    LogLevel.Error,
                    _detail.DetailRefId,
                    "OrderDetail");

                // The empty catch below means any exception from the prompt, the audit write or
                // ProcessBarcode ends the handler silently.
                await this.ProcessBarcode(barcode);
            }
            catch
            {
            }
        }

        private async Task ScanBarcodeCommandHandler()
        {
            // A camera scan is requested only on a physical device that reports an available
            // camera and photo support; emulators and camera-less devices get an alert instead.
            if (Xamarin.Essentials.DeviceInfo.DeviceType == DeviceType.Physical &&
                Plugin.Media.CrossMedia.Current.IsCameraAvailable &&
                Plugin.Media.CrossMedia.Current.IsTakePhotoSupported)
            {
                // Raised with the null-conditional operator, so nothing happens when no handler is
                // subscribed.
                this.CameraScanRequested?.Invoke(this, EventArgs.Empty);
            }
            else
            {
                await this.userPrompts.AlertAsync(AppResources.CameraScan_NoCameraAvailableAlertMessage,
                    AppResources.CameraScan_NoCameraAvailableAlertTitle);
            }
        }
        #endregion
    }
}
