/*
 * Save and close flows for a metered delivery screen. SaveAndCloseScreen and SaveItem first
 * prepare auto meters when they are in use, then require both ResetForNextAsset(false) and
 * IsItemValid to pass before saving. After saving, SaveAndCloseScreen navigates back modally with
 * extra parameters, while SaveItem only calls SaveOrderDetail(false). CloseScreen saves and
 * navigates back without those checks. CheckDelivery guards itself with IsBusy and decides, from
 * the filling records and any overrides, whether to call SaveItem or to go back without saving.
 */
using System;
using System.Drawing;
using Acr.UserDialogs;
using Prism.AppModel;
using Prism.Common;
using obbeRa.Models;
using obbeRa.Models.DataModel;
using obbeRa.Models.Exceptions;
using obbeRa.Resources;
using MeterService.Models;
using Newtonsoft.Json;
using System.Threading.Tasks;
using MoreLinq;
using Prism.Navigation;
using obbeRa.Services.Interfaces;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using System.Linq;
using obbeRa.Components.Extensions;

namespace obbeRa.ViewModels
{
    public abstract partial class MeteredDeliveryViewModelBase : DeliveryViewModelBase
    {

        protected async Task SaveAndCloseScreen(string compartment, Inventory substitute)
        {
            try
            {
                // Meter preparation runs before the reset and validation checks, so those checks
                // see the prepared meter state.
                if (UseAutoMeters) await PrepareMetersToSaveDelivery();

                // Because && short-circuits, IsItemValid is not awaited when the reset returns
                // false; in either failing case nothing is saved and the screen stays open.
                if (await ResetForNextAsset(false) && await IsItemValid())
                {
                    // SaveOrderDetailCore both saves and returns the parameter collection that the
                    // caller extends with its own keys.
                    var navigationParams = await SaveOrderDetailCore();
                    navigationParams.Add("compartment", compartment);
                    navigationParams.Add("substituteInventory", substitute);
                    if (UseAutoMeters)
                    {
                        // The register number is passed back only when auto meters are in use.
                        navigationParams.Add("register", Register.RegisterNumber);
                    }

                    var result = await navigationService.GoBackAsync(navigationParams, useModalNavigation: true, animated: true);
                    // A failed back navigation does not throw; it is reported through the result,
                    // so the user is alerted and the exception is logged verbosely.
                    if (!result.Success)
                    {
                        await userPrompts.AlertAsync(string.Format(AppResources.Global_GenericBackNavigationErrorMessageFormat, "metered delivery page", result.Exception.Message), AppResources.Global_NavigationErrorTitle);
                        instrumentation.Verbose($"Could not navigate back from metered delivery page:{result.Exception}");
                    }
                }
            }
            catch (Exception saveException)
            {
                // The report needs the detail's reference id, so a failure with no detail loaded
                // only shows the toast below. "MANUAL" is recorded when no register is set.
                if (_detail != null)
                {
                    var errorContext = BuildErrorContext();
                    errorContext.Add("register", Register?.Name ?? "MANUAL");
                    instrumentation.ReportError(saveException, $"error saving order detail for product '{_detail?.ItemID}' in order {_orderNumber}", errorContext, _detail.DetailRefId, nameof(OrderDetail));
                }
                // The red toast is shown for every caught failure, whether or not it was reported.
                var toast = new ToastConfig(AppResources.MeteredDeliveryPage_SaveErrorToastMessage)
                {
                    BackgroundColor = Color.Red,
                    MessageTextColor = Color.Silver
                };
                userDialogs.Toast(toast);
            }
        }

        /// <summary>
        /// Unlike the other save paths, this one skips reset and validation and has no catch, so
        /// save or navigation exceptions reach the caller.
        /// </summary>
        protected async Task CloseScreen(bool recovery = false)
        {
            var navigationParams = await SaveOrderDetailCore();
            if (recovery)
            {
                // The recovery key is added only when true; otherwise it is absent from the
                // parameters.
                navigationParams.Add("recovery", true);
            }

            var result = await navigationService.GoBackAsync(navigationParams, useModalNavigation: true, animated: true);
            if (!result.Success)
            {
                await userPrompts.AlertAsync(string.Format(AppResources.Global_GenericBackNavigationErrorMessageFormat, "metered delivery page", result.Exception.Message), AppResources.Global_NavigationErrorTitle);
                instrumentation.Verbose($"Could not navigate back from metered delivery page:{result.Exception}");
            }
        }

        protected async Task SaveItem()
        {
            try
            {
                if (UseAutoMeters) await PrepareMetersToSaveDelivery();

                // A meter error flagged during preparation stops the save before the reset and
                // validation checks run.
                if (_meterErrorWhileSavingDelivery) return;
                
                if (await ResetForNextAsset(false) && await IsItemValid())
                {
                    await SaveOrderDetail(false);
                }

            }
            catch (Exception saveException)
            {
                if (_detail != null)
                {
                    var errorContext = BuildErrorContext();
                    errorContext.Add("register", Register?.Name ?? "MANUAL");
                    instrumentation.ReportError(saveException, $"error saving order detail for product '{_detail?.ItemID}' in order {_orderNumber}", errorContext, _detail.DetailRefId, nameof(OrderDetail));
                }
                var toast = new ToastConfig(AppResources.MeteredDeliveryPage_SaveErrorToastMessage)
                {
                    BackgroundColor = Color.Red,
                    MessageTextColor = Color.Silver
                };
                userDialogs.Toast(toast);
            }
        }

        protected async Task CheckDelivery()
        {
            // The IsBusy check blocks re-entry while a prompt or save is pending, and the finally
            // block clears the flag even when an exception is thrown.
            if (IsBusy) return;
            IsBusy = true;

            try
            {
                var shouldSave = true;

                // With no filling records, answering Yes means leave without saving. For example,
                // Yes gives shouldSave false, so the screen goes back with checkComplete false.
                if (!AssetFillingRecords.Any())
                {
                    shouldSave = !await this.userPrompts.ConfirmAsync(string.Format(AppResources.MeteredDeliveryPage_CloseConfirmPromptTextFormat.UnescapeFormattingCharacters(), ItemDesc),
                        AppResources.MeteredDeliveryPage_CloseConfirmPromptTitle, okText: AppResources.Global_Yes,
                        cancelText: AppResources.Global_No);
                }
                else if (!AssetFillingRecords.Any(f => f.IsNew) && !_overridesOccurred)
                {
                    // Records exist but none are new and no overrides occurred, so saving is
                    // optional and Yes means save. With new records or overrides, the item is
                    // saved without asking.
                    shouldSave = await this.userPrompts.ConfirmAsync(AppResources.Global_SaveChangesConfirmText,
                        AppResources.Global_SaveChangesConfirmTitle, okText: AppResources.Global_Yes,
                        cancelText: AppResources.Global_No);
                }

                if (shouldSave)
                {
                    await SaveItem();
                }
                else
                {
                    // checkComplete false is sent back with the order id when the user leaves
                    // without saving.
                    var parameters = new NavigationParameters {{"orderId", _detail.OrderRefId}, {"checkComplete", false}};
                    
                    var result = await navigationService.GoBackAsync(parameters, useModalNavigation: true, animated: true);
                    if (!result.Success)
                    {
                        await userPrompts.AlertAsync(string.Format(AppResources.Global_GenericBackNavigationErrorMessageFormat, "delivery", result.Exception.Message), AppResources.Global_NavigationErrorTitle);
                        instrumentation.Verbose($"Could not close metered delivery screen: {result.Exception}");
                    }
                }
            }
            finally
            {
                IsBusy = false;
            }

        }

    }

}
