/*
 * Drives a pre-trip prior-cargo page. On navigation it receives a pre-trip inventory payload,
 * saves its items and inventory rows to the local database, and groups products into compartment
 * view models that the page binds to. Commands and two aggregator events let the driver add
 * compartments, add, edit, remove or clear products, and empty the vehicle. Each of these is gated
 * by the CanAdjustInventory, CanZeroOutInventory or CanAddCompartments flags, and the driver's
 * confirmation answers are written as audit records. InitializeAsync must run before anything
 * else, because it sets the vehicle, asset and inventory location that later steps read. The Next
 * command turns compartment contents into inventory DTOs, settles retained BOL quantities through
 * prompts, stores per-compartment inventory and passes the results to the next page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using obbeRa.Components.Extensions;
using obbeRa.Events;
using obbeRa.Models;
using obbeRa.Models.DataModel;
using obbeRa.Models.ViewModels;
using obbeRa.Resources;
using obbeRa.Services;
using obbeRa.Services.Interfaces;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using XCT.Popups.Prism;
using obbeRa.Models.DTO;
using obbeRa.Models.Exceptions;
using Newtonsoft.Json;
using obbeRa.Components;
using Unity;
using Xamarin.CommunityToolkit.ObjectModel;

namespace obbeRa.ViewModels
{
    /// <summary>
    /// Holds two event-aggregator subscriptions for its whole lifetime, and Dispose releases both
    /// of them.
    /// </summary>
    public class PriorCargoPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Token returned by the add-item subscription, kept so that Dispose can unsubscribe it.
        /// </summary>
        private SubscriptionToken addItemToken;
        private SubscriptionToken emptyCompartmentToken;
        /// <summary>
        /// Parameters received in InitializeAsync. They are handed back when going back, and they
        /// are forwarded to the next page without the "inventory" key.
        /// </summary>
        private INavigationParameters originalParams;

        /// <summary>
        /// Read once from preferences in the constructor. When it is true, InitializeAsync sets
        /// CanZeroOutInventory to false, which disables emptying compartments, removing items and
        /// clearing the truck.
        /// </summary>
        private readonly bool _loadByWeight;
        private bool _requireCompartment;
        private bool _requireBol;
        /// <summary>
        /// Starting retained BOL number, which OnNavigatedTo replaces with the preference value. It
        /// serves as the prompt default, as the fallback for a blank entry, and as the BOL used
        /// when the driver declines the retained-BOL question.
        /// </summary>
        private string _defaultRetainBol = "RETAIN";
        /// <summary>
        /// Compared with "alpha" to choose the keyboard shown for the BOL number prompt.
        /// </summary>
        private string _bolKeyboardType;

        /// <summary>
        /// Set from the "primaryVehicleRefId" parameter. InitializeAsync throws when the parameter
        /// is absent, so later code reads .Value directly.
        /// </summary>
        private Guid? _vehicleRefId;

        private OrgAsset _asset;
        /// <summary>
        /// Inventory location of the vehicle asset. Every InventoryDTO built on Next carries this
        /// location.
        /// </summary>
        private Guid? _vehicleInventoryLocationRefId;
        private string _trailerNumber;
        private string _truckNumber;
        private string _tripCode;
        private Guid _tripRefId;
        private ObservableRangeCollection<PriorCargoCompartmentViewModel> _compartments;
        /// <summary>
        /// Snapshot of the inventory as received. Next uses it to find inventory ref ids and to
        /// detect stocked items that were left out of every compartment.
        /// </summary>
        private List<InventoryViewModel> _originalInventory;
        /// <summary>
        /// Payload kept so that Reload can rebuild the compartments and Next can compare committed
        /// amounts with the known BOL quantities.
        /// </summary>
        private PretripInventoryDTO _pretripInventory;

        private readonly INavigationService navigationService;
        private readonly IPopupService popupService;
        private readonly IEventAggregator eventAggregator;
        private readonly IPODHelpers podHelpers;
        private readonly IDeliveryDb database;
        private readonly IUserDialogs userDialogs;
        private readonly IInstrumentation instrumentation;
        private readonly IInventoryManagementHelpers inventoryManagement;

        private bool _canZeroOutInventory;
        private bool _canAdjustInventory;
        private bool _canAddCompartments;

        public PriorCargoPageViewModel( 
            INavigationService navigationService, 
            IPopupService popupService, 
            IEventAggregator eventAggregator,
            IPODHelpers podHelpers,
            IDeliveryDb database,
            IUserPrompts userPrompts,
            IUserDialogs userDialogs,
            IInstrumentation instrumentation,
            IInventoryManagementHelpers inventoryManagement)
        {
            this.navigationService = navigationService;
            this.popupService = popupService;
            this.eventAggregator = eventAggregator;
            this.podHelpers = podHelpers;
            this.database = database;
            this.userPrompts = userPrompts;
            this.userDialogs = userDialogs;
            this.instrumentation = instrumentation;
            this.inventoryManagement = inventoryManagement;

            // Both preferences are read here, so they keep their values for the life of this view
            // model.
            _loadByWeight = database.GetPreferenceValue<bool>(AppConstants.g_LOAD_BY_WEIGHT_PREFERENCE_KEY, false); 
            _bolKeyboardType = this.database.GetPreferenceValue<string>(AppConstants.g_BOL_KEYBOARD_TYPE_PREFERENCE_KEY, AppConstants.g_BOL_KEYBOARD_TYPE_DEFAULT_VALUE);
            
            // Goes back with the parameters this page was opened with.
            BackButtonCommand = new DelegateCommand(async () =>
            {
                await navigationService.GoBackAsync(originalParams, false, true);
            });

            NextButtonCommand = new DelegateCommand(async () =>
            {
                await HandleNextButtonCommand();
            });

            // Rebuilds the compartments from the stored payload on a background task while a
            // loading indicator shows. Any unsaved edits on screen are therefore replaced. The
            // task is not awaited, so the command returns at once.
            ReloadCommand = new DelegateCommand(() =>
            {
                Task.Run(() =>
                {
                    using (this.userDialogs.Loading($"{AppResources.Global_Loading}..."))
                    {
                        this.InitializeInventory(_pretripInventory);
                    }
                });
            });

            // Adding a compartment needs both flags. The popup returns a NewCompartment under the
            // "compartment" key, and a missing value means the driver cancelled.
            AddCompartmentCommand = new DelegateCommand(async () =>
            {
                if (!CanAddCompartments || !CanAdjustInventory)
                {
                    await userPrompts.AlertAsync(AppResources.PriorCargoPage_CannotAddCompartmentsAlertText, AppResources.Global_Warning, AppResources.Global_Ok);
                    return;
                }
                var popupResult = await popupService.ShowPopupAsync("PriorCargoAddCompartmentPopup", new PopupParameters());
                // cancelled
                if (!popupResult.Parameters.TryGetValue<NewCompartment>("compartment", out var arg))
                    return;
                
                // validate fields
                if (string.IsNullOrWhiteSpace(arg.CompartmentName))
                    return;
                // A blank name or a zero capacity ends the command silently, without an alert.
                if (arg.Capacity == 0)
                    return;

                await HandleNewCompartmentAdded(arg);
            });

            // Raised from a compartment's add button with that compartment as the payload. The
            // request is refused when inventory can't be adjusted or the compartment's contents
            // block a new product. Otherwise product search opens, and the chosen product arrives
            // later in OnNavigatedTo.
            addItemToken = eventAggregator.GetEvent<PriorCargoAddItemToCompartmentEvent>().Subscribe(async (arg) => {
                if (!CanAdjustInventory || !CanAddItemToCompartment(arg))
                {
                    await userPrompts.AlertAsync(AppResources.PriorCargoPage_CantAddItemsToCompartmentAlertText, AppResources.Global_Warning, AppResources.Global_Ok);
                    return;
                }
                await this.HandleAddItemCommand(arg);
            });

            // Emptying requires CanZeroOutInventory and at least one product in the compartment. A
            // null compartment or a null product list counts as nothing to clear.
            emptyCompartmentToken = eventAggregator.GetEvent<PriorCargoEmptyCompartmentEvent>().Subscribe(async (arg) => {
                var canClear = false;
                if (CanZeroOutInventory)
                {
                    canClear = arg?.Products?.Any() ?? false;
                }

                // can't clear, let the driver know
                if (!canClear)
                {
                    await userPrompts.AlertAsync(AppResources.PriorCargoPage_CannotClearCompartmentAlertText, AppResources.Global_Warning, AppResources.Global_Ok);
                    return;
                }

                // they can clear, let's ask em how bad they want to clear it
                var confirm = await userPrompts.ConfirmAsync(
                    string.Format(AppResources.PriorCargoPage_ClearCompartmentConfirmTextFormat, arg.CompartmentName),
                    AppResources.Global_Confirm,
                    AppResources.Global_Yes,
                    AppResources.Global_No
                );

                // record their response for potential audit later
                this.database.CreateAuditRecord(
                    $"driver answered {(confirm?"Yes":"No")} when asked to empty compartment {arg.CompartmentName} on vehicle {this._asset.AssetID} prior to trip {this._tripCode}", 
                    "DRIVER_RESPONSE",
                    Models.DataModel.Audit.LogLevel.Info,
                    this._tripRefId,
                    "Trip"
                );

                // The answer is audited before it is acted on, so a No is recorded as well as a
                // Yes.
                if (!confirm)
                    return;

                // clear the product list of products
                arg.Products.Clear();

                // make sure we can still add products
                arg.CanAddProducts = CanAdjustInventory && CanAddItemToCompartment(arg);
                // After clearing there is nothing left to empty. CanAddProducts is recomputed
                // because an empty compartment passes the content checks in
                // CanAddItemToCompartment.
                arg.CanEmptyCompartment = false;

                // update the UI
                this.RaisePropertyChanged("Products");
                // Notifications are raised by string name on this view model, not on the
                // compartment object itself.
                this.RaisePropertyChanged("Compartments");
            });

            // Editing is allowed only while CanAdjustInventory is true. ObservesProperty
            // re-evaluates CanExecute whenever that property changes.
            EditCompartmentItemCommand = new DelegateCommand<PriorCargoCompartmentItemViewModel>(async arg => {
                await HandleEditCompartmentItemCommand(arg);
            },
            (arg) =>{
                return CanAdjustInventory;
            }).ObservesProperty(() => CanAdjustInventory);

            // Removal needs CanZeroOutInventory. The driver's answer is audited whichever way it
            // goes.
            RemoveCompartmentItemCommand = new DelegateCommand<PriorCargoCompartmentItemViewModel>(async arg =>{
                var confirm = await userPrompts.ConfirmAsync(
                    string.Format(AppResources.PriorCargoPage_RemoveCompartmentItemConfirmTextFormat, arg.Description, arg.Compartment),
                    AppResources.Global_Confirm,
                    AppResources.Global_Yes,
                    AppResources.Global_No
                );

                this.database.CreateAuditRecord(
                    $"driver answered {(confirm?"Yes":"No")} when asked to remove product {arg.Description} from compartment {arg.Compartment} on vehicle {this._asset.AssetID} prior to trip {this._tripCode}",
                    "DRIVER_RESPONSE",
                    Models.DataModel.Audit.LogLevel.Info,
                    this._tripRefId,
                    "Trip"
                );

                if (confirm)
                {
                    // The quantity is set to zero before removal, so the item view model no longer
                    // carries its old amount.
                    arg.Quantity = 0;
                    // The owning compartment is matched by name, ignoring case. If no compartment
                    // matches, only the Compartments notification is raised.
                    var compartment = Compartments.FirstOrDefault(c => c.CompartmentName.Equals(arg.Compartment, StringComparison.OrdinalIgnoreCase));
                    compartment?.Products?.Remove(arg);

                    if (compartment != null)
                    {
                        compartment.CanAddProducts = CanAdjustInventory && CanAddItemToCompartment(compartment);
                        // For example, removing the only product with quantity 5 leaves no product
                        // above zero, so CanEmptyCompartment becomes false.
                        compartment.CanEmptyCompartment = CanZeroOutInventory && compartment.Products?.Any(p => p.Quantity > 0) == true;
                        this.RaisePropertyChanged("Products");
                    }

                    this.RaisePropertyChanged("Compartments");
                }
            },
            arg => CanZeroOutInventory).ObservesProperty(() => CanZeroOutInventory);

            /*
            We need to have the driver confirm this, just in case.
            */
            ClearTruckCommand = new DelegateCommand(async () => {
                // Clearing the whole truck follows the same confirm-then-audit pattern.
                var confirm = await userPrompts.ConfirmAsync(
                    AppResources.PriorCargoPage_EmptyTruckConfirmText,
                    AppResources.Global_Confirm,
                    AppResources.Global_Yes,
                    AppResources.Global_No
                );

                this.database.CreateAuditRecord(
                    $"driver answered {(confirm?"Yes":"No")} when asked to clear vehicle {this._asset.AssetID} prior to trip {this._tripCode}",
                    "DRIVER_RESPONSE",
                    Models.DataModel.Audit.LogLevel.Info,
                    this._tripRefId,
                    "Trip"
                );

                if (confirm)
                {
                    List<PriorCargoCompartmentViewModel> filtered = new List<PriorCargoCompartmentViewModel>();
                    foreach(var compartment in Compartments)
                    {
                        // A compartment counts as one of the asset's own when its name equals an
                        // asset CompartmentId. Unlike the other lookups, this is a case-sensitive
                        // comparison. The asset's own compartments keep their entry but lose all
                        // products. Any other compartment is removed entirely, including the
                        // Default one and any added through the popup.
                        bool isDefault = _asset.Compartments?.Any(c => c.CompartmentId == compartment.CompartmentName) == true;
                        if (isDefault)
                        {
                            compartment.Products.Clear();
                        }
                        else
                        {
                            filtered.Add(compartment);
                        }
                    }
                    // Removals are collected during the loop and done afterwards, because changing
                    // Compartments while enumerating it would throw.
                    Compartments.RemoveRange(filtered);
                    this.RaisePropertyChanged(nameof(Compartments));
                }
            }, () => CanZeroOutInventory).ObservesProperty(() => CanZeroOutInventory);
        }

        /// <summary>
        /// Builds the next page's inventory in three passes. First, one row per grouped item, with
        /// any BOL prompts that item needs. Second, zero rows for stocked items that are in no
        /// compartment. Third, per-compartment records. It then navigates. Cancelling any BOL
        /// prompt returns at once, with no navigation.
        /// </summary>
        async Task HandleNextButtonCommand()
        {
            // Stored BOLs and compartment inventory are cleared first, so the rows written below
            // replace earlier ones instead of adding to them.
            database.ClearBols();
            database.ClearCompartments();

            //Navigate
            var nextPageParams = new NavigationParameters();
            // Every original parameter except "inventory" is carried forward. "inventory" is
            // replaced with the new DTO list at the end.
            foreach (var key in originalParams.Keys.Where(x => x != "inventory"))
                nextPageParams.Add(key, originalParams[key]);

            // Caches IsBulkItem per unit of measure, so the database is asked only once for each
            // uom.
            var bolPairs = new Dictionary<string, bool>();
            // Products from all compartments are grouped by item, so an item split across
            // compartments becomes one row with the summed quantity. For example, 300 in C1 and
            // 200 in C2 give a single row of 500.
            var compartmentGroups = Compartments.SelectMany(c => c.Products).GroupBy(p => p.ItemRefId).ToArray();
            var inventories = new List<InventoryDTO>();

            foreach (var product in compartmentGroups)
            {
                var item = database.GetItem(product.Key);
                // Items unknown to the database produce neither a BOL update nor an inventory row.
                // Because they still count as tracked, the zero-out pass below skips them too.
                if (item == null)
                    continue;

                if (!bolPairs.TryGetValue(item.Uom, out var val))
                    bolPairs.Add(item.Uom, database.IsBulkItem(item.Uom));

                //Get bols
                if (bolPairs[item.Uom] && podHelpers.IsBOLRequired(_vehicleRefId.Value, item.ItemGroupName))
                {
                    //Check to see if there are any BOL's for this inventory item
                    double commitedAmount = product.Sum(p => p.Quantity);
                    // The known amount is the total of the payload's BOLs for this item, and it is
                    // compared with the committed amount as a double. For example, BOLs of 300 and
                    // 200 against 500 committed match, so each BOL is written back unchanged.
                    decimal knownAmount = _pretripInventory.BOLs
                        .Where(b => b.ItemRefId == item.ItemRefId)
                        .Sum(b => b.Quantity);

                    //No need to adjust BOL inventory if the numbers are the same
                    if (commitedAmount == Convert.ToDouble(knownAmount))
                    {
                        // When the totals match, every existing BOL for the item is re-recorded
                        // with its own location, quantity and date.
                        var keepProds =  _pretripInventory.BOLs
                            .Where(b => b.ItemRefId == item.ItemRefId).ToList();
                        keepProds.ForEach(b => podHelpers.UpdateBolInventory(item.ItemRefId, b.Location, Convert.ToDouble(b.Quantity), b.BolDate));
                    }
                    else
                    {
                        //Prompt the user for whether or not a retained bol is being used.
                        var confirm = await userDialogs.ConfirmAsync(
                            string.Format(AppResources.PriorCargoPage_RetainedBOLConfirmTextFormat, item.Description),
                            AppResources.MeteredDeliveryPage_HaveBolPromptTitle,
                            AppResources.Global_Yes,
                            AppResources.Global_No
                        );

                        // Yes means the driver spreads the committed amount across one or more
                        // retained BOLs. No records the whole amount under the default retained
                        // BOL, dated one day before now.
                        if (confirm)
                        {
                            //We need to set the BOL quantity to the total quantity, and the "Retained BOL" value
                            var remaining = commitedAmount;
                            // Each pass asks for a BOL number, a date and an amount, then
                            // subtracts the amount. The loop ends when nothing remains. For
                            // example, with 500 committed, allocating 300 leaves 200. The next
                            // pass first alerts about the 200 still unallocated, then pre-fills
                            // 200.0 in the amount prompt.
                            while (remaining > 0)
                            {
                                if (remaining != commitedAmount)
                                {
                                    await userDialogs.AlertAsync(
                                        string.Format(AppResources.PretripInventoryPage_UnallocatedBOLAmountAlertTextFormat,
                                            remaining, item.Uom, item.Description) 
                                    );
                                }
                                string bolNumber = "";
                                PromptResult prompt1 = new PromptResult(false,"");
                                do
                                {
                                    var inputType = InputType.Default;
                                    // The "alpha" preference keeps the default keyboard, and any
                                    // other value shows a numeric one.
                                    if (this._bolKeyboardType == "alpha")
                                        inputType = InputType.Default;
                                    else
                                        inputType = InputType.Number;
                                    PromptResult result = await userDialogs.PromptAsync(StringExtensions.UnescapeFormattingCharacters(AppResources.PretripInventoryPage_RetainedBOLPromptText), AppResources.MainPage_T2T_EnterBOLPromptTitle, AppResources.Global_Ok, AppResources.Global_Cancel, _defaultRetainBol, inputType);
                                    prompt1 = result;
                                    // Entries longer than 25 characters raise an alert and prompt
                                    // again. Cancelling leaves the loop.
                                    if (prompt1.Ok && (prompt1.Text ?? "").Length > 25)
                                    {
                                        await userDialogs.AlertAsync(AppResources.DeliveryPage_BOLTooLongAlertText);
                                    }
                                }while(prompt1.Ok && (prompt1.Text ?? "").Length > 25);
                                var valid = prompt1.Ok && !((prompt1.Text ?? "").Length > 25);

                                // Cancelling the BOL number prompt returns from the whole method.
                                // No inventory rows, compartment records or navigation follow, and
                                // UpdateBolInventory calls already made for earlier items are not
                                // undone here.
                                if (!valid)
                                    return;

                                // A blank or whitespace-only entry falls back to the default
                                // retained BOL number.
                                bolNumber = string.IsNullOrWhiteSpace(prompt1.Text.Trim()) ? _defaultRetainBol : prompt1.Text.Trim();
                                DateTimeOffset retainBolDate = DateTimeOffset.Now;
                                // Cancelling the date prompt also abandons the whole Next action.
                                var retainBolDatePrompt = await userDialogs.DatePromptAsync(AppResources.MainPage_T2T_PickBOLDatePrompt, DateTime.Now);
                                if (!retainBolDatePrompt.Ok)
                                    return;

                                retainBolDate = new DateTimeOffset(retainBolDatePrompt.SelectedDate);
                                PromptResult prompt2 = new PromptResult(false,"");
                                
                                double thisAmount = 0;
                                bool valid2;
                                do
                                {
                                    // The amount prompt is pre-filled with the remaining amount to
                                    // one decimal place. Cancelling ends the method. Text that is
                                    // neither blank nor parsable as a double prompts again.
                                    var result = await userDialogs
                                    .PromptAsync(
                                        string.Format(
                                            StringExtensions.UnescapeFormattingCharacters(AppResources.MainPage_T2T_BolAllocationPromptMessage),
                                            item.Description,
                                            bolNumber
                                        ),
                                        AppResources.MainPage_T2T_BolAllocationPromptTitle, 
                                        AppResources.Global_Ok, 
                                        AppResources.Global_Cancel, 
                                        remaining.ToString("F1"), 
                                        inputType: Acr.UserDialogs.InputType.DecimalNumber 
                                    );
                                    prompt2 = result;
                                    if (!prompt2.Ok)
                                        return;

                                    valid2 = prompt2.Ok && (string.IsNullOrWhiteSpace(prompt2.Text) || double.TryParse(prompt2.Text.Trim(), out _));
                                }
                                while(!valid2);

                                // A blank amount takes everything that still remains.
                                if(prompt2.Text.Trim() == "")
                                {
                                    thisAmount = remaining;
                                }
                                else
                                {
                                    thisAmount = double.Parse(prompt2.Text.Trim());
                                }

                                // Amounts above what remains are capped. For example, typing 350
                                // with 200 remaining allocates 200 and ends the loop.
                                thisAmount = Math.Min(
                                    thisAmount,
                                    remaining
                                );
                                // A zero or negative amount writes nothing and leaves the
                                // remainder unchanged, so the loop asks again for the same amount.
                                if (thisAmount > 0)
                                {
                                    podHelpers.UpdateBolInventory(item.ItemRefId, bolNumber, thisAmount, retainBolDate);
                                    remaining -= thisAmount;
                                }
                            }
                        }
                        else
                        {
                            //Everything goes to a retained BOL, so we just update the quantity and leave it at that
                            podHelpers.UpdateBolInventory(item.ItemRefId, _defaultRetainBol, commitedAmount, DateTimeOffset.Now.AddDays(-1));
                        }
                    }
                }

                //Update the inventory record for this item
                InventoryDTO dto = new InventoryDTO
                {
                    itemDescription = item.Description,
                    itemId = item.ItemId,
                    inventoryLocationRefId = _vehicleInventoryLocationRefId.Value,
                    itemRefId = item.ItemRefId,
                    qtyoh = Convert.ToSingle(product.Sum(p => p.Quantity)),
                    uom = item.Uom,
                    inventoryRefId = _originalInventory.FirstOrDefault(i => i.ItemRefID == product.Key)?.InventoryRefID ?? Guid.Empty
                };
                // Each grouped item gives one row. Its quantity is the summed amount converted to
                // float, and its inventoryRefId comes from the original snapshot, or is Guid.Empty
                // for items that were not there before.
                inventories.Add(dto);
            }

            // items that were on hand but weren't put in any compartment are reported as zero'd out
            var stockedIds = _originalInventory.Where(i => i.QtyOH > 0).Select(p => p.ItemRefID).ToArray();
            // This includes items skipped above for being unknown to the database, so they are not
            // zeroed out here either.
            var trackedIds = compartmentGroups.Select(p => p.Key);

            // Items that had a positive on-hand quantity but appear in no compartment are sent
            // with qtyoh 0. For example, an item with 40 on hand whose compartment was emptied is
            // reported as zero.
            foreach (var id in stockedIds)
            {
                if (trackedIds.Contains(id))
                    continue;

                // If the item is not found in the database, no zero row can be built, so it is
                // skipped.
                var missedItem = database.GetItem(id);

                // nothing to do here, haven't found the product in the database
                if (missedItem == null)
                    continue;

                // create a missing inventory dto that has a 0 quantity on hand
                var missingInventory = new InventoryDTO
                {
                    itemDescription = missedItem.Description,
                    itemId = missedItem.ItemId,
                    inventoryLocationRefId = _vehicleInventoryLocationRefId.Value,
                    itemRefId = missedItem.ItemRefId,
                    qtyoh = 0,
                    uom = missedItem.Uom,
                    inventoryRefId = _originalInventory.FirstOrDefault(i => i.ItemRefID == id)?.InventoryRefID ?? Guid.Empty
                };
                inventories.Add(missingInventory);
            }

            // A compartment record is saved for every product outside the Default compartment,
            // each stamped with the current time. Products in the Default compartment only feed
            // the inventory totals.
            foreach (var item in Compartments.SelectMany(c => c.Products).ToArray())
            {
                if (item.Compartment.Equals(AppResources.Global_Default, StringComparison.OrdinalIgnoreCase))
                    continue;
                
                var ci = new Models.DataModel.CompartmentInventory()
                {
                    ItemRefId = item.ItemRefId,
                    Quantity = item.Quantity,
                    Compartment = item.Compartment,
                    ChangeStamp = DateTimeOffset.Now
                };
                
                this.database.UpdateCompartmentInventory(ci);
            }

            // The new DTO list takes the place of the "inventory" parameter that was filtered out
            // above.
            nextPageParams.Add("inventory", inventories);
            
            var pageName = "pre-trip summary page";
            INavigationResult nextPageResult;

            // The "isMetered" flag chooses the next page. pageName is used only in the error
            // alert.
            if (originalParams.GetValue<bool>("isMetered"))
            {
                nextPageResult = await navigationService.NavigateAsync("PretripTotalizersPage", nextPageParams, false, true);
                pageName = "pre-trip totalizers page";
            }
            else {
                nextPageResult = await navigationService.NavigateAsync("PretripSummaryPage", nextPageParams, false, true);
            }

            // On failure, the exception is logged and shown, and the page stays put. The database
            // writes made above remain in place.
            if (nextPageResult.Success)
                return;

            this.instrumentation.Verbose($"Could not open page from Pretrip inventory adjustment: {nextPageResult.Exception}");

            // couldn't navigate... just let them know something's up
            await userPrompts.AlertAsync(
                string.Format(
                    AppResources.Global_GenericNavigationErrorFormat,
                    pageName,
                    nextPageResult.Exception.Message
                ),
                AppResources.Global_NavigationErrorTitle
            );
        }

        /// <summary>
        /// Saves every inventory row, along with a product record built from it, so that GetItem in
        /// Next can resolve each item. It then builds the compartment list. Both OnNavigatedTo and
        /// Reload call it on a background task.
        /// </summary>
        private void InitializeInventory(PretripInventoryDTO inventory)
        {
            database.SaveInventoryFromDTOs(inventory.Inventory);
            // The snapshot is replaced rather than appended to, so a reload drops the previous
            // one.
            _originalInventory = new List<InventoryViewModel>();
            foreach (var i in inventory.Inventory)
            {
                _originalInventory.Add(new InventoryViewModel(i));
                database.SaveItem(new ProductDTO
                {
                    ItemRefId = i.itemRefId,
                    ItemId = i.itemId,
                    ItemGroupName = i.itemGroup,
                    ItemSubGroupName = i.itemSubGroup,
                    EPACode = i.epaCode,
                    Description = i.itemDescription,
                    DOTCode = i.dotCode,
                    Uom = i.uom,
                    PcsToQtyMultiplier = i.multiplier,
                    Msrp = i.msrp,
                    PkgDesc = i.pkgDesc,
                    CalibrationNumber = i.calibrationNumber,
                    ItemNotes = i.itemNotes,
                    Barcode = i.barcode
                });
            }

            // Prior-cargo items are saved as products too, but they do not enter the inventory
            // snapshot.
            inventory.PriorCargoItems.ForEach(i => database.SaveItem(i));            
            // Blank compartment locations become the upper-cased Default label, so those items
            // group under the Default compartment.
            inventory.Compartments.ForEach(c => {
                 if(string.IsNullOrEmpty(c.Location))
                    {
                        c.Location = AppResources.Global_Default.ToUpper();
                    }
            });

            // The grouping of products into compartment view models is done by the inventory
            // helper, which uses the vehicle asset.
            var viewModelsList = inventoryManagement.GetProductsByCompartment(inventory.Compartments,inventory.Inventory,_asset);
            // A compartment holding products can be emptied wherever the inventory may be zeroed out.
            viewModelsList.ForEach(c => c.CanEmptyCompartment = CanZeroOutInventory && c.Products.Any(p => p.Quantity > 0));
            // Assigning through the property raises the change notification. Compartments are
            // sorted by name.
            this.Compartments = new ObservableRangeCollection<PriorCargoCompartmentViewModel>(viewModelsList.OrderBy(c => c.CompartmentName));
        }

        /// <summary>
        /// Combined flag bound by the page. The setters of both underlying flags raise its
        /// notification, and InitializeAsync raises it once more.
        /// </summary>
        public bool CanAddCompartment => CanAddCompartments && CanAdjustInventory;

        /// <summary>
        /// Finds the item's compartment by name, ignoring case, and asks for a new quantity. A null
        /// answer, from cancelling, a bad number or an amount over capacity, leaves the quantity
        /// unchanged. Only this single quantity is checked against capacity, not the compartment's
        /// total.
        /// </summary>
        async Task HandleEditCompartmentItemCommand(PriorCargoCompartmentItemViewModel arg)
        {
            var compartment = _compartments.FirstOrDefault(c => c.CompartmentName.Equals(arg.Compartment, StringComparison.OrdinalIgnoreCase));
            if (compartment != null)
            {
                var newQuantity = await GetNewCompartmentItemQuantity(compartment, arg.Uom, arg.Description);
                if (newQuantity != null)
                {
                    arg.Quantity = (double)newQuantity;
                    this.RaisePropertyChanged("Compartments");
                }
            }
        }

        /// <summary>
        /// Opens product search with an empty customer id, the stop type and the compartment name.
        /// The chosen product comes back through OnNavigatedTo under the same "compartment" key.
        /// </summary>
        async Task HandleAddItemCommand(PriorCargoCompartmentViewModel compartment)
        {
            var navResult = await navigationService.NavigateAsync(
                "ProductSearchPage",
                new NavigationParameters
                {
                    {"customerRefId", Guid.Empty},
                    {"stopType", "truck/trailer"},
                    {"compartment", compartment.CompartmentName},
                },
                false,
                true
            );
            // On navigation failure, the driver is alerted and the exception is logged. Otherwise
            // nothing more happens here.
            if (navResult.Success == false)
            {
                await userPrompts.AlertAsync(
                    string.Format(
                        AppResources.Global_GenericNavigationErrorFormat,
                        "product search page",
                        navResult.Exception.Message
                    ),
                    AppResources.Global_NavigationErrorTitle
                );
                this.instrumentation.Verbose($"Could not navigate to product search page: {navResult.Exception}");
                
                return;
            }
        }

        /// <summary>
        /// Builds a compartment from popup data. The null and zero checks repeat the command's own
        /// validation. Names are compared ignoring case, so "C1" and "c1" count as duplicates.
        /// </summary>
        async Task HandleNewCompartmentAdded(NewCompartment compartment)
        {
            try
            {
                if (compartment?.CompartmentName == null || compartment?.Capacity == 0) {
                    return;
                }
                if (this.Compartments == null) {
                    this.Compartments = new ObservableRangeCollection<PriorCargoCompartmentViewModel>();
                }

                if (this.Compartments.Any(c => (c.CompartmentName ?? "").Equals(compartment.CompartmentName, StringComparison.OrdinalIgnoreCase)))
                {
                    await userPrompts.AlertAsync($"This vehicle already has a compartment named {compartment.CompartmentName}.", "Duplicate Compartment", AppResources.Global_Ok);
                    return;
                }

                // Resolved from the container so that its dependencies are injected.
                var newCompartment = App.IocContainer.Resolve<PriorCargoCompartmentViewModel>();
                newCompartment.CompartmentName = compartment.CompartmentName;
                newCompartment.Capacity = (double)compartment.Capacity;
                // A new compartment has no prior cargo, so placeholder text stands in for the last
                // product, and ShowLastProduct hides it.
                newCompartment.LastProductId = AppResources.PriorCargoPage_NoPriorCargoLabelText;
                newCompartment.LastProductDescription = AppResources.PriorCargoPage_NoPriorCargoLabelText;
                newCompartment.ShowLastProduct = false;
                newCompartment.LastProductDeliveredDate = DateTimeOffset.Now;
                newCompartment.Products = new ObservableRangeCollection<PriorCargoCompartmentItemViewModel>();
                // The product list is still empty here, so only the compartment's bulk flag
                // matters in CanAddItemToCompartment.
                newCompartment.CanAddProducts = CanAdjustInventory && CanAddItemToCompartment(newCompartment);
                newCompartment.CanEmptyCompartment = false;
                this.Compartments.Add(newCompartment);
                
            }
            catch (Exception ex)
            {
                // Any exception is logged against the asset and is not shown to the driver.
                this.instrumentation.Error($"There was an error attempting to add a new compartment on truck/trailer '{this._asset.AssetID}'", ex, "PRIOR_CARGO_ADD_COMPARTMENT", this._asset.AssetRefId, "Asset");
            }
        }

        /// <summary>
        /// Handles a product returned from product search. A non-bulk product is refused for a
        /// compartment the asset marks as bulk. After the driver confirms, the product is saved and
        /// an inventory entry is looked up, or built for the vehicle's location. Without an entry,
        /// nothing is added to the compartment.
        /// </summary>
        async Task HandleNewItemAdded(ProductDTO dto, string compartment)
        {
            var compartmentDescription = _asset.Compartments?.FirstOrDefault(c => c.CompartmentId.Equals(compartment, StringComparison.OrdinalIgnoreCase));
            var isBulk = this.database.IsBulkItem(dto.Uom);

            if (compartmentDescription?.IsBulk == true && isBulk == false)
            {
                await this.userPrompts.AlertAsync(string.Format(AppResources.PriorCargoPage_NewItemNotBulkAlertTextFormat, dto.Description, compartment), AppResources.Global_Warning, AppResources.Global_Ok);
                return;
            }

            var confirm = await userDialogs.ConfirmAsync(
                string.Format(AppResources.PretripInventoryPage_AddNewRetainedConfirmTextFormat, dto.Description),
                AppResources.Global_Confirm,
                AppResources.Global_Yes,
                AppResources.Global_No
            );
            if (confirm == false)
                return;
            
            database.SaveItem(dto);
            var existingInventoryItem = _originalInventory.FirstOrDefault(i => i.ItemRefID == dto.ItemRefId);
            
            // at this point we haven't scanned this particular vehicle yet, so it's not in our inventory list and we need to put it there
            if (existingInventoryItem == null && this._vehicleRefId != null) {
                // The entry built here serves only as the gate below and is not stored in the
                // snapshot.
                var locationRefId = this.database.GetInventoryLocationRefIdForAssociatedObject(this._vehicleRefId.Value);
                
                if (locationRefId != null) {
                    existingInventoryItem = new InventoryViewModel(dto, locationRefId.Value);
                }
            }
            
            if (existingInventoryItem == null) {
                return;
            }
            
            // The compartment is matched by name, ignoring case. The quantity prompt can return
            // null, in which case nothing is added.
            var vm = Compartments.FirstOrDefault(c => c.CompartmentName.Equals(compartment, StringComparison.OrdinalIgnoreCase));
            if (vm != null)
            {
                var newQuantity = await GetNewCompartmentItemQuantity(vm, dto.Uom, dto.Description);
                if (newQuantity != null)
                {
                    var viewModel = new PriorCargoCompartmentItemViewModel
                    {
                        Compartment = compartment,
                        ItemId = dto.ItemId,
                        ItemRefId = dto.ItemRefId,
                        Description = dto.Description,
                        Quantity = (double)newQuantity,
                        Uom = dto.Uom
                    };

                    // hey man, maybe you have an empty compartment and you're just using it to add a single item
                    // so i'm making it so that you can replace it
                    if (vm.Products.Any(p => this.database.IsBulkItem(p.Uom)))
                    {
                        // this is actually kind of important, b/c it would otherwise remove the NEW item we just
                        // added, cuz it obviously IS a bulk item
                        try
                        {
                            var notBulk = vm.Products.Where(p => this.database.IsBulkItem(p.Uom)).ToList();
                            vm.Products.RemoveRange(notBulk);
                            
                        }
                        catch (Exception ex)
                        {
                            this.instrumentation.Verbose($"there was an error trying to replace a product that had been in the compartment but was actually empty: {ex.Message}", "PRIOR CARGO");
                        }
                    }

                    vm.Products.Add(viewModel);
                    // Both flags are recomputed after the product list changes.
                    vm.CanAddProducts = CanAdjustInventory && CanAddItemToCompartment(vm);
                    vm.CanEmptyCompartment = CanZeroOutInventory && vm.Products?.Any(p => p.Quantity > 0) == true;
                    this.RaisePropertyChanged("Products");
                    this.RaisePropertyChanged("ShowItem");
                    this.RaisePropertyChanged("Compartments");
                }
            }
        }

        /// <summary>
        /// Returns the typed quantity, or null when the driver cancels, enters text that doesn't
        /// parse, or exceeds capacity. For example, with a capacity of 3000, entering 3200 shows
        /// the overload alert and returns null, while 2500 returns 2500.
        /// </summary>
        async Task<double?> GetNewCompartmentItemQuantity(PriorCargoCompartmentViewModel compartment, string uom, string description)
        {
            var newQuantityPrompt = await userDialogs.PromptAsync(
                $"How many {uom} of {description} do you have in compartment {compartment.CompartmentName}?",
                "Update Product",
                AppResources.Global_Save,
                AppResources.Global_Cancel,
                "",
                Acr.UserDialogs.InputType.DecimalNumber
            );

            if (newQuantityPrompt.Ok)
            {
                var text = newQuantityPrompt.Text;
                // An empty entry fails to parse, so it produces the invalid-number alert rather
                // than zero.
                bool parsed = double.TryParse(text, out double number);
                if (!parsed)
                {
                    await userPrompts.AlertAsync(AppResources.Global_InvalidNumberAlertText, AppResources.Global_InvalidNumber, AppResources.Global_Ok);
                    return null;
                }

                if (number > compartment.Capacity)
                {
                    await this.userPrompts.AlertAsync(
                        string.Format(AppResources.PretripInventoryPage_CompartmentOverloadAlertTextFormat,
                            compartment.CompartmentName,
                            compartment.Capacity,
                            uom
                        ), 
                        AppResources.PretripInventoryPage_CompartmentOverloadAlertTitle,
                        AppResources.Global_Ok 
                    );
                    return null;
                }

                return number;
            }

            return null;
        }

        #region ui stuff
        /// <summary>
        /// Unsubscribes both aggregator events, skipping any token that was never set.
        /// </summary>
        public override void Dispose()
        {
            if (addItemToken != null)
            {
                eventAggregator.GetEvent<PriorCargoAddItemToCompartmentEvent>().Unsubscribe(addItemToken);
            }

            if (emptyCompartmentToken != null)
            {
                eventAggregator.GetEvent<PriorCargoEmptyCompartmentEvent>().Unsubscribe(emptyCompartmentToken);
            }
        }
        #endregion

        #region Observable Properties

        public ICommand BackButtonCommand { get; private set; }
        public ICommand NextButtonCommand { get; private set; }
        public ICommand ClearTruckCommand { get; private set; }
        public ICommand RemoveCompartmentItemCommand { get; private set; }
        public ICommand AddCompartmentCommand { get; private set; }
        public ICommand EditCompartmentItemCommand { get; private set; }
        public ICommand ReloadCommand { get; private set; }
        /// <summary>
        /// Starts as the opposite of load-by-weight in InitializeAsync and is narrowed further in
        /// OnNavigatedTo for preloaded trips.
        /// </summary>
        public bool CanZeroOutInventory
        {
            get => _canZeroOutInventory;
            set => SetProperty(ref _canZeroOutInventory, value, nameof(CanZeroOutInventory));
        }
        public bool CanAdjustInventory
        {
            get => _canAdjustInventory;
            set => SetProperty(ref _canAdjustInventory, value, () => {
                this.RaisePropertyChanged("CanAddCompartment");
            }, nameof(CanAdjustInventory));
        }
        public bool CanAddCompartments
        {
            get => _canAddCompartments;
            set => SetProperty(ref _canAddCompartments, value, () => {
                this.RaisePropertyChanged("CanAddCompartment");
            }, nameof(CanAddCompartments));
        }
        /// <summary>
        /// For example, truck 12 with trailer 7 gives "12/7", and with no trailer it gives just
        /// "12".
        /// </summary>
        public string TruckTrailerNumber
        {
            get
            {
                if (string.IsNullOrEmpty(_trailerNumber))
                {
                    return _truckNumber;
                }
                else
                {
                    return $"{_truckNumber}/{_trailerNumber}";
                }
            }
        }
        public ObservableRangeCollection<PriorCargoCompartmentViewModel> Compartments {
            get => _compartments;
            set => SetProperty(ref _compartments, value, nameof(Compartments));
        }
        #endregion

        #region Initialize
        /// <summary>
        /// Reads the trip and vehicle parameters. It throws NavigationParameterException when
        /// primaryVehicleRefId is missing or null, and a plain Exception when the vehicle has no
        /// inventory location. It also resets the compartments and the inventory snapshot.
        /// </summary>
        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);
            originalParams = parameters;
            
            _truckNumber = parameters.GetValue<string>("vehicle");
            _trailerNumber = parameters.GetValue<string>("trailer") ?? "";
            _tripCode = parameters.GetValue<string>("tripCode") ?? "no trip";
            _tripRefId = parameters.GetValue<Guid>("tripRefId");

            _compartments = new ObservableRangeCollection<PriorCargoCompartmentViewModel>();
            _originalInventory = new List<InventoryViewModel>();
            
            CanZeroOutInventory = !_loadByWeight;

            if (parameters.ContainsKey("primaryVehicleRefId"))
            {
                _vehicleRefId = parameters.GetValue<Guid?>("primaryVehicleRefId");
            }

            if (!_vehicleRefId.HasValue)
            {
                throw new NavigationParameterException("primaryVehicleRefId", string.Format(AppResources.Global_GenericParameterMissingFormat, "primaryVehicleRefId"));
            }
             // The asset is looked up by the vehicle ref id, and its compartments later decide
             // bulk rules and which compartments survive ClearTruck.
             _asset = database.GetTable<OrgAsset>().SingleOrDefault(a => a.AssetRefId == _vehicleRefId.Value);
            _vehicleInventoryLocationRefId = database.GetInventoryLocationRefIdForAssociatedObject(_asset.AssetRefId);
            
            if (!_vehicleInventoryLocationRefId.HasValue)
            {
                throw new Exception("Vehicle is missing an inventory location");
            }
            
             // Stored from the pod helpers for this vehicle.
             _requireCompartment = podHelpers.ShouldValidateCompartment(_vehicleRefId ?? Guid.Empty);
            // Compartments can be added only when the asset defines none of its own.
            CanAddCompartments = _asset.Compartments?.Any() != true;

            // TruckTrailerNumber is computed and has no setter, so its notification is raised by
            // hand.
            this.RaisePropertyChanged("TruckTrailerNumber");
            this.RaisePropertyChanged("CanAddCompartment");
        }

        /// <summary>
        /// After back navigation, the only thing handled is a product returned from search, and the
        /// existing compartments are kept. Any other arrival clears the stored compartments and
        /// BOLs, reloads the retain-BOL preference, sets the adjustment flags from "isPreloaded"
        /// and loads the inventory.
        /// </summary>
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // coming back from the product search with a new item
            if (parameters.GetNavigationMode() == Prism.Navigation.NavigationMode.Back)
            {
                if (parameters.TryGetValue<ProductDTO>("newItem", out var newItem))
                {
                    if (newItem != null && parameters.TryGetValue<string>("compartment", out var compartment))
                    {
                        // The call is not awaited, so OnNavigatedTo returns while the driver may
                        // still be answering its prompts.
                        this.HandleNewItemAdded(newItem, compartment);
                    }
                }
                return;
            }
            
            this.database.ClearCompartments();
            this.database.ClearBols();

            _defaultRetainBol = database.GetPreferenceValue<string>(AppConstants.g_RETAIN_BOL_PREFERENCE_KEY, AppConstants.g_RETAIN_BOL_DEFAULT_VALUE);

            if (!parameters.TryGetValue<bool>("isPreloaded", out var preload))
            {
                preload = false;
            }

            // Preloaded trips can't be adjusted, and therefore can't be zeroed out either. For
            // example, isPreloaded true makes both flags false, whatever the load-by-weight
            // preference says.
            this.CanAdjustInventory = !preload;
            this.CanZeroOutInventory = this.CanZeroOutInventory && this.CanAdjustInventory;
                
            try
            {
                // Loading runs off the UI thread while the indicator shows. Exceptions are caught
                // below, logged and shown as the alert text. If "inventory" is absent, nothing
                // loads and the compartments stay empty.
                await Task.Run(() => {
                    using (this.userDialogs.Loading($"{AppResources.Global_Loading}..."))
                    {
                        if (parameters.TryGetValue("inventory", out _pretripInventory))
                        {
                            InitializeInventory(_pretripInventory);
                        }
                    }
                    
                });
            }
            catch (Exception ex)
            {
                this.instrumentation.Verbose($"Could not load pre-trip inventory: {ex}");
                await userPrompts.AlertAsync(ex.Message, AppResources.Global_Error);
            }
        }
        
        /// <summary>
        /// The Default compartment always accepts products. Otherwise, the asset compartment with
        /// the same name decides. A bulk compartment accepts only when no product has a quantity
        /// above zero. A non-bulk or unmatched compartment accepts unless it holds a bulk-uom
        /// product above zero. For example, a non-bulk compartment holding 10 of a non-bulk-uom
        /// item accepts, while one holding 100 of a bulk-uom item refuses.
        /// </summary>
        private bool CanAddItemToCompartment(PriorCargoCompartmentViewModel compartment)
        {
            if(compartment == null)
            {
                return false;
            }
            if (string.Equals(compartment.CompartmentName, AppResources.Global_Default, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            var assetCompartment = _asset.Compartments?.FirstOrDefault(c => c.CompartmentId.Equals(compartment.CompartmentName ?? "", StringComparison.OrdinalIgnoreCase));
            var result = assetCompartment?.IsBulk == true;
            var hasBulkItem = compartment.Products.Any(p => p.Quantity > 0);
            var others = compartment.Products.Any(p => this.database.IsBulkItem(p.Uom) && p.Quantity > 0 );

            return ((result && !hasBulkItem) || (!result && !others));
        }
        #endregion
    }
}
