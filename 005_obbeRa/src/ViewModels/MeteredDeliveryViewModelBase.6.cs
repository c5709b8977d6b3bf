using Acr.UserDialogs;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using obbeRa.Models.DataModel;
using obbeRa.Resources;
using obbeRa.Services.Interfaces;

namespace obbeRa.ViewModels
{
    public abstract partial class MeteredDeliveryViewModelBase
    {
        private async Task DoEyePopup()
        {
            // When the previous tap is older than tapTolerance by this check, the sequence
            // restarts with this tap counted as the first.
            if (lastTap != null && (DateTime.Now - lastTap.Value).Milliseconds >= tapTolerance) { 
                tapCount = 1;
                lastTap = DateTime.Now;
            }
            else
            {
                // After seven counted taps, the next tap shows the code prompt instead of
                // counting. tapCount stays at 7 here, so further quick taps keep reopening the
                // prompt.
                if (tapCount == 7)
                {
                    // show prompt for code
                    IPromptResult promptResult = await userPrompts.PromptAsync(
                        $"You are about to create 250 test asset fills. Enter the code to proceed",
                        $"Enter test code");
                    // A cancelled prompt or a wrong code leaves tapCount and lastTap unchanged, so
                    // the hidden sequence is not reset.
                    if (promptResult.Ok && promptResult.Text == "<test-code>")
                    {
                        // create & save 250 test asset filling records
                        database.CreateAuditRecord($"250 test asset fills being generated in order {_orderNumber}",
                            "MOBILE", Audit.LogLevel.Verbose, _detail.DetailRefId, "OrderDetail");
                        // The filled list is collected here but is not attached to
                        // AssetFillingRecords in this method.
                        List<WetHosingViewModel> massFills = new List<WetHosingViewModel>();
                        using (var ld = userDialogs.Progress("Building test asset fill list..."))
                        {
                            // This runs off the UI thread so the progress dialog can show while
                            // the 250 records are built and saved.
                            await System.Threading.Tasks.Task.Run(() =>
                            {
                                // Assumes _assetFillingRecords is not empty, because First()
                                // throws on an empty sequence.
                                Random rng = new Random();
                                for (int i = 0; i < 250; i++)
                                {
                                    WetHosingViewModel viewModel = _assetFillingRecords.First();
                                    viewModel.AssetRefId = Guid.NewGuid();
                                    // The loop index is the suffix, so barcodes run from MASS12340
                                    // to MASS1234249, and pod barcodes follow the same pattern.
                                    viewModel.AssetBarcode = $"MASS1234{i}";
                                    viewModel.PodId = Guid.NewGuid();
                                    viewModel.PodBarcode = $"MASSPOD1234{i}";
                                    // pick a low, medium, high temp asset
                                    switch (rng.Next(0, 3))
                                    {
                                        // rng.Next(0, 3) returns only 0, 1 or 2, so one of these
                                        // three volumes is always set.
                                        case 0:
                                            viewModel.SelectedVolume = 2.5;
                                            break;
                                        case 1:
                                            viewModel.SelectedVolume = 5.0;
                                            break;
                                        case 2:
                                            viewModel.SelectedVolume = 10.0;
                                            break;
                                    }
                                    // everything is collected
                                    viewModel.SelectedCollectionSize = 0.0;
                                    // save to database within the same task as the viewmodel updates
                                    database.CreateAssetFill(viewModel);
                                    // add viewModel to the collection later
                                    massFills.Add(viewModel);
                                }
                            });
                        }
                        await userDialogs.AlertAsync("Created 250 asset filling records");
                        // The counter and timestamp are reset only after a successful generation
                        // run.
                        tapCount = 0;
                        lastTap = null;
                    }
                }
                else
                {
                    tapCount++;
                    lastTap = DateTime.Now;
                }
            }
        }

        private async Task DoQualezaIssue()
        {
            IPromptResult promptResult = await userPrompts.PromptAsync(
                AppResources.MeteredDeliveryPage_ReportProblemPromptText,
                AppResources.MeteredDeliveryPage_ReportProblemPromptTitle,
                AppResources.Global_Ok,
                AppResources.Global_Cancel
            );
            // Whitespace-only input passes this check and is sent as an empty problem once
            // trimmed.
            if (promptResult.Ok && !String.IsNullOrEmpty(promptResult.Text))
            {
                string text = promptResult.Text.Trim();
                StringBuilder builder = new StringBuilder();
                builder.AppendLine($"Order: {_order.OrderNo}");
                builder.AppendLine($"Line: {_detail.ItemDesc}");
                // With no current asset, the asset line is still written but left blank.
                builder.AppendLine($"Asset: {CurrentAsset?.AssetBarcode ?? String.Empty}");
                builder.AppendLine($"Problem: {text}");
                // The event is stamped with the same current time for both of its time arguments.
                podHelpers.CreateEventMessage("DELIVERY ISSUE", builder.ToString(), DateTime.Now, DateTime.Now,
                    _order.OrderRefId, _detail.DetailRefId);
            }
        }

        private async Task DoTakePhoto()
        {
            // With no current filling record, nothing happens and the driver gets no message.
            if (CurrentAssetFillingRecord != null)
            {
                // show photo page
                INavigationResult result = await navigationService.NavigateAsync("PhotoPage", new NavigationParameters
                    {
                        { "parentRefId", CurrentAssetFillingRecord.AssetRefId },
                        { "parentType", Photo.PARENT_TYPE_ASSET },
                        { "parentNumber", CurrentAssetFillingRecord.AssetId }
                    }
                );
                // On failure, the error text comes from result.Exception.Message, so a failed
                // result is expected to carry an exception.
                if (!result.Success)
                {
                    await userPrompts.AlertAsync(
                        String.Format(AppResources.MeteredDeliveryPage_Menu_TakePhotoNavigationErrorFormat, result.Exception.Message),
                        AppResources.Global_NavigationErrorTitle);
                }
            }
        }

        private async Task DoViewFiles()
        {
            if (CurrentAssetFillingRecord != null)
            {
                // show files page
                INavigationResult result = await navigationService.NavigateAsync("EntityFilesPage", new NavigationParameters
                    {
                        { "parentRefId", CurrentAssetFillingRecord.AssetRefId },
                        { "parentType", "Asset" },
                        { "parentNumber", CurrentAssetFillingRecord.AssetId }
                    }, useModalNavigation: false
                );
                if (!result.Success)
                {
                    await userPrompts.AlertAsync(
                        String.Format(AppResources.MeteredDeliveryPage_Menu_FilesNavigationErrorFormat, result.Exception.Message),
                        AppResources.Global_NavigationErrorTitle);
                }
            }
        }

        /// <summary>
        /// Unlike the undelivered list, this does not check _detail for null before reading it.
        /// </summary>
        private async Task DoShowSummaryList()
        {
            // show summary list page
            INavigationResult result = await navigationService.NavigateAsync("WetHosingSummaryPage", new NavigationParameters
                {
                    { "assetFills", AssetFillingRecords },
                    { "detailRefId", _detail.DetailRefId },
                    { "itemSubGroup", _detail.ItemSubGroupName },
                    { "orderRefId", _detail.OrderRefId }
                }, useModalNavigation: false
            );
            if (!result.Success)
            {
                await userPrompts.AlertAsync(String.Format(AppResources.Global_GenericNavigationErrorFormat, "summary list", result.Exception.Message));
                instrumentation.Verbose($"Could not open summary list: {result.Exception}", "MOBILE");
            }
        }

        private async Task DoShowUndeliveredList(string barcode = null)
        {
            // Nothing happens when there is no delivery line. If AssetFillingRecords is null,
            // currentAssetFills is passed as null rather than as an empty list.
            if (_detail != null)
            {
                // show undelivered asset list page
                var parameters = new NavigationParameters
                {
                    { "customerRefId", CustomerRefId },
                    { "assetClass", _detail.ItemSubGroupName },
                    { "currentAsset", CurrentAsset },
                    { "assetGroupingKey", _order?.ParentAccountNumber },
                    { "currentAssetFills", AssetFillingRecords?.Select(f => f.AssetRefId).Distinct().ToList() },
                    { "customerId", _customerAccountNumber },
                    { "dropSale", _isDropSale }
                };
                // The barcode parameter is added only when one is supplied, so the page can tell a
                // scan-driven open from a plain one.
                if (!String.IsNullOrEmpty(barcode))
                    parameters.Add("barcode", barcode);

                INavigationResult result = await navigationService.NavigateAsync("UndeliveredAssetsPage", parameters, useModalNavigation: false);
                if (!result.Success)
                {
                    await userPrompts.AlertAsync(String.Format(AppResources.Global_GenericNavigationErrorFormat,
                        "undelivered asset list", result.Exception.Message));
                    instrumentation.Verbose($"Could not open undelivered asset list: {result.Exception}", "MOBILE");
                }
            }
        }

        /// <summary>
        /// A negative order quantity marks the line as a pickup. For example, -3 gives true, while
        /// 0 or 5 gives false.
        /// </summary>
        private async Task DoShowStickList()
        {
            // show stick reading list
            INavigationResult result = await navigationService.NavigateAsync("StickReadingListPage",
                new NavigationParameters
                {
                    { "detailRefId", _detail.DetailRefId },
                    { "isPickup", OrderQty < 0 },
                    { "canEdit", CanEdit }
                }, useModalNavigation: false);
            if (!result.Success)
            {
                await userPrompts.AlertAsync(String.Format(AppResources.Global_GenericNavigationErrorFormat,
                    "Stick Readings List", result.Exception.Message), AppResources.Global_NavigationErrorTitle);
            }
        }
    }
}
