/*
 * Handles the metered delivery menu actions. One handler prompts for a problem description and
 * records it as an event message. The others navigate with Prism to the photo, files, summary,
 * undelivered asset and stick reading pages, passing order, line or asset identifiers from the
 * partial class's shared state, which none of them modifies. When navigation fails, each handler
 * shows an alert built from the result's exception message, and the summary and undelivered
 * handlers also log it.
 */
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
        /// <summary>
        /// Records a problem only when the user confirms a non-empty text. The message has four
        /// lines (order, line, asset, problem) and is stored as a "DELIVERY ISSUE" event, using the
        /// current time for both timestamps and tied to the order and detail ref ids.
        /// </summary>
        private async Task DoQualezaIssue()
        {
            IPromptResult promptResult = await userPrompts.PromptAsync(
                AppResources.MeteredDeliveryPage_ReportProblemPromptText,
                AppResources.MeteredDeliveryPage_ReportProblemPromptTitle,
                AppResources.Global_Ok,
                AppResources.Global_Cancel
            );
            // Whitespace-only text passes this check and becomes an empty Problem line after
            // trimming.
            if (promptResult.Ok && !String.IsNullOrEmpty(promptResult.Text))
            {
                string text = promptResult.Text.Trim();
                StringBuilder builder = new StringBuilder();
                // _order and _detail are dereferenced without checks, so both must already be set.
                builder.AppendLine($"Order: {_order.OrderNo}");
                builder.AppendLine($"Line: {_detail.ItemDesc}");
                // The Asset line is always written and stays empty when there is no current asset.
                builder.AppendLine($"Asset: {CurrentAsset?.AssetBarcode ?? String.Empty}");
                builder.AppendLine($"Problem: {text}");
                podHelpers.CreateEventMessage("DELIVERY ISSUE", builder.ToString(), DateTime.Now, DateTime.Now,
                    _order.OrderRefId, _detail.DetailRefId);
            }
        }

        private async Task DoTakePhoto()
        {
            // Without a selected filling record the action does nothing. The photo is attached to
            // that record's asset.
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
            // Uses the same guard as the photo action. Here the parent type is the literal "Asset"
            // rather than the Photo constant.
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
        /// Passes the whole filling record collection to the summary page. Unlike the undelivered
        /// list, there is no null guard on _detail.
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
                // This alert gets no title, while the other failure alerts pass the navigation
                // error title.
                await userPrompts.AlertAsync(String.Format(AppResources.Global_GenericNavigationErrorFormat, "summary list", result.Exception.Message));
                instrumentation.Verbose($"Could not open summary list: {result.Exception}", "MOBILE");
            }
        }

        /// <summary>
        /// Does nothing when _detail is null. The optional barcode travels as an extra parameter.
        /// </summary>
        private async Task DoShowUndeliveredList(string barcode = null)
        {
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
                // When the barcode is null or empty, the "barcode" key is left out entirely rather
                // than sent empty.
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
