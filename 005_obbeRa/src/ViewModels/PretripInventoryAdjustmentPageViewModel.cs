/*
 * Drives the pre-trip screen where a driver reviews the inventory passed in the navigation
 * parameters, corrects quantities, and assigns each bulk item to vehicle compartments and bills of
 * lading before moving on. On a new navigation, OnNavigatedTo clears stored compartments and BOLs
 * and calls InitializeInventory. InitializeInventory saves the items, checks the supplied
 * compartment and BOL splits against the on-hand quantity, and fills the selectable list. The
 * adjust, add-item and zero-out commands then edit list rows and the two per-item allocation
 * dictionaries, and each path that changes them raises CanProceed by hand. The next command
 * rebuilds the navigation parameters with the edited inventory and opens the totalizers or summary
 * page.
 */
using System;
using System.Windows.Input;
using obbeRa.Components;
using obbeRa.Components.Extensions;
using obbeRa.Models.DataModel;
using static obbeRa.Models.DataModel.Audit;
using obbeRa.Models.DTO;
using obbeRa.Models.ViewModels;
using obbeRa.Resources;
using obbeRa.Services.Interfaces;
using Prism.Commands;
using Prism.Navigation;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using System.Text;

namespace obbeRa.ViewModels
{
    public class PretripInventoryAdjustmentPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Parameters from the navigation that initialized the page. The back command returns them
        /// unchanged, the next command copies them, and the zero-out audit reads the vehicle, trip
        /// code and trip id from them.
        /// </summary>
        private INavigationParameters originalParams;
        /// <summary>
        /// Every item from the supplied inventory, including those with no quantity on hand that
        /// never reach the list. HandleNewItemAdded looks items up here before building a new one.
        /// </summary>
        private List<InventoryViewModel> _originalInventory;
        private FullyObservableCollection<SelectableData<InventoryViewModel>> _inventoryList;
        private bool _allSelected;
        /// <summary>
        /// Per item ref id, whether the item's compartment split is acceptable. While compartments
        /// are validated, CanProceed needs every value to be true. Entries exist for listed items
        /// and for items adjusted or zeroed since.
        /// </summary>
        private Dictionary<Guid, bool> _compartmentsAllocated = new Dictionary<Guid, bool>();
        /// <summary>
        /// Same as the compartment dictionary but for bills of lading. CanProceed and the next
        /// command check it only while _requireBol is true.
        /// </summary>
        private Dictionary<Guid, bool> _bolsAllocated = new Dictionary<Guid, bool>();
        /// <summary>
        /// Maps a compartment name to the item placed in it during an adjustment. Zero-out and
        /// reallocation remove the entries for the item concerned.
        /// </summary>
        private Dictionary<string, Guid> _productCompartments = new Dictionary<string, Guid>();
        private Guid? _vehicleRefId;
        private bool _requireCompartment;
        private bool _requireBol;
        /// <summary>
        /// BOL number used when the driver leaves the BOL prompt blank or has no retained BOL. A
        /// new navigation replaces this value with the stored preference.
        /// </summary>
        private string _defaultRetainBol = "RETAIN";
        /// <summary>
        /// When set, zero-out stays disabled, including after InitializeInventory makes editing
        /// possible again.
        /// </summary>
        private readonly Boolean _loadByWeight;
        /// <summary>
        /// Only the value "alpha" gives a text keyboard for BOL entry; any other value gives a
        /// numeric one.
        /// </summary>
        private String _bolKeyboardType;
        private OrgAsset _asset;
        private readonly INavigationService navigationService;
        private readonly IDeliveryDb database;
        private readonly IInstrumentation instrumentation;
        private readonly IPODHelpers podHelpers;
        private readonly IUserDialogs userDialogs;
        public PretripInventoryAdjustmentPageViewModel(INavigationService navigationService, IDeliveryDb database, IUserPrompts userPrompts, IInstrumentation instrumentation, IPODHelpers podHelpers, IUserDialogs userDialogs)
        {
            this.instrumentation = instrumentation;
            this.podHelpers = podHelpers;
            this.userDialogs = userDialogs;
            this.database = database;
            this.userPrompts = userPrompts;
            this.navigationService = navigationService;

            // Both preferences are read once here, so a change made while this view model exists
            // is not seen.
            _loadByWeight = this.database.GetPreferenceValue<bool>(AppConstants.g_LOAD_BY_WEIGHT_PREFERENCE_KEY, false);
            _bolKeyboardType = this.database.GetPreferenceValue<string>(AppConstants.g_BOL_KEYBOARD_TYPE_PREFERENCE_KEY, AppConstants.g_BOL_KEYBOARD_TYPE_DEFAULT_VALUE);

            // CanExecute needs at least one selected row. It is re-evaluated when InventoryList is
            // raised, which the ItemPropertyChanged handler set in InitializeInventory does
            // whenever a row's selection changes.
            ZeroOutCommand = new DelegateCommand(async () =>
            {
                // The selection is checked again when the command runs, so running it with nothing
                // selected does nothing.
                if (InventoryList.Any(i => i.IsSelected))
                {
                    await ZeroOutCommandHandler();
                }
            }, () => CanZeroOutInventory && CanAdjustInventory && InventoryList.Any(i => i.IsSelected))
                .ObservesProperty(() => CanZeroOutInventory)
                .ObservesProperty(() => InventoryList)
                .ObservesProperty(() => CanAdjustInventory);

            // Returning passes back the parameters this page received, so the previous page sees
            // them unchanged.
            BackButtonCommand = new DelegateCommand(async () =>
            {
                await this.navigationService.GoBackAsync(originalParams);
            });

            NextButtonCommand = new DelegateCommand(async () =>
            {
                // Every original parameter except "inventory" is carried forward, so later pages
                // still see the trip and vehicle values. The edited inventory is added only after
                // the checks below pass.
                var nav = new NavigationParameters();
                foreach (string key in originalParams.Keys)
                {
                    if (key != "inventory")
                    {
                        nav.Add(key, originalParams[key]);
                    }
                }

                // Built from the displayed list, so zeroed rows go forward with quantity 0. Items
                // that started with nothing on hand are left out unless they were added during
                // this visit.
                var inventory = InventoryList.ToList().ConvertAll(i => new InventoryDTO() { itemDescription = i.Data.ItemDescription, itemId = i.Data.ItemID, inventoryLocationRefId = i.Data.InventoryLocationRefID, inventoryRefId = i.Data.InventoryRefID, itemRefId = i.Data.ItemRefID, qtyoh = i.Data.QtyOH, uom = i.Data.Uom });

                if (_requireCompartment)
                {
                    // These checks repeat part of CanProceed so that the driver gets a message
                    // saying whether the compartments or the BOLs are incomplete.
                    if (!_compartmentsAllocated.Values.All(v => v))
                    {
                        await this.userPrompts.AlertAsync(AppResources.PretripInventoryPage_IncompleteCompartmentsAlertText.UnescapeFormattingCharacters(), AppResources.Global_Error);
                        return;
                    }
                }

                if (_requireBol)
                {
                    if (!_bolsAllocated.Values.All(v => v))
                    {
                        await this.userPrompts.AlertAsync(AppResources.PretripInventoryPage_IncompleteBOLAlertText.UnescapeFormattingCharacters(), AppResources.Global_Error);
                        return;
                    }
                }

                nav.Add("inventory", inventory);

                string nextPageName = "pre-trip summary page";
                INavigationResult result;
                // Metered trips go to the totalizers page before the summary; nextPageName follows
                // the branch so the error message names the right page.
                if (originalParams.GetValue<Boolean>("isMetered"))
                {
                    result = await this.navigationService.NavigateAsync("PretripTotalizersPage", nav);
                    nextPageName = "pre-trip totalizers page";
                }
                else
                {
                    result = await this.navigationService.NavigateAsync("PretripSummaryPage", nav);
                }

                // A failed navigation is logged with the full exception and shown to the driver
                // with its message, and the page stays where it is.
                if (!result.Success)
                {
                    this.instrumentation.Verbose($"Could not open page from Pretrip inventory adjustment: {result.Exception}", "MOBILE");
                    await userPrompts.AlertAsync(string.Format(AppResources.Global_GenericNavigationErrorFormat, nextPageName,
                        result.Exception.Message), AppResources.Global_NavigationErrorTitle);
                }
            }, () => CanProceed)
                .ObservesProperty(() => CanProceed);

            // A null argument selects every row; any explicit value applies to all rows alike.
            ToggleAllItemsCommand = new DelegateCommand<bool?>((obj) =>
            {
                foreach (var item in InventoryList)
                {
                    item.IsSelected = obj ?? true;
                }
            });

            // Adjusting and adding items both depend on CanAdjustInventory. It is off for
            // preloaded trips unless InitializeInventory finds a mismatch or an empty truck.
            AdjustInventoryCommand = new DelegateCommand<InventoryViewModel>(async (obj) =>
            {
                await HandleAdjustInventoryCommand(obj);
            }, obj => CanAdjustInventory).ObservesProperty(() => CanAdjustInventory);

            AddItemCommand = new DelegateCommand(async () =>
            {
                await HandleAddItemCommand();
            }, () => CanAdjustInventory).ObservesProperty(() => CanAdjustInventory);
        }

        /// <summary>
        /// Runs before OnNavigatedTo loads the inventory and sets up the state that loading relies
        /// on: fresh collections, the original parameters, the vehicle, its asset record and
        /// whether compartments are validated.
        /// </summary>
        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);
            _inventoryList = new FullyObservableCollection<SelectableData<InventoryViewModel>>();
            _originalInventory = new List<InventoryViewModel>();
            originalParams = parameters;
            // Zero-out starts as the opposite of load-by-weight; OnNavigatedTo may then turn it
            // off for preloaded trips.
            CanZeroOutInventory = !_loadByWeight;
            if (parameters.ContainsKey("primaryVehicleRefId"))
            {
                _vehicleRefId = parameters.GetValue<Guid?>("primaryVehicleRefId");
            }
            // SingleOrDefault throws if several assets share the id and returns null if none does.
            // The compartment checks later read this asset's compartment list.
            _asset = database.GetTable<OrgAsset>().SingleOrDefault(a => a.AssetRefId == _vehicleRefId);
            // Without a vehicle id, Guid.Empty is passed to the compartment rule and later to the
            // BOL rule.
            _requireCompartment = podHelpers.ShouldValidateCompartment(_vehicleRefId ?? Guid.Empty);
        }

        /// <summary>
        /// Back navigation matters only when it carries "newItem" from the product search. A new
        /// navigation resets stored allocations and loads the inventory, and other modes do
        /// nothing.
        /// </summary>
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            if (parameters.GetNavigationMode() == NavigationMode.Back)
            {
                if (parameters.ContainsKey("newItem"))
                {
                    if (parameters["newItem"] != null)
                    {
                        await HandleNewItemAdded(parameters["newItem"] as ProductDTO);
                    }
                }
            }
            else if (parameters.GetNavigationMode() == NavigationMode.New)
            {
                // Stored compartments and BOLs for all items are cleared so that
                // InitializeInventory writes back only the splits that pass its checks.
                database.ClearCompartments();
                database.ClearBols();
                _compartmentsAllocated = new Dictionary<Guid, bool>();
                _defaultRetainBol = database.GetPreferenceValue<string>(AppConstants.g_RETAIN_BOL_PREFERENCE_KEY, AppConstants.g_RETAIN_BOL_DEFAULT_VALUE);
                if (!parameters.TryGetValue<bool>("isPreloaded", out var isPreloaded))
                {
                    isPreloaded = false;
                }

                // A missing "isPreloaded" counts as not preloaded. A preloaded trip starts
                // read-only and cannot be zeroed.
                CanAdjustInventory = !isPreloaded;
                CanZeroOutInventory &= CanAdjustInventory;

                try
                {
                    // Loading runs on a worker thread behind a loading dialog that closes when the
                    // using block ends. A failure, such as a failed cast of the "inventory"
                    // parameter, is logged and shown rather than thrown out of this async void
                    // method.
                    await Task.Run(() =>
                    {
                        using (userDialogs.Loading(AppResources.Global_Loading + "..."))
                        {
                            InitializeInventory((PretripInventoryDTO)parameters["inventory"]);
                        }
                    });
                }
                catch (Exception ex)
                {
                    this.instrumentation.Verbose($"Could not load pre-trip inventory: {ex}", "MOBILE");
                    await userPrompts.AlertAsync(ex.Message, AppResources.Global_Error);
                }
            }
        }

        public ICommand BackButtonCommand { get; private set; }
        public ICommand NextButtonCommand { get; private set; }
        public ICommand ZeroOutCommand { get; private set; }
        public ICommand ToggleAllItemsCommand { get; private set; }
        public ICommand AdjustInventoryCommand { get; private set; }
        public ICommand AddItemCommand { get; private set; }

        /// <summary>
        /// True when every required compartment and BOL allocation is complete and every row
        /// matches; with no list yet, the last part counts as met. The value is computed on each
        /// read but never announced on its own, so code that changes its inputs raises it
        /// explicitly.
        /// </summary>
        public bool CanProceed => (!_requireCompartment || _compartmentsAllocated.Values.All(v => v))
                                  && (!_requireBol || _bolsAllocated.Values.All(v => v))
                                  && (InventoryList?.All(i => i.Data.IsCompartmentBolMatch) ?? true);


        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);
        }

        /// <summary>
        /// Only stores the value for binding; the toggle command takes its choice from its
        /// parameter, not from here.
        /// </summary>
        public bool AllSelected
        {
            get => _allSelected;
            set => SetProperty(ref _allSelected, value);
        }

        public FullyObservableCollection<SelectableData<InventoryViewModel>> InventoryList
        {
            get => _inventoryList;
            set => SetProperty(ref _inventoryList, value);
        }

        private bool _canZeroOutInventory;
        public bool CanZeroOutInventory
        {
            get => _canZeroOutInventory;
            set => SetProperty(ref _canZeroOutInventory, value);
        }

        private bool _canAdjustInventory;
        public bool CanAdjustInventory
        {
            get => _canAdjustInventory;
            set => SetProperty(ref _canAdjustInventory, value);
        }

        /// <summary>
        /// Asks for confirmation and writes one trip-level audit record. Then, for each selected
        /// row, it sets the quantity to 0 and clears that item's compartment and BOL allocations
        /// here and in the database, so the row no longer blocks CanProceed.
        /// </summary>
        private async Task ZeroOutCommandHandler()
        {
            if (await userPrompts.ConfirmAsync(AppResources.PretripInventoryPage_ZeroOutConfirmText, AppResources.Global_Confirm, AppResources.Global_Yes, AppResources.Global_No))
            {
                // We're applying this to the whole trip (not to a single inventory) - so this is a bit confusing
                this.database.CreateAuditRecord(
                                                $"Driver chose to zero out inventory on truck {originalParams["primaryVehicle"]} for trip {originalParams["tripCode"]}",
                                                AppConstants.g_AUDITTYPE_DRIVER_RESPONSE,
                                                LogLevel.debug,
                                                (Guid) originalParams["tripRefId"],
                                                "Trip");

                // When the list is null nothing is changed, though the audit record has already
                // been written.
                if (InventoryList != null)
                {
                    foreach (var i in InventoryList)
                    {
                        if (i.IsSelected)
                        {
                            // Set the Quantity to 0
                            i.Data.QtyOH = 0;
                            // Reset to valid state
                            i.Data.IsCompartmentBolMatch = true;
                            // Reset to valid state
                            _compartmentsAllocated[i.Data.ItemRefID] = true;
                            // Remove anything that was saved - won't matter because qty is 0 anyway, but still...
                            foreach (var kvp in _productCompartments.Where(kvp => kvp.Value == i.Data.ItemRefID).ToList())
                            {
                                _productCompartments.Remove(kvp.Key);
                            }
                            // Remove all compartments for the items - won't matter because qty is 0 anyway, but still...                                
                            database.ClearCompartments(i.Data.ItemRefID);
                            // Reset to valid state
                            _bolsAllocated[i.Data.ItemRefID] = true;
                            // Remove all bols for the items - won't matter because qty is 0 anyway, but still...                                
                            database.ClearBols(i.Data.ItemRefID);
                            // Reset to valid state
                            i.Data.IsCompartmentBolMatch = true;
                        }

                        // Every row is deselected afterwards, including untouched ones, which also
                        // disables the command until a new selection is made.
                        i.IsSelected = false;
                    }

                    // Both names are raised here because bindings do not recompute CanProceed from
                    // the dictionary changes above.
                    RaisePropertyChanged("InventoryList");
                    RaisePropertyChanged("CanProceed");
                }
            }
        }

        /// <summary>
        /// Runs on a worker thread from OnNavigatedTo. For each item with quantity on hand, it
        /// compares the supplied compartment and BOL totals with that quantity and with the asset's
        /// compartments. It records the result in the allocation dictionaries and re-stores only
        /// the splits that pass. Items with zero or negative quantity are saved but not listed.
        /// </summary>
        private void InitializeInventory(PretripInventoryDTO inventory)
        {
            // The inventory is saved before any check, so its quantities are stored even for rows
            // that later fail.
            database.SaveInventoryFromDTOs(inventory.Inventory);
            // Allocation state is cleared so a repeat call starts fresh. The dictionaries are
            // filled with Add below, which throws if one inventory holds the same item ref id
            // twice among items with stock.
            _compartmentsAllocated.Clear();
            _productCompartments.Clear();
            _bolsAllocated.Clear();
            var inv = new List<SelectableData<InventoryViewModel>>();
            _originalInventory = new List<InventoryViewModel>();

            // Caches the bulk check per unit of measure, so the database is asked once for each
            // distinct unit.
            Dictionary<string, bool> bulkCache = new Dictionary<string, bool>();
            bool anyBolRequired = false;
            foreach (var item in inventory.Inventory)
            {
                // Reassigned on every item; after the loop _requireBol is true when any item's
                // group requires a BOL. The checks below read it as it stands for the current
                // item.
                _requireBol = podHelpers.IsBOLRequired(_vehicleRefId ?? Guid.Empty, item.itemGroup);
                anyBolRequired |= _requireBol;
                _originalInventory.Add(new InventoryViewModel(item));
                database.SaveItem(new ProductDTO
                {
                    ItemRefId = item.itemRefId,
                    ItemId = item.itemId,
                    ItemGroupName = item.itemGroup,
                    ItemSubGroupName = item.itemSubGroup,
                    EPACode = item.epaCode,
                    Description = item.itemDescription,
                    DOTCode = item.dotCode,
                    Uom = item.uom,
                    PcsToQtyMultiplier = item.multiplier,
                    Msrp = item.msrp,
                    PkgDesc = item.pkgDesc,
                    CalibrationNumber = item.calibrationNumber,
                    ItemNotes = item.itemNotes,
                    Barcode = item.barcode
                });

                // Totals are summed over every compartment or BOL row for the item; with no rows,
                // each total is 0.
                var itemCompartments = inventory.Compartments.Where(c => c.ItemRefId == item.itemRefId);
                var qty = itemCompartments.Sum(c => c.Quantity);
                var bolVal = inventory.BOLs.Where(c => c.ItemRefId == item.itemRefId).Sum(b => b.Quantity);
                // Only items with stock become rows and get allocation entries, so only they can
                // hold up CanProceed after loading.
                if (item.qtyoh > 0)
                {
                    var i = new SelectableData<InventoryViewModel>()
                    {
                        Data = new InventoryViewModel(item),
                        IsSelected = false
                    };

                    if (!bulkCache.TryGetValue(item.uom, out var bulkItem))
                    {
                        bulkItem = database.IsBulkItem(item.uom);
                        bulkCache.Add(item.uom, bulkItem);
                    }
                    // Compartment settings apply to all items - but only BULK items have volume as a UOM. Otherwise we're dealing with each
                    // item as a quantity - which means partial amounts (like 1.5) don't make sense in compartments and aren't allowed.
                    //  logic for splitting into compartments is current only implemented for volume based items

                    // if BOL is required then added a threshold to determine if BOL is valid with few decimals (0.005) being OK
                    var bolErrorRange = Math.Round(Math.Abs(bolVal - qty) / 100, 4);
                    // do the same for QtyOh. since the qty oh may have more decimals than two. this gives us a better fit
                    var bolQtyErrorRange = Math.Round(Math.Abs(bolVal - Convert.ToDecimal(item.qtyoh)) / 100, 4);
                    var compQtyErrorRange = Math.Round(Math.Abs(qty - Convert.ToDecimal(item.qtyoh)) / 100, 4);
                    // Each range is the absolute difference divided by 100 and rounded to four
                    // places, so a pair matches when it differs by less than 0.5. Against a
                    // quantity of 100, compartments totalling 100.4 give 0.004 and match, 100.5
                    // gives 0.005 and fails, and 100.49996 rounds to 0.0050 and also fails.
                    bool bolQtyMatch = true;

                    // The BOL total is compared with the compartment total only when both are
                    // tracked. The checks that follow can only clear bolQtyMatch, never set it.
                    if (_requireBol && _requireCompartment)
                    {
                        bolQtyMatch &= bolErrorRange < 0.005M;
                    }

                    if (_requireCompartment)
                    {
                        bolQtyMatch &= compQtyErrorRange < 0.005m;
                        if (_asset.Compartments.Any())
                        {
                            // Ignoring case, the union of the asset's compartment ids and the
                            // item's locations keeps the asset's count only when every location
                            // the item uses is one of the asset's compartments, given the asset's
                            // ids are distinct. With asset compartments A and B, locations a and b
                            // pass, while a and c give a count of three and fail.
                            bolQtyMatch &= _asset.Compartments.Select(c => c.CompartmentId.ToLowerInvariant()).Union(itemCompartments.Select(c => c.Location.ToLowerInvariant())).Count() == _asset.Compartments.Count;
                            // Quantities are grouped by location so that several rows for one
                            // compartment are added up before the capacity check. For example,
                            // rows of 300 and 250 in a compartment with MaxVolume 500 total 550
                            // and fail.
                            foreach (var cQty in itemCompartments.GroupBy(c => c.Location.ToLowerInvariant()))
                            {
                                // The group key is lowercased, so it is compared ignoring case.
                                var compartment = _asset.Compartments.FirstOrDefault(c => c.CompartmentId.Equals(cQty.Key, StringComparison.OrdinalIgnoreCase));
                                if (compartment == null)
                                {
                                    bolQtyMatch = false;
                                }
                                else
                                {
                                    bolQtyMatch &= Convert.ToDouble(cQty.Sum(c => c.Quantity)) <= compartment.MaxVolume;
                                }
                            }
                        }
                    }

                    if (_requireBol)
                    {
                        bolQtyMatch &= bolQtyErrorRange < 0.005m;
                    }

                    // An item counts as allocated unless the check applies, the item is bulk and
                    // the totals did not match. A non-bulk item is always marked allocated here
                    // even when IsCompartmentBolMatch below is false, so it can still hold up
                    // CanProceed through the row match.
                    _compartmentsAllocated.Add(item.itemRefId, !_requireCompartment || !bulkItem || bulkItem && bolQtyMatch);
                    _bolsAllocated.Add(item.itemRefId, !_requireBol || !bulkItem || bulkItem && bolQtyMatch);
                    i.Data.IsCompartmentBolMatch = bolQtyMatch;
                    // The row keeps the supplied splits for display even when they failed the
                    // check; compartment names are trimmed, BOL numbers are not.
                    i.Data.CompartmentInventory = inventory.Compartments.Where(c => c.ItemRefId == item.itemRefId).ToList().ConvertAll(x => new CompartmentInventory { Compartment = x.Location.Trim(), ItemRefId = x.ItemRefId, Quantity = Convert.ToDouble(x.Quantity) });
                    i.Data.BolInventory = inventory.BOLs.Where(c => c.ItemRefId == item.itemRefId).ToList().ConvertAll(x => new BolInventory { BOLNumber = x.Location, ItemRefId = x.ItemRefId, Quantity = Convert.ToDouble(x.Quantity) });

                    if (bolQtyMatch)
                    {
                        // NOTE: This is for value of 0 for compartment validation - as well as for having to update the
                        // db in case we updated the flag due to qty 0
                        database.ClearCompartments(item.itemRefId);
                        database.ClearBols(item.itemRefId);
                        // Only the kinds tracked for this item are written back, one row at a time
                        // through the helper, after both kinds were cleared above.
                        if (_requireCompartment)
                        {
                            foreach (var compInv in inventory.Compartments.Where(c => c.ItemRefId == item.itemRefId))
                            {
                                podHelpers.UpdateCompartmentInventory(compInv.ItemRefId, compInv.Location.Trim(), Convert.ToDouble(compInv.Quantity));
                            }
                        }
                        if (_requireBol)
                        {
                            foreach (var bolInv in inventory.BOLs.Where(c => c.ItemRefId == item.itemRefId))
                            {
                                podHelpers.UpdateBolInventory(bolInv.ItemRefId, bolInv.Location, Convert.ToDouble(bolInv.Quantity), bolInv.BolDate);
                            }
                        }
                    }

                    inv.Add(i);
                }
            }
            _requireBol = anyBolRequired;
            RaisePropertyChanged("CanProceed");
            // A trip that fails the checks becomes editable again even when preloaded, so the
            // driver can correct it; zero-out still follows load-by-weight.
            if (!CanProceed)
            {
                CanAdjustInventory = true;
                CanZeroOutInventory = !_loadByWeight;
            }

            // allow adding items when there is nothing on the truck
            CanAdjustInventory |= !inv.Any();

            // Rows are ordered by quantity on hand, smallest first. The handler re-raises
            // InventoryList for any row change so that commands observing it re-evaluate.
            InventoryList = new FullyObservableCollection<SelectableData<InventoryViewModel>>(inv.OrderBy(i => i.Data.QtyOH));
            InventoryList.ItemPropertyChanged += (sender, e) => { RaisePropertyChanged("InventoryList"); };
        }

        /// <summary>
        /// Shows the item's current quantity and splits, asks whether to correct them, then prompts
        /// for a new quantity. For bulk items it walks the driver through compartment and BOL
        /// allocation until the whole quantity is placed. Any cancel or failed check returns early
        /// and leaves the flags as they stood, so a changed quantity keeps the row unmatched.
        /// Reaching the end marks the item allocated and matched.
        /// </summary>
        private async Task HandleAdjustInventoryCommand(InventoryViewModel obj)
        {
            var sb = new StringBuilder();

            // The stored product supplies the item group that the BOL rule uses further down.
            var item = this.database.GetItem(obj.ItemRefID);

            sb.AppendLine(string.Format(AppResources.PretripInventoryPage_AdjustMessageHeaderFormat, obj.Uom, obj.ItemDescription, obj.QtyOH));
            if (obj.CompartmentInventory.Any())
            {
                sb.AppendLine($"{AppResources.PretripInventoryPage_AdjustMessageInCompartments}:");
                // Quantities are shown with one decimal, so 7.04 appears as 7.0 in the message.
                obj.CompartmentInventory.ForEach(i => sb.AppendLine($"\t{i.Compartment}: {i.Quantity.ToString("F1")}"));
            }

            if (obj.BolInventory.Any())
            {
                sb.AppendLine($"{AppResources.PretripInventoryPage_AdjustMessageInBOLs}:");
                obj.BolInventory.ForEach(i => sb.AppendLine($"\t{i.BOLNumber}: {i.Quantity.ToString("F1")}"));
            }

            sb.AppendLine();
            bool reallocate = false;
            // Both branches ask the same yes/no question and differ only in the explanation shown.
            if (obj.IsCompartmentBolMatch)
            {
                sb.AppendLine(AppResources.PretripInventoryPage_InventoryMatchMessage1);
                sb.AppendLine();
                sb.AppendLine(AppResources.PretripInventoryPage_InventoryMatchMessage2);
                reallocate = await userPrompts.ConfirmAsync(sb.ToString(), AppResources.PretripInventoryPage_MakeCorrectionsConfirmTitle, AppResources.Global_Yes, AppResources.Global_No);
            }
            else
            {
                sb.AppendLine(AppResources.PretripInventoryPage_InventoryMismatchMessage1);
                sb.AppendLine();
                sb.AppendLine(AppResources.PretripInventoryPage_InventoryMismatchMessage2);
                reallocate = await userPrompts.ConfirmAsync(sb.ToString(), AppResources.PretripInventoryPage_MakeCorrectionsConfirmTitle, AppResources.Global_Yes, AppResources.Global_No);
            }
            
            if (reallocate)
            {
                var bulk = database.IsBulkItem(obj.Uom);
                // origQty keeps the starting quantity so a change can be detected; dialogQty
                // becomes the new quantity.
                float origQty = obj.QtyOH;
                float dialogQty = obj.QtyOH;
                var qtyResult = await userPrompts.PromptAsync(string.Format(AppResources.PretripInventoryPage_AdjustInventoryPromptTextFormat, obj.ItemDescription),
                                                              AppResources.PretripInventoryPage_AdjustInventoryPromptTitle, AppResources.Global_Ok, AppResources.Global_Cancel,
                                                              obj.QtyOH.ToString("F1"), (int)Acr.UserDialogs.InputType.DecimalNumber);
                if (qtyResult.Ok)
                {
                    // new Quantity
                    if (float.TryParse(qtyResult.Text.Trim(), out var newQty))
                    {
                        dialogQty = newQty;
                    }
                    obj.QtyOH = dialogQty;

                    // A quantity of 0 or less skips all allocation and goes straight to marking
                    // the item allocated and matched.
                    if (dialogQty > 0)
                    {
                        // A changed quantity invalidates the row whenever either kind of
                        // allocation is tracked. The flag is set back to true only if the driver
                        // completes the steps below.
                        if (dialogQty != origQty)
                        {
                            if (_requireBol || _requireCompartment)
                            {
                                obj.IsCompartmentBolMatch = false;
                                RaisePropertyChanged("CanProceed");
                            }
                        }

                        // Only bulk items are split; a non-bulk item goes straight to being marked
                        // allocated and matched.
                        if (bulk)
                        {
                            if (_requireCompartment)
                            {
                                database.ClearCompartments(obj.ItemRefID);
                                obj.CompartmentInventory.Clear();
                                // The item's old compartments are dropped in the database, on the
                                // row and in the name map before reallocation. The flag stays
                                // false until the loop finishes.
                                _compartmentsAllocated[obj.ItemRefID] = false;
                                foreach (var kvp in _productCompartments.Where(kvp => kvp.Value == obj.ItemRefID).ToList())
                                {
                                    _productCompartments.Remove(kvp.Key);
                                }
                                // Repeats until the whole new quantity is placed. Each pass picks
                                // a compartment, checks it, and subtracts the amount entered,
                                // capped at what is left.
                                var leftToAllocate = (double)dialogQty;
                                var origLeft        = dialogQty;

                                while (leftToAllocate > 0)
                                {
                                    var vm = new
                                    {
                                        compartment = (string)null,
                                        bols = (List<BolInventory>)null
                                    };
                                    OrgAssetCompartmentDto compartmentDto = null;

                                    // From the second pass on, the driver is told how much still
                                    // needs a compartment.
                                    if (leftToAllocate.CompareTo(origLeft) != 0)
                                    {
                                        await userDialogs.AlertAsync(string.Format(AppResources.PretripInventoryPage_UnallocatedCompartmentAmountAlertTextFormat, leftToAllocate, obj.Uom, obj.ItemDescription));
                                    }

                                    // The compartments the database returns for this item are
                                    // offered as a list with Other and Cancel; with none, the flow
                                    // goes straight to typing a name.
                                    var compartments = database.GetCompartments(false);
                                    var compartmentValues = compartments.Where(c => c.ItemRefId == obj.ItemRefID).Select(c => c.Compartment).ToArray();
                                    if (compartmentValues.Any())
                                    {
                                        var compartmentPrompt = await userDialogs.ActionSheetAsync(AppResources.MainPage_T2T_AssignCompartmentActionSheetText,
                                                                                                   AppResources.Global_Cancel, AppResources.Global_Other, null,
                                                                                                   compartmentValues);
                                        vm = new { compartment = compartmentPrompt, bols = (List<BolInventory>)null };
                                    }
                                    
                                    // A null choice is handled like Other. A typed name must be
                                    // non-blank and must not hold stock for another item, and the
                                    // prompt repeats until both are true.
                                    if ((vm.compartment ?? AppResources.Global_Other) == AppResources.Global_Other)
                                    {
                                        // Compartments used by this item, or holding zero quantity
                                        // for other items, do not block a typed name.
                                        var compartmentsInUse = database.GetTable<CompartmentInventory>(c => c.Quantity > 0).Select(c => new Tuple<Guid, string>(c.ItemRefId, c.Compartment)).ToList();
                                        PromptResult compartmentPrompt = new PromptResult(false, "");
                                        bool inUse = false;

                                        do
                                        {
                                            compartmentPrompt = await userDialogs.PromptAsync(AppResources.PretripInventoryPage_EnterCompartmentPromptText,
                                                                                          AppResources.MainPage_T2T_EnterCompartmentPromptTitle,
                                                                                          AppResources.Global_Ok, AppResources.Global_Cancel,
                                                                                          AppResources.Global_Compartment);
                                            inUse = false;

                                            if (!compartmentPrompt.Ok)
                                            {
                                                RaisePropertyChanged("InventoryList");
                                                RaisePropertyChanged("CanProceed");
                                                return;
                                            }

                                            inUse = compartmentsInUse.Any(c => c.Item2.Equals(compartmentPrompt.Text.Trim(), StringComparison.OrdinalIgnoreCase) &&
                                                                          !c.Item1.Equals(obj.ItemRefID));

                                            if (inUse)
                                            {
                                                await userDialogs.AlertAsync(string.Format(AppResources.PretripInventoryPage_CompartmentInUseAlertTextFormat.UnescapeFormattingCharacters(), compartmentPrompt.Text.Trim()), AppResources.MainPage_T2T_CompartmentInUseAlertTitle);
                                            }
                                        } while (string.IsNullOrWhiteSpace(compartmentPrompt.Text) || inUse);

                                        // The trimmed name is used from here on for lookups and
                                        // storage.
                                        vm = new { compartment = compartmentPrompt.Text.Trim(), bols = (List<BolInventory>)null };
                                    }
                                    else if ((vm.compartment ?? AppResources.Global_Other) == AppResources.Global_Cancel)
                                    {
                                        RaisePropertyChanged("InventoryList");
                                        RaisePropertyChanged("CanProceed");
                                        return;
                                    }

                                    // Next verify that the compartment input actually exists for the truck
                                    if (_asset.Compartments.Any())
                                    {
                                        // Names are matched to the asset without regard to case.
                                        // When the asset lists no compartments, any name is
                                        // accepted and no capacity check applies.
                                        compartmentDto = _asset.Compartments.FirstOrDefault(c => c.CompartmentId.Equals(vm.compartment, StringComparison.OrdinalIgnoreCase));
                                        if (compartmentDto == null)
                                        {
                                            await userDialogs.AlertAsync(string.Format(AppResources.PretripInventoryPage_CompartmentNotOnVehicleAlertTextFormat, vm.compartment),
                                                                         AppResources.InvMgmtOpsPage_InvalidCompartment);
                                            RaisePropertyChanged("InventoryList");
                                            RaisePropertyChanged("CanProceed");
                                            return;
                                        }
                                    }

                                    var qtyResultComp = new PromptResult(false, "");
                                    double qtyComp = 0;
                                    // The amount prompt repeats until the text is blank or parses
                                    // as a double; blank means everything still left.
                                    do
                                    {
                                        qtyResultComp = await userDialogs.PromptAsync(string.Format(AppResources.PretripInventoryPage_CompartmentAmountPromptTextFormat.UnescapeFormattingCharacters(), obj.ItemDescription, vm.compartment),
                                                                                      AppResources.PretripInventoryPage_CompartmentAmountPromptTitle,
                                                                                      AppResources.Global_Ok, AppResources.Global_Cancel, leftToAllocate.ToString("F1"),
                                                                                      Acr.UserDialogs.InputType.DecimalNumber);

                                        if (!qtyResultComp.Ok)
                                        {
                                            RaisePropertyChanged("InventoryList");
                                            RaisePropertyChanged("CanProceed");
                                            return;
                                        }
                                    } while (!(string.IsNullOrWhiteSpace(qtyResultComp.Text) || double.TryParse(qtyResultComp.Text.Trim(), out var _)));

                                    if (qtyResultComp.Text.Trim() == "")
                                    {
                                        qtyComp = leftToAllocate;
                                    }
                                    else
                                    {
                                        qtyComp = Double.Parse(qtyResultComp.Text.Trim());
                                    }
                                    // The amount is capped at what is left. With 120 left,
                                    // entering 150 places 120 and ends the loop, while 0 or a
                                    // negative amount places nothing and the loop asks again.
                                    qtyComp = Math.Min(qtyComp, leftToAllocate);
                                    if (qtyComp > 0)
                                    {
                                        if (compartmentDto != null)
                                        {
                                            // Capacity is checked for each entry against
                                            // MaxVolume, and exceeding it ends the whole
                                            // adjustment.
                                            if (qtyComp > compartmentDto.MaxVolume)
                                            {
                                                await userDialogs.AlertAsync(
                                                    string.Format(
                                                        AppResources.PretripInventoryPage_CompartmentOverloadAlertTextFormat, vm.compartment,
                                                        compartmentDto.MaxVolume, obj.Uom), AppResources.PretripInventoryPage_CompartmentOverloadAlertTitle);
                                                RaisePropertyChanged("InventoryList");
                                                RaisePropertyChanged("CanProceed");
                                                return;
                                            }
                                        }
                                        // Each entry is written through the helper at once, so
                                        // allocations made before a later cancel stay stored.
                                        podHelpers.UpdateCompartmentInventory(obj.ItemRefID, vm.compartment, qtyComp);
                                        leftToAllocate -= qtyComp;
                                        // The first item placed in a compartment keeps its entry
                                        // in the name map.
                                        if (!_productCompartments.ContainsKey(vm.compartment))
                                        {
                                            _productCompartments.Add(vm.compartment, obj.ItemRefID);
                                        }

                                        obj.CompartmentInventory.Add(new CompartmentInventory() { Compartment = vm.compartment, ItemRefId = obj.ItemRefID, Quantity = qtyComp });
                                    }
                                }
                            }

                            // This item's BOL tracking comes from its group and the driver's
                            // answer; the screen-wide flag is only ever turned on by it.
                            var requireItemBol =
                                podHelpers.IsBOLRequired(_vehicleRefId ?? Guid.Empty, item.ItemGroupName);
                            // When the item's group does not call for BOL tracking, the driver is
                            // asked whether to track it anyway.
                            if (!requireItemBol)
                            {
                                requireItemBol = await userDialogs.ConfirmAsync(AppResources.PretripInventoryAdjustmentPage_TrackBOLPromptText,
                                                      AppResources.PretripInventoryAdjustmentPage_TrackBOLPromptTitle,
                                                      AppResources.Global_Yes, AppResources.Global_No);
                            }

                            _requireBol |= requireItemBol;
                            // Old BOLs are dropped and the flag stays false until the quantity is
                            // fully assigned. The driver then either enters retained BOLs or
                            // assigns everything to the default BOL.
                            if (requireItemBol)
                            {
                                database.ClearBols(obj.ItemRefID);
                                obj.BolInventory.Clear();
                                _bolsAllocated[obj.ItemRefID] = false;
                                if (await userDialogs.ConfirmAsync(AppResources.PretripInventoryPage_RetainedBOLConfirmText, AppResources.MeteredDeliveryPage_HaveBolPromptTitle,
                                                        AppResources.Global_Yes, AppResources.Global_No))
                                {
                                    var leftToAllocate = (double)dialogQty;
                                    var origLeft        = dialogQty;
                                    var bol           = "";
                                    var openDate      = DateTimeOffset.Now;
                                    var bolPrompt     = new PromptResult(false, "");
                                    while (leftToAllocate > 0)
                                    {
                                        // Same pattern as the compartment loop: later passes
                                        // report the unallocated remainder.
                                        if (leftToAllocate.CompareTo(origLeft) != 0)
                                        {
                                            await userDialogs.AlertAsync(string.Format(AppResources.PretripInventoryPage_UnallocatedBOLAmountAlertTextFormat, leftToAllocate, obj.Uom, obj.ItemDescription));
                                        }

                                        var bolInputFieldType = InputType.Default;
                                        if (_bolKeyboardType == "alpha") bolInputFieldType = InputType.Default;
                                        else bolInputFieldType = InputType.Number;

                                        bolPrompt = await userDialogs.PromptAsync(AppResources.PretripInventoryPage_RetainedBOLPromptText.UnescapeFormattingCharacters(),
                                                                                  AppResources.MainPage_T2T_EnterBOLPromptTitle, AppResources.Global_Ok, AppResources.Global_Cancel,
                                                                                  _defaultRetainBol, bolInputFieldType);
                                        if (bolPrompt.Ok && (bolPrompt.Text ?? "").Length > 25)
                                        {
                                            await userDialogs.AlertAsync(AppResources.DeliveryPage_BOLTooLongAlertText);
                                        }

                                        // A BOL number over 25 characters ends the adjustment
                                        // after the alert, as cancelling does.
                                        if (!bolPrompt.Ok || (bolPrompt.Text ?? "").Length > 25)
                                        {
                                            RaisePropertyChanged("InventoryList");
                                            RaisePropertyChanged("CanProceed");
                                            return;
                                        }

                                        // A blank entry falls back to the default BOL number.
                                        bol = string.IsNullOrWhiteSpace(bolPrompt.Text.Trim()) ? _defaultRetainBol : bolPrompt.Text.Trim();

                                        // new requirement: always ask for open date even if previously entered in prompt
                                        var openDatePrompt = await userDialogs.DatePromptAsync(AppResources.MainPage_T2T_PickBOLDatePrompt, DateTime.Now);
                                        if (!openDatePrompt.Ok)
                                        {
                                            RaisePropertyChanged("InventoryList");
                                            RaisePropertyChanged("CanProceed");
                                            return;
                                        }
                                        // The picked date is stored with the amount entered next
                                        // in this pass.
                                        openDate = new DateTimeOffset(openDatePrompt.SelectedDate);
                                        var qtyResultBol = new PromptResult(false, "");
                                        double qtyBol = 0;
                                        do
                                        {
                                            qtyResultBol = await userDialogs.PromptAsync(string.Format(AppResources.MainPage_T2T_BolAllocationPromptMessage.UnescapeFormattingCharacters(), obj.ItemDescription, bol),
                                                                                         AppResources.MainPage_T2T_BolAllocationPromptTitle,
                                                                                         AppResources.Global_Ok, AppResources.Global_Cancel, leftToAllocate.ToString("F1"), Acr.UserDialogs.InputType.DecimalNumber);
                                            if (!qtyResultBol.Ok)
                                            {
                                                RaisePropertyChanged("InventoryList");
                                                RaisePropertyChanged("CanProceed");
                                                return;
                                            }
                                        } while (!(string.IsNullOrWhiteSpace(qtyResultBol.Text) ||
                                                   double.TryParse(qtyResultBol.Text.Trim(), out var _)));

                                        if (qtyResultBol.Text.Trim() == "")
                                        {
                                            qtyBol = leftToAllocate;
                                        }
                                        else
                                        {
                                            qtyBol = Double.Parse(qtyResultBol.Text.Trim());
                                        }

                                        // Capped at what is left, as for compartments. The same
                                        // BOL number may be entered on several passes, and each
                                        // amount is added to the row as its own entry.
                                        qtyBol = Math.Min(qtyBol, leftToAllocate);
                                        if (qtyBol > 0)
                                        {
                                            podHelpers.UpdateBolInventory(obj.ItemRefID, bol, qtyBol, openDate);
                                            obj.BolInventory.Add(new BolInventory()
                                            {
                                                BOLNumber = bol, ItemRefId = obj.ItemRefID, Quantity = qtyBol, OpenDate = openDate
                                            });
                                            leftToAllocate -= qtyBol;
                                        }
                                    }
                                }
                                else
                                {
                                    // Without a retained BOL, the whole quantity goes to the
                                    // default BOL, dated one day before now.
                                    podHelpers.UpdateBolInventory(obj.ItemRefID, _defaultRetainBol, dialogQty, DateTimeOffset.Now.AddDays(-1));
                                    obj.BolInventory.Add(new BolInventory(){BOLNumber = _defaultRetainBol, ItemRefId = obj.ItemRefID, Quantity = dialogQty, OpenDate = DateTimeOffset.Now.AddDays(-1) });
                                }
                            }
                        }
                    }

                    // Reached whenever no step above returned early, including quantities of 0 or
                    // less and non-bulk items.
                    _compartmentsAllocated[obj.ItemRefID] = true;
                    _bolsAllocated[obj.ItemRefID] = true;
                    obj.IsCompartmentBolMatch = true;

                    RaisePropertyChanged("InventoryList");
                    RaisePropertyChanged("CanProceed");
                }
            }
        }

        /// <summary>
        /// Opens product search with an empty customer id. OnNavigatedTo picks up a "newItem"
        /// parameter on the way back.
        /// </summary>
        private async Task HandleAddItemCommand()
        {
            var nav = await this.navigationService.NavigateAsync("ProductSearchPage", new NavigationParameters()
            {
                {"customerRefId", Guid.Empty},
                {"stopType", "truck/trailer"}
            });
            if (!nav.Success)
            {
                await userPrompts.AlertAsync(string.Format(AppResources.Global_GenericNavigationErrorFormat, "product search page", nav.Exception.Message), AppResources.Global_NavigationErrorTitle);
                this.instrumentation.Verbose($"Could not navigate to product search page: {nav.Exception}", "MOBILE");
            }
        }
        /// <summary>
        /// After confirmation, saves the product and opens the adjustment flow for it. An item
        /// already listed is adjusted in place. Otherwise an entry from the original inventory, or
        /// a new one at the vehicle's inventory location, is first added with quantity 0. Without a
        /// vehicle or a location, nothing is added.
        /// </summary>
        private async Task HandleNewItemAdded(ProductDTO dto)
        {
            if (await userDialogs.ConfirmAsync(string.Format(AppResources.PretripInventoryPage_AddNewRetainedConfirmTextFormat, dto.Description),
                                               AppResources.Global_Confirm, AppResources.Global_Yes, AppResources.Global_No))
            {
                database.SaveItem(dto);
                var listed = InventoryList.FirstOrDefault(i => i.Data.ItemRefID == dto.ItemRefId);
                if (listed != null)
                {
                    await HandleAdjustInventoryCommand(listed.Data);
                    return;
                }
                var newInv = _originalInventory.FirstOrDefault(i => i.ItemRefID == dto.ItemRefId);
                if (newInv == null)
                {
                    if (_vehicleRefId.HasValue)
                    {
                        var inventoryLocationRefId = database.GetInventoryLocationRefIdForAssociatedObject(_vehicleRefId.Value);
                        if (inventoryLocationRefId.HasValue)
                        {
                            newInv = new InventoryViewModel(dto, inventoryLocationRefId.Value);
                        }
                    }
                }
                if (newInv != null)
                {
                    // Starting at 0 makes the quantity prompt default to 0.0 and means any
                    // positive entry counts as a change.
                    newInv.QtyOH = 0;
                    InventoryList.Add(new SelectableData<InventoryViewModel>()
                    {
                        Data = newInv,
                        IsSelected = false
                    });
                    await HandleAdjustInventoryCommand(newInv);
                }
            }
        }

        /// <summary>
        /// Nothing is released here; the handler attached to InventoryList stays attached.
        /// </summary>
        public override void Dispose()
        {
        }
    }
}
