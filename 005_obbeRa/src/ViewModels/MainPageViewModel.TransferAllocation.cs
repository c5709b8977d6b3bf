/*
 * Runs a dialog-driven allocation for a list of transferred inventory transactions: each bulk
 * item's quantity is booked first to BOL inventory and then to compartments. A single method
 * drives everything. For each transaction it adds a notification line, uses the trip's active
 * asset and the item's group to decide whether BOL and compartment steps apply, and keeps
 * prompting until the whole quantity is placed. The database supplies items, the trip and
 * compartments, podHelper records BOL and compartment inventory, and blending recipes decide which
 * occupied compartments may still take the item. After the loop, one inventory snapshot is queued
 * and all lines are shown in one toast.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using obbeRa.Components.Extensions;
using obbeRa.Models.DTO;
using obbeRa.Resources;

namespace obbeRa.ViewModels
{
    public partial class MainPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Cancelling the BOL number, BOL date, compartment name or quantity prompt reopens that
        /// same prompt, so an item is not skipped that way. Only the yes/no BOL question offers a
        /// real alternative path, which is the default BOL.
        /// </summary>
        async Task AllocateTransferedToCompartments(List<InvTxnDTO> dtoList)
        {
            // Gets one line per transaction, bulk or not, and is shown once as a single toast
            // after every transaction has been handled.
            var sb = new System.Text.StringBuilder();

            // 1. Allocate T2T to BOL inventory for bulk items.
            // User sets the BOL and BOL date.
            foreach (var dto in dtoList)
            {
                // Description is used in the messages and ItemGroupName in the BOL rule, so the
                // item is looked up before any dialog.
                var item = database.GetItem(dto.itemrefid);
                var toastMessage = string.Format(AppResources.MainPage_T2T_NotificationToastMessage,
                    dto.qty, dto.uom, item.Description, dto.referenceno, dto.transdatetime);
                sb.AppendLine(toastMessage);
                var origQty = (double)dto.qty;
                // Shared by both phases. The BOL loop counts it down and the compartment phase
                // starts it again from origQty.
                var qtyLeft = (double)dto.qty; // qty left to allocate to BOL inventory
                var isBulk = database.IsBulkItem(dto.uom);

                // With no current trip, Guid.Empty is what the podHelper checks receive.
                var assetRefId = database.GetTrip()?.ActiveTripAssetRefId ?? Guid.Empty;

                var isCompartmentRequired = podHelper.ShouldValidateCompartment(assetRefId);
                // Items whose unit is not bulk get only their toast line, with no BOL or
                // compartment booking.
                if (isBulk)
                {
                    if (podHelper.IsBOLRequired(assetRefId, item.ItemGroupName))
                    {
                        // A transaction that already carries a BOL number books its whole quantity
                        // in one call without dialogs. Like the default-BOL branch, it is dated
                        // one day back.
                        if (!string.IsNullOrEmpty(dto.bolNumber))
                        {
                            // Assign to old BOL
                            podHelper.UpdateBolInventory(dto.itemrefid, dto.bolNumber, origQty,
                                DateTime.Now.AddDays(-1));
                        }
                        else if (await userDialogs.ConfirmAsync(AppResources.MainPage_T2T_HaveBolConfirmMessage,
                                     AppResources.MainPage_T2T_HaveBolConfirmTitle, okText: AppResources.Global_Yes,
                                     cancelText: AppResources.Global_No))
                        {
                            // Restarts the count at the full transaction quantity for the BOL
                            // loop.
                            qtyLeft = dto.qty;
                            while (qtyLeft > 0)
                            {
                                // The exact comparison shows the alert only after part of the
                                // quantity is booked. For example, 1000 with 600 on the first BOL
                                // leaves 400, and the next pass opens with an alert for 400.
                                // Entering 0 on the first pass leaves 1000, so no alert appears.
                                if (qtyLeft.CompareTo(origQty) != 0)
                                {
                                    await userDialogs.AlertAsync(
                                        string.Format(AppResources.MainPage_T2T_UnallocatedAlertText,
                                            qtyLeft, dto.uom, item.Description));
                                }

                                var bol = "";
                                var date = DateTime.Now;
                                var promptResult = new PromptResult(false, "");
                                var validBol = false;
                                // Repeats until OK is pressed with non-blank text. Cancel or an
                                // empty entry just shows the prompt again.
                                while (!validBol)
                                {
                                    promptResult = await userDialogs.PromptAsync(
                                        AppResources.MainPage_T2T_EnterBOLPromptText,
                                        AppResources.MainPage_T2T_EnterBOLPromptTitle, okText: AppResources.Global_Ok,
                                        cancelText: AppResources.Global_Cancel,
                                        placeholder: AppResources.Global_BOLNumber,
                                        inputType: InputType.Number);
                                    validBol = promptResult.Ok &&
                                               !string.IsNullOrWhiteSpace(promptResult.Text);
                                    // More than 25 characters is refused with an alert. The length
                                    // is checked before trimming, so surrounding spaces count.
                                    if (validBol &&
                                        (promptResult.Text ?? "").Length > 25)
                                    {
                                        validBol = false;
                                        await userDialogs.AlertAsync(
                                            AppResources.MainPage_T2T_InvalidBOLAlertMessage);
                                    }
                                }

                                // The trimmed text is the BOL key passed to UpdateBolInventory.
                                bol = promptResult.Text.Trim();

                                // Select date from BOL - default to today.
                                var datePrompt = new DatePromptResult(false, DateTime.MinValue);
                                // The date picker reopens until it returns Ok, and today is
                                // preselected each time.
                                while (datePrompt.Ok == false)
                                {
                                    datePrompt = await userDialogs.DatePromptAsync(
                                        AppResources.MainPage_T2T_PickBOLDatePrompt,
                                        selectedDate: DateTime.Now);
                                }

                                date = datePrompt.SelectedDate;

                                PromptResult bolPromptResult;
                                var bolQty = 0d;

                                // Exits only on OK with blank text or a parseable number. No lower
                                // bound is checked here.
                                while (true)
                                {
                                    // The placeholder shows the quantity still to book, with one
                                    // decimal.
                                    bolPromptResult = await userDialogs.PromptAsync(
                                        string.Format(AppResources.MainPage_T2T_BolAllocationPromptMessage,
                                            dto.itemid, bol).UnescapeFormattingCharacters(),
                                        AppResources.MainPage_T2T_BolAllocationPromptTitle, okText: AppResources.Global_Ok,
                                        cancelText: AppResources.Global_Cancel, placeholder: qtyLeft.ToString("F1"),
                                        inputType: InputType.DecimalNumber);

                                    var validAmount = bolPromptResult.Ok &&
                                                      (string.IsNullOrWhiteSpace(bolPromptResult.Text) ||
                                                       double.TryParse(bolPromptResult.Text.Trim(), out _));
                                    if (validAmount)
                                    {
                                        break;
                                    }
                                }

                                // A blank entry books everything still unallocated to this BOL.
                                if (bolPromptResult.Text.Trim() == "")
                                    bolQty = qtyLeft;
                                else
                                {
                                    bolQty = double.Parse(bolPromptResult.Text.Trim());
                                }

                                // Caps the entry at what is left, so 1500 against 1000 remaining
                                // books 1000.
                                bolQty = Math.Min(bolQty, qtyLeft);
                                // A zero or negative entry books nothing, and the outer loop asks
                                // for a new BOL, date and amount.
                                if (bolQty > 0)
                                {
                                    podHelper.UpdateBolInventory(dto.itemrefid, bol, bolQty, date);
                                    qtyLeft -= bolQty;
                                }

                                // Repeat until all qty is allocated
                            }
                        }
                        else
                        {
                            // Assign to default BOL.
                            podHelper.UpdateBolInventory(dto.itemrefid, _defaultRetainBol, origQty,
                                DateTime.Now.AddDays(-1));
                        }
                    }

                    // Recipes in which this item is the added item. Compartments holding a
                    // recipe's FromItem count as compatible and are left out of the conflict check
                    // for typed names.
                    var blendsWithProduct = blender.GetBlendingRecipes(x => x.AddItemRefId == dto.itemrefid);
                    // 2. Allocate T2T to compartments for bulk items.
                    if (isCompartmentRequired)
                    {
                        // Loops until the whole transferred quantity is placed in compartments;
                        // each pass places at most qtyLeft, so the total never exceeds the
                        // transfer. qtyLeft is reset to the full quantity here, because the BOL
                        // loop above may already have counted it down to zero.
                        qtyLeft = origQty;
                        // The compartment list is read again on every pass, so bookings from
                        // earlier passes are visible.
                        while (qtyLeft > 0)
                        {
                            // Each pass starts again from the transaction's compartment. When that
                            // name is acceptable, no selection dialogs appear and only the
                            // quantity prompt repeats.
                            var compartment = dto.compartment ?? "";
                            var compartments = database.GetCompartments(false);

                            // Compatible compartments hold this item or a blend source. Every
                            // other compartment from the same list ends up in
                            // nonProductCompartments.
                            var productCompartments = compartments.Where(c =>
                                c.ItemRefId.Equals(dto.itemrefid) ||
                                blendsWithProduct.Any(b => b.FromItem.ItemRefId == c.ItemRefId));

                            var nonProductCompartments = compartments.Except(productCompartments);

                            // A compartment holding an incompatible product can't take this item
                            if (!string.IsNullOrEmpty(compartment) &&
                                nonProductCompartments.Select(c => c.Compartment).Contains(compartment,
                                                                   StringComparer.Create(CultureInfo.CurrentCulture,
                                                                       true)))
                            {
                                // The name match above ignores case under the current culture.
                                // Clearing the compartment afterwards sends the flow to the
                                // selection dialogs.
                                await userPrompts.AlertAsync(
                                    string.Format(
                                        AppResources.MainPage_T2T_IncompatibleCompartmentNoBlendAlertText,
                                        toastMessage, dto.compartment, dto.itemid),
                                        AppResources.MainPage_T2T_IncompatibleCompartmentNoBlendAlertTitle);

                                // Reset compartment information
                                compartment = null;
                            }

                            // Starts false so the first free-text prompt is shown.
                            var hasOtherCompartments = false;
                            if (string.IsNullOrEmpty(compartment))
                            {
                                // The transfer alert is shown whenever a compartment must be
                                // picked, before any list or free-text prompt.
                                await userPrompts.AlertAsync(
                                    string.Format(AppResources.MainPage_T2T_InventoryTransferAlertMessage,
                                        toastMessage).UnescapeFormattingCharacters(),
                                    AppResources.MainPage_T2T_InventoryTransferAlertTitle);

                                // The list is offered only when compatible compartments exist.
                                // Otherwise the flow goes straight to typing a name.
                                if (productCompartments.Any())
                                {
                                    // Other is passed as the destructive button. Together with
                                    // Cancel mapping to empty, both choices lead to the free-text
                                    // prompt.
                                    compartment = await userDialogs.ActionSheetAsync(
                                        AppResources.MainPage_T2T_AssignCompartmentActionSheetText, AppResources.Global_Cancel, AppResources.Global_Other, null,
                                        productCompartments.Select(c => c.Compartment).ToArray());
                                    if (compartment == AppResources.Global_Cancel)
                                        compartment = "";

                                    // Removes the " (blend)" text from the chosen label so it
                                    // matches the stored compartment name.
                                    compartment = compartment.Replace(" (blend)", string.Empty);
                                }
                            }

                            if ((string.IsNullOrEmpty(compartment) ? AppResources.Global_Other : compartment) == AppResources.Global_Other)
                            {
                                var promptResult = new PromptResult(false, "");
                                // Repeats until OK is pressed with a non-blank name that no
                                // unrelated product occupies.
                                while (!(promptResult.Ok &&
                                         !string.IsNullOrWhiteSpace(promptResult.Text) &&
                                         !hasOtherCompartments))
                                {
                                    promptResult = await userDialogs.PromptAsync(
                                        AppResources.MainPage_T2T_EnterCompartmentPromptText,
                                        AppResources.MainPage_T2T_EnterCompartmentPromptTitle, okText: AppResources.Global_Ok,
                                        cancelText: AppResources.Global_Cancel,
                                        placeholder: AppResources.Global_Compartment,
                                        inputType: InputType.Default);

                                    // Check if compartment is used for another product.
                                    hasOtherCompartments = false;
                                    if (promptResult.Ok)
                                    {
                                        var compartmentPrompt = promptResult.Text.Trim();
                                        // Matches names ignoring case, keeping only compartments
                                        // that hold neither this item nor a blend source.
                                        var otherCompartments = compartments.Where(c =>
                                            c.Compartment.Equals(compartmentPrompt, StringComparison.OrdinalIgnoreCase) &&
                                            !c.ItemRefId.Equals(dto.itemrefid) &&
                                            !blendsWithProduct.Any(b => b.FromItem.ItemRefId == c.ItemRefId));
                                        hasOtherCompartments = otherCompartments.Any();

                                        if (hasOtherCompartments)
                                        {
                                            // The alert names the product code of the first
                                            // conflicting compartment.
                                            var productcode = otherCompartments
                                                .FirstOrDefault(c =>
                                                    c.Compartment.Equals(compartmentPrompt,
                                                        StringComparison.OrdinalIgnoreCase)).ProductCode;
                                            await userDialogs.AlertAsync(
                                                string.Format(AppResources.MainPage_T2T_CompartmentInUseAlertText,
                                                        compartmentPrompt, productcode)
                                                    .UnescapeFormattingCharacters(),
                                                AppResources.MainPage_T2T_CompartmentInUseAlertTitle);
                                        }
                                    }
                                }

                                compartment = promptResult.Text.Trim();
                            }

                            // True when a compatible compartment of that name holds a different
                            // item, meaning a blend source. A compartment holding only this item,
                            // or a newly typed name, gives false.
                            var isBlendInCompartment =
                                productCompartments.Any(c =>
                                    c.Compartment.Equals(compartment,
                                        StringComparison.OrdinalIgnoreCase) && !c.ItemRefId.Equals(dto.itemrefid));

                            PromptResult qtyPromptResult;
                            var qty = 0d;
                            while (true)
                            {
                                qtyPromptResult = await userDialogs.PromptAsync(
                                    string.Format(
                                            AppResources.MainPage_T2T_AllocateCompartmentQtyPromptText,
                                            dto.itemid, compartment)
                                        .UnescapeFormattingCharacters(),
                                    AppResources.MainPage_T2T_AllocateCompartmentQtyPromptTitle,
                                    okText: AppResources.Global_Ok, cancelText: AppResources.Global_Cancel,
                                    placeholder: qtyLeft.ToString("F1"),
                                    inputType: InputType.DecimalNumber);

                                // Zero and negative values are refused here. A blank entry is
                                // accepted and means the rest.
                                var validAmt = qtyPromptResult.Ok &&
                                               (string.IsNullOrWhiteSpace(qtyPromptResult.Text) ||
                                                double.TryParse(qtyPromptResult.Text.Trim(), out var enteredQty) && enteredQty >= 0);
                                if (validAmt)
                                {
                                    break;
                                }
                            }

                            // Empty input allocates everything still unallocated. A negative entry
                            // is refused by the prompt above.
                            if (qtyPromptResult.Text.Trim() == "")
                                qty = qtyLeft;
                            else
                            {
                                // Parsing succeeds here because the loop above only exits after
                                // TryParse succeeded or the text was blank.
                                qty = Double.Parse(qtyPromptResult.Text.Trim());
                            }

                            // Capped at what is left, so the compartment total never exceeds the
                            // transfer. An entry of 0 books nothing and the pass repeats.
                            qty = Math.Min(qty, qtyLeft);
                            podHelper.UpdateCompartmentInventory(dto.itemrefid, compartment, qty);

                            // Decremented before blending so a failed blend can add the amount
                            // back.
                            qtyLeft -= qty;

                            // Create transfers for blends
                            if (isBlendInCompartment)
                            {
                                // The compatible compartment record with that name is passed to
                                // BlendProducts.
                                var blendCompartment = productCompartments.FirstOrDefault(c =>
                                    c.Compartment.Equals(compartment, StringComparison.OrdinalIgnoreCase));

                                var transferSucceeded =
                                    await BlendProducts(
                                        blendCompartment, dto.itemrefid, qty);

                                if (!transferSucceeded)
                                {
                                    await userDialogs.AlertAsync(
                                        AppResources.MainPage_T2T_TransferWarningAlertText,
                                        AppResources.MainPage_T2T_TransferWarningAlertTitle);

                                    // On failure the amount is returned to the count and booked
                                    // back out with a negative quantity, so the next pass asks for
                                    // it again.
                                    qtyLeft += qty;

                                    podHelper.UpdateCompartmentInventory(dto.itemrefid,
                                        compartment, -qty);
                                }
                            }
                        }

                        // Restores the full quantity after the compartment loop.
                        qtyLeft = origQty; // next line item
                    }
                }
            }

            // Send inventory snapshot to server
            var t = database.GetTrip();
            // Queued once for the whole list, and only when a trip exists, whether or not any item
            // was bulk.
            if (t != null)
                podHelper.EnqueueInventorySnapshot("INVENTORY", t.TripRefId);

            // The toast shows every transaction's line, including items that needed no allocation.
            userDialogs.Toast(sb.ToString());
        }

    }
}
