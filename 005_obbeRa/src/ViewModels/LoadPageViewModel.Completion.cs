/*
 * Runs the load page's complete, load-point selection, special-instructions and call-terminal
 * actions. Completion is a chain: the user confirms, loadManager validates, an optional comment is
 * prompted, the load is re-read from the database, and loadManager.CompleteLoad receives it with
 * the original and current on-board quantities. On success it blends products, aligns inventory
 * with compartments, queues a snapshot, may print an inventory report over Bluetooth, and
 * navigates to the stop list. A validation message, a failed completion or a failed navigation
 * each end in an alert.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using obbeRa.Components.Extensions;
using obbeRa.Models.DataModel;
using obbeRa.Models.Printing;
using obbeRa.Resources;
using Prism;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace obbeRa.ViewModels
{
    public partial class LoadPageViewModel : ViewModelBase
    {
        private async Task CompleteCommandHandler()
        {
            if (!await userDialogs.ConfirmAsync(AppResources.LoadPage_CompleteLoadConfirmText, AppResources.Global_Confirm, AppResources.Global_Yes, AppResources.Global_No))
            {
                return;
            }

            var validationMessage = loadManager.ValidateForCompletion(Load.LoadRefId);

            // A null or empty validation message means the load may be completed.
            if (string.IsNullOrEmpty(validationMessage))
            {
                var promptResult = await userPrompts.PromptAsync(AppResources.LoadPage_CompleteLoadEnterCommentsPromptText,
                                                                 AppResources.Global_EnterCommentsPromptTitle,
                                                                 AppResources.Global_EnterCommentsAddCommentButtonText,
                                                                 AppResources.Global_EnterCommentsNoCommentButtonText,
                                                                 $"{AppResources.Global_EnterCommentsPlaceholderText}...",
                                                                 (int)InputType.Default);

                // Choosing no comment leaves Comments at its earlier value.
                if (promptResult.Ok)
                {
                    Comments = promptResult.Text;
                }

                // The stored copy replaces Load, so Comments must be set on that new object
                // afterwards or it would be lost.
                Load = database.GetLoad(Load.LoadRefId);
                Load.Comments = Comments;

                var completeResult = await loadManager.CompleteLoad(Load, _origOnBoardQty, _currentOnBoardQty);

                // Item1 is the success flag; Item2 holds the message shown when completion fails.
                if (completeResult.Item1)
                {
                    await BlendProducts();
                    podHelpers.AlignInventoryWithCompartments();
                    // The snapshot is queued only after blending and alignment, tagged "LOAD" with
                    // the load's id.
                    podHelpers.EnqueueInventorySnapshot("LOAD", _load.LoadRefId);

                    // Auto print inventory report
                    bool autoPrintInvReport = database.GetPreferenceValue<bool>(AppConstants.g_AUTO_PRINT_INVENTORY_REPORT_PREFERENCE_KEY, AppConstants.g_RUN_INVENTORY_REPORT_AFTER_EVERY_ORDER_DEFAULT_VALUE);
                    InventoryReportContext invReportContext = null;

                    // The preference falls back to the run-after-every-order default when unset.
                    if (autoPrintInvReport)
                    {
                        invReportContext = podHelpers.GetInventoryReportContext(false);
                        await printingHelpers.PrintBluetoothInventoryReport(invReportContext);
                    }

                    // The leading slash makes this an absolute Prism path, rebuilding the stack as
                    // MainPage then StopListPage; a null Rtd is sent as the current time.
                    var navParams = new NavigationParameters { { "load_complete", Load.Rtd ?? DateTime.Now } };
                    var navResult = await navigationService.NavigateAsync("/NavigationPage/MainPage/StopListPage", navParams);

                    if (!navResult.Success)
                    {
                        await userPrompts.AlertAsync(string.Format(AppResources.LoadPage_StopListGoBackErrorMessageFormat.UnescapeFormattingCharacters(), navResult.Exception.Message), AppResources.Global_NavigationErrorTitle);
                    }
                } else
                {
                    await userPrompts.AlertAsync(completeResult.Item2, AppResources.Global_CouldNotComplete);
                }
            } else
            {
                await userPrompts.AlertAsync(string.Format(AppResources.LoadPage_CompleteLoadErrorMessageFormat.UnescapeFormattingCharacters(), validationMessage), AppResources.Global_CouldNotComplete);
            }
        }

        private async Task<InventoryLocation> SelectLocationAsync()
        {
            // Only a null list is caught here; an empty list shows a sheet offering just Cancel.
            if (_inventoryLocations == null)
            {
                await userPrompts.AlertAsync(string.Format(AppResources.LoadPage_NoTerminalLocationsAlertTextFormat, TerminalName));

                return null;
            }

            var locationName = await userDialogs.ActionSheetAsync(AppResources.LoadPage_SelectLoadPointPickerTitle, AppResources.Global_Cancel, null, null, _inventoryLocations.Select(i => i.Name).ToArray());

            InventoryLocation selectedLocation = null;

            // Cancel yields null; with duplicate names FirstOrDefault picks the first match.
            if (locationName != AppResources.Global_Cancel)
            {
                selectedLocation = _inventoryLocations.FirstOrDefault(i => i.Name == locationName);
            }

            return selectedLocation;
        }

        /// <summary>
        /// Each "&lt;br&gt;", in any letter case, becomes a line break; null instructions pass null
        /// to the alert.
        /// </summary>
        private async Task SpecialInstructionsHandler() => await userPrompts.AlertAsync(_load.Instructions?.Replace("<br>", Environment.NewLine, StringComparison.OrdinalIgnoreCase), AppResources.Global_SpecialInstructionsAlertTitle);

        private async Task CallTerminalCommandHandler()
        {
            try
            {
                // A missing number, a device without phone support and any other failure each get
                // their own alert; the last shows the number that was tried.
                PhoneDialer.Open(_load.TerminalPhone);
            }
            catch (ArgumentNullException)
            {
                await userPrompts.AlertAsync(AppResources.LoadPage_NoTerminalPhoneNumberAlertText, AppResources.Global_NoPhoneNumberAlertTitle);
            }
            catch (FeatureNotSupportedException)
            {
                await userPrompts.AlertAsync(AppResources.Global_PhoneNotEnabledAlertText, AppResources.Global_PhoneNotEnabledAlertTitle);
            }
            catch (Exception)
            {
                await userPrompts.AlertAsync(string.Format(AppResources.Global_InvalidPhoneAlertTextFormat, _load.TerminalPhone), AppResources.Global_CannotCallAlertTitle);
            }
        }
    }
}
