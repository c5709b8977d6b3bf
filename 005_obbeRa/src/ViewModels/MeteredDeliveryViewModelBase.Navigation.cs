/*
 * Sets up a metered delivery page when it is navigated to. On a new visit it reads the order
 * detail, customer id and optional preset amount, and loads the earlier asset fills on a
 * background thread, leaving out the customer's transient assets. It then sets the bound
 * properties and an optional compartment on the main thread. On a return visit it acts on the
 * result that came back: a picked asset, a scanned or typed barcode, or a stick reading to resume.
 * Unless a parameter check throws, both paths then allow scanning, clear the busy flag and call
 * the base handler before hiding the loading dialog.
 */
using obbeRa.Models;
using obbeRa.Models.DataModel;
using obbeRa.Models.ViewModels;
using obbeRa.Models.ViewModels.DataPreservation;
using obbeRa.Services.Interfaces;
using Prism.Common;
using Prism.Navigation;
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace obbeRa.ViewModels
{
    public abstract partial class MeteredDeliveryViewModelBase : DeliveryViewModelBase
    {
        #region UI Interaction Methods

        public async override void OnNavigatedTo(INavigationParameters parameters)
        {
            switch (parameters.GetNavigationMode())
            {
                case NavigationMode.New:
                    // A missing order detail or customer id throws before any page state is
                    // changed.
                    if (!parameters.TryGetValue("orderDetail", out OrderDetail detail))
                    {
                        throw new Models.Exceptions.NavigationParameterException("orderDetail",
                            Resources.AppResources.MeteredDeliveryPage_Init_OrderDetailParameterMissing);
                    }

                    if (!parameters.TryGetValue("customerRefId", out Guid customerRefId))
                    {
                        throw new Models.Exceptions.NavigationParameterException("customerRefId",
                            Resources.AppResources.MeteredDeliveryPage_Init_CustomerRefIdParameterMissing);
                    }

                    // PresetAmount is set to null when it is absent, so it holds only what this
                    // navigation passed.
                    if (parameters.TryGetValue("presetAmount", out double? presetAmount))
                    {
                        PresetAmount = presetAmount;
                    }
                    else
                    {
                        PresetAmount = null;
                    }

                    Detail = detail;

                    using (userDialogs.Loading($"{Resources.AppResources.Global_Loading}..."))
                    {
                        // Do some initial setup, such as extracting parameters, data from the DB etc.
                        await Task.Run(async () =>
                        {
                            // A fill is removed when its barcode matches one of the customer's
                            // transient asset barcodes, ignoring case under the current culture.
                            // For example, "abc1" is removed if "ABC1" is transient.
                            _previousAssetFills = podHelpers.GetAssetFillsForSplitDelivery(customerRefId, detail.DetailRefId, detail.ItemRefId);

                            var customerTransientAssetBarcodes = database.GetTable<Asset>()
                                .Where(a => a.AssetType == "Transient" && a.CustomerRefId == customerRefId)
                                .Select(a => a.AssetBarcode).Distinct().ToList();
                            _previousAssetFills.RemoveWhere(s => customerTransientAssetBarcodes.Contains(s, StringComparer.Create(CultureInfo.CurrentCulture, true)));

                            var totalDeliveredQuantity = podHelpers.GetDeliveredQuantityForThisProductOnThisOrder(detail.OrderRefId, detail.DetailRefId, detail.ItemRefId);

                            // Bound properties are set on the main thread.
                            await deviceService.InvokeOnMainThreadAsync(() =>
                            {
                                // The BOL can be edited only while the detail has none.
                                CanChangeBol = string.IsNullOrEmpty(detail.BOL);

                                BuildCompartmentList();

                                // A compartment is preselected only when the page requires one and
                                // a name was passed. It must match the name ignoring case and also
                                // belong to this item. If nothing matches, Compartment keeps its
                                // value.
                                if (_requireCompartment && parameters.TryGetValue("compartment", out string compartmentName) && compartmentName != null)
                                {
                                    var compartment = _allCompartments.FirstOrDefault(c => c.Compartment.Equals(compartmentName, StringComparison.OrdinalIgnoreCase) && c.ItemRefId == detail.ItemRefId);

                                    if (compartment != null)
                                    {
                                        Compartment = compartment;
                                    }
                                }
                            });
                        });
                    }

                    // NTE messaging
                    if (_detail.NotToExceed && PresetAmount is double)
                    {
                        // The not-to-exceed alert appears after the loading dialog has been
                        // disposed. The preset is shown with no decimals, so 150.4 displays as
                        // "150".
                        await userPrompts.AlertAsync($"{Resources.AppResources.MeteredDeliveryPage_NotToExceedLabelText} {PresetAmount:F0} {UOM}",
                        Resources.AppResources.Global_Alert,
                        Resources.AppResources.Global_Ok);
                    }

                    break;
                default:
                    var parseSuccess = false;

                    if (parameters.TryGetValue("asset", out Asset asset))
                    {
                        await Task.Delay(250);
                        if (await CanPickAsset(asset))
                        {
                            // On the "undelivered" route, an asset that is not yet filled is
                            // selected and one already filled is refilled. The "filled" route
                            // always refills.
                            if (parameters.ContainsKey("undelivered"))
                            {
                                // This reads as (CompartmentRequired && Compartment != null) ||
                                // !CompartmentRequired. The asset is ignored only when a
                                // compartment is required and none is chosen.
                                if (CompartmentRequired && Compartment != null || !CompartmentRequired)
                                {
                                    if (!asset.AlreadyFilled)
                                    {
                                        await SelectUndeliveredAsset(asset);
                                    }
                                    else
                                    {
                                        await RefillAsset(asset);
                                    }
                                }
                            }
                            else if (parameters.ContainsKey("filled"))
                            {
                                if (CompartmentRequired && Compartment != null || !CompartmentRequired)
                                {
                                    await RefillAsset(asset);
                                }
                            }
                        }
                    }

                    if (parameters.TryGetValue("barcode", out string barcode))
                    {
                        // The entry method defaults to the barcode scanner when none is passed.
                        if (!parameters.TryGetValue("entryMethod", out BarcodeEntryMethod barcodeEntryMethod))
                        {
                            barcodeEntryMethod = BarcodeEntryMethod.BarcodeScanner;
                        }

                        if (CompartmentRequired && Compartment != null || !CompartmentRequired)
                        {
                            await SelectNewAsset(barcode, barcodeEntryMethod);
                        }

                        // This is set even when selection was skipped because no compartment was
                        // chosen, so the bindings still refresh.
                        parseSuccess = true;
                    }
                    else if (parameters.TryGetValue("detailRefId", out Guid detailRefId))
                    {
                        // A saved reading was returned to the UI and user decided to resume
                        if (parameters.ContainsKey("isSaved"))
                        {
                            // A resumed saved reading first reloads this detail's stick readings
                            // from the database, so the lookup below searches the stored set.
                            _stickReadings = database.GetStickReadings(detailRefId);
                        }

                        if (parameters.TryGetValue("stickReadingRefId", out Guid newRefid))
                        {
                            // SingleOrDefault returns null when no reading has this id, and the
                            // current reading then stays as it was. It throws if two readings
                            // share the id.
                            StickReading reading = _stickReadings.SingleOrDefault(r => r.StickReadingRefId == newRefid);
                            if (reading != null)
                            {
                                CurrentStickReading = reading;

                                // The preserved copy of the readings is rewritten only when the
                                // reading was found.
                                dataPreserver.UpdateStickReadings(_stickReadings.Select(input => new StickReadingDataPreserver()
                                { Reading = input }));
                            }
                        }

                        // Auto meters start only when the reading came back in the Before state.
                        if (parameters.TryGetValue<StickReadingStates>("state", out var selectedState) &&
                            selectedState == StickReadingStates.Before)
                        {
                            await StartAutoMeters(true);
                        }

                        parseSuccess = true;
                    }

                    // The bindings refresh only when a barcode or detailRefId came back. A return
                    // that carries only an asset does not refresh them here.
                    if (parseSuccess)
                    {
                        UpdateBolBindings();
                        UpdateCompartmentBindings();

                        await Task.CompletedTask;
                    }

                    break;
            }

            // Scanning is allowed again only after whichever branch ran has finished its awaits.
            _isSafeToScan = true;

            IsBusy = false;

            // The manual BOL command is offered only when a BOL is not required.
            ShowManualBOLCommand = !_requireBol;

            base.OnNavigatedTo(parameters);

            // The loading dialog is hidden last, after the base handler has run.
            userDialogs.HideLoading();
        }

        #endregion
    }
}
