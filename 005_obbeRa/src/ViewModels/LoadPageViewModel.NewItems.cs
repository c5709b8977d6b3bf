/*
 * Handles what the load page does when it is navigated to, and the two flows that add load
 * details: blend ingredients and a newly picked product. A new navigation may show the load's
 * special instructions, while a back navigation is routed by which parameter came back: a product,
 * an item's on-board quantity for a load, or valid BOL photos. Both adding flows prompt for a
 * quantity per item, save a LoadDetail, publish LoadDetailUpdatedEvent, append it to
 * _load.LoadDetails and refresh through LoadTappedAsync(askComplete: false). Item selection is
 * re-enabled through _canSelectItem at the end of every navigation.
 */
using Acr.UserDialogs;
using obbeRa.Components;
using obbeRa.Components.Extensions;
using obbeRa.Events;
using obbeRa.Extensions;
using obbeRa.Models.DataModel;
using obbeRa.Models.DTO;
using obbeRa.Resources;
using obbeRa.Services.Interfaces;
using obbeRa.Views;
using Humanizer;
using Prism.Commands;
using Prism.Common;
using Prism.Events;
using Prism.Logging;
using Prism.Navigation;
using Prism.Unity;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace obbeRa.ViewModels
{
    public partial class LoadPageViewModel : ViewModelBase
    {
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            if (parameters.GetNavigationMode() == NavigationMode.New)
            {
                // Instructions are shown only when showInstructions is true and a Load was also
                // passed; Comments stand in when Instructions is null, and each "<br>" in any
                // letter case becomes a newline, so "A<BR>B" shows on two lines.
                if (parameters.TryGetValue("showInstructions", out bool showInstructions) && showInstructions && parameters.TryGetValue("load", out Load load))
                {
                    // The loading indicator is dismissed before the alert is raised.
                    userDialogs.HideLoading();

                    userPrompts.Alert((load.Instructions ?? load.Comments).Replace("<br>", Environment.NewLine, StringComparison.OrdinalIgnoreCase), AppResources.Global_SpecialInstructionsAlertTitle);
                }
            }
            else if (parameters.GetNavigationMode() == NavigationMode.Back)
            {
                // The back-navigation parameters are checked in this order and only the first one
                // present is acted on.
                if (parameters.TryGetValue("newItem", out ProductDTO newItem))
                {
                    await HandleNewItemLoaded(newItem);
                }
                else if (parameters.TryGetValue("loadId", out Guid loadId))
                {
                    var itemRefId = parameters.GetValue<Guid>("itemRefId");
                    var originalOnBoardQty = parameters.GetValue<double>("origOnBoardQty");
                    var onBoardQty = parameters.GetValue<double?>("onBoardQty");
                    var loadedQty = parameters.GetValue<double>("loadedQty");

                    // An item already tracked gets its original on-board quantity back when
                    // anything was loaded, otherwise the returned quantity, with null read as 0;
                    // for example loadedQty 5, original 100 and returned 95 store 100. An
                    // untracked item always stores the returned quantity, and both paths narrow
                    // the value to float.
                    if (_currentOnBoardQty.ContainsKey(itemRefId))
                    {
                        _currentOnBoardQty[itemRefId] = loadedQty > 0 ? Convert.ToSingle(originalOnBoardQty) : Convert.ToSingle(onBoardQty ?? 0);
                    }
                    else
                    {
                        _currentOnBoardQty.Add(itemRefId, Convert.ToSingle(onBoardQty ?? 0));
                    }

                    // The load is read again from the database so the refresh below works on the
                    // stored state.
                    Load = database.GetLoad(loadId);

                    await LoadTappedAsync(askComplete: false);
                }
                else if (parameters.TryGetValue("bolPhotosValid", out bool bphv) && bphv)
                {
                    // Valid BOL photos coming back lead straight into the completion handler.
                    await CompleteCommandHandler();
                }
            }

            // Reached after every branch, including a new navigation that showed no instructions.
            _canSelectItem = true;
        }

        /// <summary>
        /// Expands a blend row into its ingredients. No ingredients does nothing, one ingredient
        /// just selects the row's details without prompting, and more than one prompts for every
        /// ingredient under every blend detail.
        /// </summary>
        private async Task LoadBlendIngredients(LoadDetailViewModel item)
        {
            var itemsToLoad = await GetItemsToLoad(item.ToDto());

            if (!itemsToLoad.Any())
            {
                return;
            }

            if (itemsToLoad.Count == 1)
            {
                await ExecuteSelectItemCommand(item.Details);
                return;
            }

            foreach (var blendDetail in item.Details)
            {
                foreach (var ingredient in itemsToLoad)
                {
                    // The placeholder uses the blend detail's unit while the prompt text uses the
                    // row's unit.
                    var promptPlaceholder = string.Format(AppResources.LoadPage_AmountToLoadPlaceholderTextFormat, blendDetail.Uom);

                    var promptResult = await userPrompts.PromptAsync(string.Format(AppResources.LoadPage_AmountToLoadPromptTextFormat,
                                                                                    blendDetail.QtyToLoad,
                                                                                    item.Uom,
                                                                                    blendDetail.ItemDesc,
                                                                                    blendDetail.MobileCompartment,
                                                                                    ingredient.Description).UnescapeFormattingCharacters(),
                                                                                    AppResources.Global_Quantity,
                                                                                    AppResources.Global_Ok,
                                                                                    AppResources.Global_Cancel,
                                                                                    promptPlaceholder);
                    // Cancelling skips only this ingredient; the next one is still prompted.
                    if (!promptResult.Ok)
                    {
                        continue;
                    }

                    // Text that does not parse (by the current culture) shows an alert and moves
                    // on without asking again.
                    if (double.TryParse(promptResult.Text, out double qtyToLoad))
                    {
                        double? grossQtyLoaded = null;

                        // The ingredient row takes the supplier and compartment of its blend
                        // detail, with the mobile and server compartments falling back to
                        // Compartment, and it starts with no gross quantity.
                        var detail = new LoadDetail
                        {
                            DetailRefId = Guid.NewGuid(),
                            SupplierRefId = blendDetail.SupplierRefId,
                            SupplierID = blendDetail.SupplierID,
                            SupplierName = blendDetail.SupplierName,
                            LoadRefId = _load.LoadRefId,
                            ItemRefId = ingredient.ItemRefId,
                            ItemId = ingredient.ItemId,
                            ItemDesc = ingredient.Description,
                            PcsToQtyMultiplier = Convert.ToDouble(ingredient.PcsToQtyMultiplier),
                            QtyToLoad = qtyToLoad,
                            GrossQtyLoaded = grossQtyLoaded,
                            Compartment = blendDetail.Compartment,
                            MobileCompartment = blendDetail.MobileCompartment ?? blendDetail.Compartment,
                            ServerCompartment = blendDetail.ServerCompartment ?? blendDetail.Compartment,
                            Uom = ingredient.Uom,
                            IsBlendIngredient = true
                        };

                        database.SaveLoadDetail(detail);
                        eventAggregator.GetEvent<LoadDetailUpdatedEvent>().Publish(detail);

                        _load.LoadDetails.Add(detail);
                    }
                    else
                    {
                        await userPrompts.AlertAsync(AppResources.LoadPage_EnterValidLoadQtyAlertText, AppResources.Global_Invalid);
                    }
                }

                // Once all ingredients of this blend detail have been prompted, saved or not, the
                // blend detail loses its supplier, gets gross 0 and net null, and gets a BOL of
                // "blend_" plus the local time formatted yyyyMMddHHmm.
                blendDetail.SupplierRefId = null;
                blendDetail.SupplierID = null;
                blendDetail.SupplierName = null;
                blendDetail.GrossQtyLoaded = 0;
                blendDetail.NetQtyLoaded = null;
                blendDetail.BolNumber = string.Format("blend_{0:yyyyMMddHHmm}", DateTime.Now);

                database.SaveLoadDetail(blendDetail);
            }

            // After the refresh, the first row containing any of the ingredients is selected so
            // loading can continue there.
            await LoadTappedAsync(askComplete: false);

            var detailToSelect = LoadDetails.FirstOrDefault(d => d.Details.Any(ld => itemsToLoad.Any(i => i.ItemRefId == ld.ItemRefId)));

            if (detailToSelect != null)
            {
                await ExecuteSelectItemCommand(detailToSelect.Details);
            }
        }

        /// <summary>
        /// Saves the picked product, expands it through GetItemsToLoad and prompts a quantity for
        /// each resulting item, then offers to search for another product.
        /// </summary>
        private async Task HandleNewItemLoaded(ProductDTO newItem)
        {
            var trip = database.GetTrip();

            database.SaveItem(newItem);

            var itemsToLoad = await GetItemsToLoad(newItem);

            if (itemsToLoad.Any())
            {
                // The truck's inventory location comes from the trip's active asset and is used
                // only to show the on-hand quantity in the prompt.
                var truckInventoryLocation = database.GetInventoryLocationRefIdForAssociatedObject(trip.ActiveTripAssetRefId);

                foreach (var item in itemsToLoad)
                {
                    // Looking for a match on the itemRefId as there seems
                    // to be some cases where items can produce the same string
                    // output for the Description prop
                    if (Load.LoadDetails.Any(d => d.ItemRefId == item.ItemRefId)
                        && itemsToLoad.Count <= 1)
                    {
                        // Inform the user that the loaded product has already been added
                        // to the load and give them the option of loading more of it
                        var loadMoreResult = await userPrompts.ConfirmAsync(
                            string.Format(AppResources.LoadPage_LoadItem_ProductAlreadyLoadedConfirmText, item.Description),
                            AppResources.LoadPage_LoadItem_ProductAlreadyLoadedConfirmTitle);

                        // A confirmed answer opens the first row that already holds this item;
                        // either way the item is not prompted again. This check only applies when
                        // there is at most one item, so with several ingredients an already-loaded
                        // one is still prompted.
                        if (loadMoreResult)
                        {
                            var detailToUpdate = LoadDetails.FirstOrDefault(d => d.Details.Any(d => d.ItemRefId == item.ItemRefId));

                            if (detailToUpdate != null)
                            {
                                LoadDetailSelectedCommand.Execute(detailToUpdate);
                            }
                        }

                        continue;
                    }

                    // At most one record with positive on-hand quantity per item at the truck's
                    // location is expected, since SingleOrDefault throws on more; none found shows
                    // 0 in the prompt.
                    var truckCurrentInventory = database.GetCurrentInventory().SingleOrDefault(i => i.InventoryLocationRefID == truckInventoryLocation
                                                                                                  && i.ItemRefID == item.ItemRefId
                                                                                                  && i.QtyOH > 0);

                    // Bulk handling is decided from the picked product's unit, not each item's,
                    // and chooses between the amount-to-load and amount-loaded wording.
                    var isBulkItem = database.IsBulkItem(newItem.Uom);
                    var promptString = isBulkItem ? AppResources.LoadPage_LoadItemPromptTrailerBulkText : AppResources.LoadPage_LoadItemPromptTrailerText;
                    var promptPlaceholder = isBulkItem ? string.Format(AppResources.LoadPage_AmountToLoadPlaceholderTextFormat, item.Uom)
                                                       : string.Format(AppResources.LoadPage_AmountLoadedPlaceholderTextFormat, item.Uom);

                    var promptResult = await userPrompts.PromptAsync(string.Format(AppResources.LoadPage_LoadItemPromptTextFormat,
                                                                                    truckCurrentInventory?.QtyOH ?? 0,
                                                                                    item.Uom,
                                                                                    item.Description,
                                                                                    promptPlaceholder),
                                                                                    AppResources.Global_Quantity,
                                                                                    AppResources.Global_Ok,
                                                                                    AppResources.Global_Cancel,
                                                                                    promptPlaceholder);
                    // Cancelling skips this item and carries on with the rest.
                    if (!promptResult.Ok)
                    {
                        continue;
                    }

                    if (double.TryParse(promptResult.Text, out double qtyToLoad))
                    {
                        double? grossQtyLoaded = null;

                        // Gross quantity is filled only for a non-bulk item on a load that has
                        // started; entering 12 there gives GrossQtyLoaded 12, while a bulk item or
                        // an unstarted load leaves it null.
                        if (!isBulkItem && !IsNotStarted)
                        {
                            grossQtyLoaded = qtyToLoad;
                        }

                        InventoryLocation loadingInventory = null;

                        // The driver picks a loading inventory location only once the load has
                        // started; otherwise the detail keeps a null location.
                        if (!IsNotStarted)
                        {
                            loadingInventory = await SelectInventoryLocation();
                        }

                        // Save to database
                        var detail = new LoadDetail
                        {
                            DetailRefId = Guid.NewGuid(),
                            LoadRefId = _load.LoadRefId,
                            ItemRefId = item.ItemRefId,
                            ItemId = item.ItemId,
                            ItemDesc = item.Description,
                            PcsToQtyMultiplier = Convert.ToDouble(item.PcsToQtyMultiplier),
                            QtyToLoad = qtyToLoad,
                            GrossQtyLoaded = grossQtyLoaded,
                            Uom = newItem.Uom,
                            InventoryLocationRefId = loadingInventory?.InventoryLocationRefId,
                            IsBlendIngredient = true
                        };

                        // Saved and announced before it is added to the in-memory load, matching
                        // the blend flow.
                        database.SaveLoadDetail(detail);
                        eventAggregator.GetEvent<LoadDetailUpdatedEvent>().Publish(detail);

                        _load.LoadDetails.Add(detail); // Pick up the new detail in the list

                        // Refreshing after each saved item keeps the page's rows current while the
                        // loop continues.
                        await LoadTappedAsync(askComplete: false);

                        grossQtyLoaded = null; // Reset for the next item in the list
                    }
                    else
                    {
                        // An unparseable quantity alerts and the item is skipped, not re-prompted.
                        await userPrompts.AlertAsync(AppResources.LoadPage_EnterValidLoadQtyAlertText, AppResources.Global_Invalid);
                    }
                }

                // Allow the driver to add the product to the load
                var addRemainingResult = await userPrompts.ConfirmAsync(AppResources.LoadPage_LoadItem_LoadMoreConfirmText,
                                                                        AppResources.LoadPage_LoadItem_LoadMoreConfirmTitle);

                // Only reached when there were items to load; a yes goes back to product search
                // for another product.
                if (addRemainingResult)
                {
                    await GoToProductSearchPageCommand();
                }
            }
        }
    }
}
