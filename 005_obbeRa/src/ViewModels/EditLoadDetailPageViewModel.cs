/*
 * Backs a page where the user records how one product on a load was actually loaded, split into
 * one or more loaded items by compartment. InitializeAsync must run first. It reads the load
 * details, inventory locations, terminal and optional quantities from navigation parameters, then
 * loads suppliers, the trip asset, and the BOL and compartment rules from the database, and wraps
 * each detail in a LoadedItemViewModel held in Details. Adding or editing an item goes through
 * CompartmentLoadItemPopup; UpdateDetailsInList copies the returned item back and re-sorts the
 * list by compartment. Save runs ValidateDetail for compartment mixing and load variance, then
 * persists dirty details, enqueues completed forms, publishes events and navigates back with the
 * updated quantities.
 */
using Acr.UserDialogs;
using solneRen.MobileForms.Models;
using obbeRa.Components;
using obbeRa.Components.Comparers;
using obbeRa.Components.Extensions;
using obbeRa.Events;
using obbeRa.Models;
using obbeRa.Models.DataModel;
using obbeRa.Models.Exceptions;
using obbeRa.Models.ViewModels;
using obbeRa.Resources;
using obbeRa.Services.Interfaces;
using obbeRa.ViewModels.Loads;
using Plugin.Media;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using Unity;
using Unity.Resolution;
using XCT.Popups.Prism;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Essentials;

namespace obbeRa.ViewModels
{
    /// <summary>
    /// Details is the collection every total is computed from. Whenever it is replaced, the new
    /// instance must get the Details_CollectionChanged handler, or TotalQuantityLoaded and
    /// NeededQty stop refreshing on adds and removes.
    /// </summary>
    public class EditLoadDetailPageViewModel : ViewModelBase
    {
        #region Privates
        private FullyObservableCollection<LoadedItemViewModel> _loadedItems;
        private List<LoadDetail> _loadDetails;
        private Terminal _terminal;
        private string _product;
        private double? _actualQty;
        private double? _netQty;
        private double _estQty;
        private double? _onboardQty;
        private double _origOnboardQty;
        /// <summary>
        /// Quantity of this product already loaded outside these details, passed in as loadedQty.
        /// Any nonzero value makes NotAlreadyLoaded false, and Save hands it back unchanged.
        /// </summary>
        private double _loadedQtyFromOtherItems;
        private double _maxLoadQuantity = 1000000;
        private double _minLoadQuantity;
        /// <summary>
        /// Sum of QtyToLoad over the incoming details, fixed at initialization. ValidateDetail uses
        /// it as the default maximum and as the hard limit for non-bulk items.
        /// </summary>
        private double _quantityToLoad;
        /// <summary>
        /// Copied from the first detail's PcsToQtyMultiplier onto every detail created by the add
        /// command.
        /// </summary>
        private double _multiplier;
        private string _uom;
        private string _bol;
        /// <summary>
        /// True only when the asset and item group require a BOL and the item's unit is bulk. It is
        /// combined with ShowBol when each item is built, and Save uses it to auto-assign a BOL at
        /// depot terminals.
        /// </summary>
        private bool _isBolRequired;
        private bool _isTransport;
        private bool _isBulk;
        /// <summary>
        /// Fuel items skip the overload confirmation in ValidateDetail, but the underload check
        /// still applies to them.
        /// </summary>
        private bool _isFuelItem;
        private string _compartmentId;
        private string _compartmentCapacity;
        private string _keyboardType;
        /// <summary>
        /// Read from the optional retained parameter. When true, NotAlreadyLoaded is false even if
        /// nothing was loaded elsewhere.
        /// </summary>
        private bool _retainedProduct;
        private Guid _loadRefId;
        private Guid _itemRefId;
        private Guid _originalDetailRefId;
        private OrgAsset _asset;
        /// <summary>
        /// Overwritten from the stored preference in InitializeAsync and only passed through to the
        /// item popup.
        /// </summary>
        private TriStateSettingsPreferences _changeCompartmentPreference = TriStateSettingsPreferences.AddItemOnly;
        /// <summary>
        /// Completed mobile forms held in memory per DetailRefId until Save. Save enqueues them
        /// only for dirty items, and removing an item drops its forms.
        /// </summary>
        private List<CompletedForm> forms = new List<CompletedForm>();
        private string _defaultCompartmentHelperText = AppResources.EditLoadPage_DefaultCompartmentHelperText;
        private FuelVendor _selectedSupplier;
        private InventoryLocation _selectedInventoryLocation;
        private ObservableCollection<FuelVendor> _suppliers;
        private ObservableCollection<InventoryLocation> _inventoryLocations;
        /// <summary>
        /// Compartment usage supplied by the caller. GetCompartmentsInUse merges it with this
        /// page's items, ValidateDetail checks mixing against it, and Save returns it unchanged.
        /// </summary>
        private List<CompartmentViewModel> compartmentsInUse;


        private readonly INavigationService navigationService;
        private readonly IEventAggregator eventAggregator;
        private readonly IDeliveryDb database;
        private readonly IUserDialogs userDialogs;
        private readonly IPODHelpers podHelpers;
        private readonly IInstrumentation instrumentation;
        private readonly IDeviceService deviceService;
        private readonly IAppSettings settings;
        private readonly IProductBlender blender;
        private readonly IBlenderUIHelper blenderUI;
        private readonly IMobileFormsHelpers mobileForms;
        private readonly IPopupService popupService;

        private LoadedItemViewModel _editingLoadedItem;
        private bool _showBol;
        private string _productCode;
        private double _orderedQuantity;
        private bool _isBlendIngredient;
        private string _lastCompartmentProduct;
        private bool _compartmentRequired;
        private bool _showSuppliers;
        private bool _canChangeCompartment;
        #endregion

        /// <summary>
        /// Only wires the commands and creates an empty Details collection; no data exists until
        /// InitializeAsync runs. AddLoadItemCommand can execute only while ShowAddLoadItemButton is
        /// true, and Prism re-checks that whenever the property change is raised.
        /// </summary>
        public EditLoadDetailPageViewModel(
            INavigationService navigationService,
            IEventAggregator eventAggregator,
            IUserPrompts userPrompts,
            IDeliveryDb database,
            IUserDialogs userDialogs,
            IPODHelpers podHelpers,
            IInstrumentation instrumentation,
            IDeviceService deviceService,
            IAppSettings settings,
            IProductBlender blender,
            IBlenderUIHelper blenderUI,
            IMobileFormsHelpers mobileForms,
            IPopupService popupService) : base()
        {
            this.settings = settings;
            this.blender = blender;
            this.blenderUI = blenderUI;
            this.mobileForms = mobileForms;
            this.popupService = popupService;
            this.deviceService = deviceService;
            this.instrumentation = instrumentation;
            this.podHelpers = podHelpers;
            this.userDialogs = userDialogs;
            this.database = database;
            this.userPrompts = userPrompts;
            this.eventAggregator = eventAggregator;
            this.navigationService = navigationService;

            ToolbarCommand = new DelegateCommand(async () => await MenuCommandHandler());
            EditLoadItemCommand = new DelegateCommand<LoadedItemViewModel>(async (item) => await HandleEditLoadItemCommand(item));
            AddLoadItemCommand = new DelegateCommand(
                async () => await HandleAddLoadItemCommand(),
                () => ShowAddLoadItemButton
            ).ObservesProperty(() => ShowAddLoadItemButton);
            // Removal is refused while only one item remains, so this command never empties the
            // list.
            RemoveLoadItemCommand = new DelegateCommand<LoadedItemViewModel>(async (item) =>
            {
                if (Details.Count() > 1)
                {
                    HandleRemoveLoadItemCommand(item);
                }
                else
                {
                    await userDialogs.AlertAsync(AppResources.EditLoadPage_CannotRemoveLastItemAlertText, AppResources.Global_Alert);
                }
            });
            FormsCommand = new DelegateCommand<LoadedItemViewModel>(async (item) => await HandleFormsCommand(item));

            Details = new FullyObservableCollection<LoadedItemViewModel>();
            // The handler raises TotalQuantityLoaded and NeededQty for every add and remove on
            // this instance. UpdateDetailsInList detaches and reattaches it when it swaps in a
            // sorted copy.
            Details.CollectionChanged += Details_CollectionChanged;

        }

        private void Details_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged(nameof(TotalQuantityLoaded));
            RaisePropertyChanged(nameof(NeededQty));
        }

        /// <summary>
        /// The loadDetails, inventoryLocations and terminal parameters are required; a missing one
        /// throws NavigationParameterException before any state is set. The onBoardQty, retained,
        /// loadedQty and compartmentsInUse parameters are optional and default to zero, false, zero
        /// and an empty list.
        /// </summary>
        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);

            if (!parameters.TryGetValue("loadDetails", out List<LoadDetail> details))
            {
                throw new NavigationParameterException("loadDetails", AppResources.EditLoadPage_Init_DetailsMissingErrorMessage);
            }
            // Sorted by MobileCompartment, so the initial items appear in compartment order. The
            // header fields below read the first element of the unsorted details parameter
            // instead.
            _loadDetails = new List<LoadDetail>(details.OrderBy(d => d.MobileCompartment));

            if (!parameters.TryGetValue("inventoryLocations", out List<InventoryLocation> invLocations))
            {
                throw new NavigationParameterException("inventoryLocations", AppResources.EditLoadPage_Init_InventoryLocationsMissingErrorMessage);
            }

            if (!parameters.TryGetValue("terminal", out Guid terminalRefId))
            {
                throw new NavigationParameterException("terminal", AppResources.EditLoadPage_Init_TerminalMissingErrorMessage);
            }
            try
            {
                // Setting Suppliers also sets ShowSuppliers to whether the terminal has any
                // vendors.
                Suppliers = new ObservableCollection<FuelVendor>(database.GetFuelVendorList(terminalRefId));
            }
            catch
            {
                throw;
            }
            // SingleOrDefault yields null when no terminal matches and throws when several share
            // the id.
            _terminal = database.GetTable<Terminal>().SingleOrDefault(t => t.TerminalRefId == terminalRefId);
            InventoryLocations = new ObservableCollection<InventoryLocation>(invLocations);

            if (!parameters.TryGetValue("onBoardQty", out double onBoardQty))
                onBoardQty = 0;
            if (!parameters.TryGetValue("retained", out _retainedProduct))
                _retainedProduct = false;
            // Keeps the raw on-board quantity without quantity loaded elsewhere; Save returns it
            // as origOnBoardQty.
            OriginalOnBoardQty = onBoardQty;
            if (!parameters.TryGetValue("loadedQty", out double? loadedQty))
                loadedQty = 0;

            if (!parameters.TryGetValue("compartmentsInUse", out compartmentsInUse))
                compartmentsInUse = new List<CompartmentViewModel>();


            _loadedQtyFromOtherItems = loadedQty ?? 0;

            // NotAlreadyLoaded reads fields rather than a notifying property, so it has to be
            // raised by hand once those fields are set.
            RaisePropertyChanged(nameof(NotAlreadyLoaded));

            // Adds the on-board quantity to the quantity loaded elsewhere and rounds to one
            // decimal before a round trip through float. For example, onBoardQty 120.04 plus
            // loadedQty 30 gives 150.0.
            OnBoardQty = (double)Convert.ToSingle(Math.Round((onBoardQty + (loadedQty ?? 0)), 1));
            // The first detail's unit decides bulk handling, and with it ShowBol, for every item
            // on the page.
            _isBulk = database.IsBulkItem(details.First().Uom);
            ShowBol = _isBulk;

            var trip = database.GetTrip();
            // With no trip, the lookup uses Guid.Empty as the asset id.
            _asset = database.GetTable<OrgAsset>().SingleOrDefault(a => a.AssetRefId == (trip?.ActiveTripAssetRefId ?? Guid.Empty));
            // Transport status comes from the asset when one is found, otherwise from a TRANSPORT
            // tag on the trip's asset id.
            IsTransport = _asset?.IsTransport ?? database.IsTagDefinedFor(trip?.ActiveTripAssetRefId ?? Guid.Empty, "TRANSPORT");

            // Decides whether ValidateDetail requires and checks a compartment on bulk items.
            CompartmentRequired = podHelpers.ShouldValidateCompartment(database.GetTrip()?.ActiveTripAssetRefId ?? Guid.Empty);
            _changeCompartmentPreference = database.GetPreferenceValue<TriStateSettingsPreferences>(AppConstants.g_ALLOW_LOAD_COMPARTMENT_CHANGE_PREFERENCE_KEY, AppConstants.g_ALLOW_LOAD_COMPARTMENT_CHANGE_DEFAULT_VALUE);

            Title = $"Load {details.First().ItemDesc}";
            _loadRefId = details.First().LoadRefId;
            ProductCode = details.First().ItemId;
            Product = details.First().ItemDesc;
            UOM = details.First().Uom;
            ItemRefId = details.First().ItemRefId;
            // For example, two details planned at 4000 and 2500 give 6500. That total is also the
            // starting EstimatedQty.
            _quantityToLoad = details.Sum(d => d.QtyToLoad);
            EstimatedQty = _quantityToLoad;
            _multiplier = details.First().PcsToQtyMultiplier;

            var item = database.GetItem(ItemRefId);
            // Starts from the asset and item-group rule, then is cleared unless the item's own
            // unit is bulk.
            _isBolRequired = podHelpers.IsBOLRequired(trip.ActiveTripAssetRefId, item.ItemGroupName);
            _isBolRequired &= database.IsBulkItem(item.Uom);
            _isFuelItem = podHelpers.IsFuelItem(item.ItemGroupName);

            // _isBolRequired has been computed above, so these initial items get the real BOL
            // requirement, as do items added later through the popup.
            Details.AddRange(_loadDetails.ConvertAll(d => App.IocContainer.Resolve<LoadedItemViewModel>(
                new ParameterOverride("loadDetail", d),
                new ParameterOverride("requireBol", ShowBol && _isBolRequired),
                new ParameterOverride("requireCompartment", _compartmentRequired),
                new ParameterOverride("isTransport", IsTransport)
            )));

            // Raised again after the items are populated, so the bindings and the add command's
            // enabled state see the initial totals and validity.
            RaisePropertyChanged(nameof(TotalQuantityLoaded));
            RaisePropertyChanged(nameof(NeededQty));
            RaisePropertyChanged(nameof(ShowAddLoadItemButton));
            CompartmentHelperText = _defaultCompartmentHelperText;
        }

        #region Propeties

        /// <summary>
        /// The setter is protected. Callers that replace the collection must move the
        /// CollectionChanged subscription themselves.
        /// </summary>
        public FullyObservableCollection<LoadedItemViewModel> Details
        {
            get { return _loadedItems; }
            protected set { SetProperty(ref _loadedItems, value); }
        }
        /// <summary>
        /// Set by ValidateDetail to the item that failed, just before the popup is reopened for it.
        /// </summary>
        public LoadedItemViewModel EditingLoadedItem
        {
            get => _editingLoadedItem;
            set { SetProperty(ref _editingLoadedItem, value); }
        }

        public bool ShowBol
        {
            get => _showBol;
            set { SetProperty(ref _showBol, value); }
        }

        public bool IsTransport
        {
            get => _isTransport;
            set { SetProperty(ref _isTransport, value); }
        }

        /// <summary>
        /// The setter raises no change notification, unlike the other properties.
        /// </summary>
        public Guid ItemRefId
        {
            get { return _itemRefId; }
            set { _itemRefId = value; }
        }

        public string ProductCode
        {
            get { return _productCode; }
            set { SetProperty(ref _productCode, value); }
        }

        public string Product
        {
            get { return _product; }
            set { SetProperty(ref _product, value); }
        }

        /// <summary>
        /// Only matters when IsBlendIngredient is true, in which case NeededQty returns it as is.
        /// </summary>
        public double OrderedQuantity
        {
            get => _orderedQuantity;
            set { SetProperty(ref _orderedQuantity, value, () => RaisePropertyChanged(nameof(NeededQty)), nameof(OrderedQuantity)); }
        }

        public double EstimatedQty
        {
            get { return _estQty; }
            set { SetProperty(ref _estQty, value, () => RaisePropertyChanged(nameof(NeededQty)), nameof(EstimatedQty)); }
        }

        public double? OnBoardQty
        {
            get { return _onboardQty; }
            set { SetProperty(ref _onboardQty, value, () => RaisePropertyChanged(nameof(NeededQty)), nameof(OnBoardQty)); }
        }

        /// <summary>
        /// For non-blend items this is the remaining quantity, floored at zero. For example,
        /// estimated 6500, on board 150 and loaded 4000 give 2350; with 7000 loaded it gives 0.
        /// </summary>
        public double? NeededQty => IsBlendIngredient ? OrderedQuantity : Math.Max((EstimatedQty - (OnBoardQty ?? 0) - TotalQuantityLoaded), 0);
        /// <summary>
        /// The lambda formats NeededQty each time the string is read, so it always reflects the
        /// current totals.
        /// </summary>
        public LocalizedString NeededQtyHintText => new LocalizedString(() => string.Format(AppResources.EditLoadPage_Popup_NeededQtyHintTextFormat, NeededQty));

        public double OriginalOnBoardQty
        {
            get { return _origOnboardQty; }
            private set { SetProperty(ref _origOnboardQty, value); }
        }

        /// <summary>
        /// Recomputed on every read from each detail's ResolvedGrossQuantity, with null counted as
        /// zero.
        /// </summary>
        public double TotalQuantityLoaded => Details.Sum(d => d.LoadDetail.ResolvedGrossQuantity ?? 0);
        /// <summary>
        /// Exact comparison with 0.0. Any nonzero quantity loaded elsewhere, or a retained product,
        /// makes this false.
        /// </summary>
        public bool NotAlreadyLoaded => _loadedQtyFromOtherItems.Equals(0.0) && !_retainedProduct;
        /// <summary>
        /// True for an empty list, because All returns true when there are no elements.
        /// </summary>
        public bool ShowAddLoadItemButton => Details.All(d => d.IsValid);

        public bool IsBlendIngredient
        {
            get { return _isBlendIngredient; }
            set { SetProperty(ref _isBlendIngredient, value, () => RaisePropertyChanged(nameof(NeededQty)), nameof(IsBlendIngredient)); }
        }

        /// <summary>
        /// Backed by the _compartmentCapacity field.
        /// </summary>
        public string CompartmentHelperText
        {
            get { return _compartmentCapacity; }
            set { SetProperty(ref _compartmentCapacity, value); }
        }

        public string LastCompartmentProduct
        {
            get { return _lastCompartmentProduct; }
            set { SetProperty(ref _lastCompartmentProduct, value); }
        }

        public bool CompartmentRequired
        {
            get => _compartmentRequired;
            set => SetProperty(ref _compartmentRequired, value);
        }

        public bool ShowSuppliers
        {
            get => _showSuppliers;
            set => SetProperty(ref _showSuppliers, value);
        }

        public bool CanChangeCompartment
        {
            get => _canChangeCompartment;
            set => SetProperty(ref _canChangeCompartment, value);
        }

        public string UOM
        {
            get { return _uom; }
            set { SetProperty(ref _uom, value); }
        }

        public string BOL
        {
            get { return _bol; }
            set { SetProperty(ref _bol, value); }
        }

        public ObservableCollection<FuelVendor> Suppliers
        {
            get { return _suppliers; }
            set
            {
                // The callback runs only when the reference changes. Adding vendors to the same
                // collection later does not update ShowSuppliers.
                SetProperty(
                    ref _suppliers,
                    value,
                    () => ShowSuppliers = _suppliers.Any(),
                    nameof(Suppliers));
            }
        }

        public ObservableCollection<InventoryLocation> InventoryLocations
        {
            get { return _inventoryLocations; }
            set { SetProperty(ref _inventoryLocations, value); }
        }

        /// <summary>
        /// True only when Plugin.Media reports both a camera and photo capture support.
        /// </summary>
        public bool CanUseCamera => CrossMedia.Current.IsCameraAvailable && CrossMedia.Current.IsTakePhotoSupported;
        #endregion

        #region Commands
        public ICommand AddLoadItemCommand { get; private set; }
        public ICommand FormsCommand { get; private set; }
        public ICommand EditLoadItemCommand { get; private set; }
        public ICommand RemoveLoadItemCommand { get; private set; }
        public ICommand ToolbarCommand { get; protected set; }
        #endregion

        #region CommandHandlers

        /// <summary>
        /// Builds a fresh detail with zero planned quantity and a new DetailRefId, copies the
        /// product fields from the page, and wraps it with the same BOL, compartment and transport
        /// flags as the initial items. The detail is added only if the popup returns an item.
        /// </summary>
        private async Task HandleAddLoadItemCommand()
        {
            var detail = new LoadDetail()
            {
                LoadRefId = _loadRefId,
                DetailRefId = Guid.NewGuid(),
                QtyToLoad = 0,
                ItemRefId = ItemRefId,
                ItemId = ProductCode,
                ItemDesc = Product,
                Uom = UOM,
                PcsToQtyMultiplier = _multiplier
            };

            var d = App.IocContainer.Resolve<LoadedItemViewModel>(
                new ParameterOverride("loadDetail", detail),
                new ParameterOverride("requireBol", ShowBol && _isBolRequired),
                new ParameterOverride("requireCompartment", _compartmentRequired),
                new ParameterOverride("isTransport", IsTransport)
            );

            // When the preference is on, supplier, BOL and location come from the last item in
            // Details. Because the list is re-sorted after each change, that is the item with the
            // highest compartment, not the most recently added one.
            if (database.GetPreferenceValue<bool>(
                AppConstants.g_PRESERVE_LOAD_INFO_ON_NEW_COMPARTMENT_PREFERENCE_KEY,
                AppConstants.g_PRESERVE_LOAD_INFO_ON_NEW_COMPARTMENT_DEFAULT_VALUE))
            {
                if (Details?.LastOrDefault()?.SupplierRefId != null)
                {
                    d.SupplierRefId = Details.Last().SupplierRefId;
                    d.Supplier = Details.Last().Supplier;
                }

                if (!string.IsNullOrWhiteSpace(Details?.LastOrDefault()?.BOLNumber))
                {
                    d.BOLNumber = Details.Last().BOLNumber;
                }

                if (Details?.LastOrDefault()?.LocationRefId != null)
                {
                    d.LocationRefId = Details.Last().LocationRefId;
                    d.Location = Details.Last().Location;
                }
            }

            try
            {
                var p = BuildItemParameters(d);
                var popResult = await popupService.ShowPopupAsync("CompartmentLoadItemPopup", p);

                if (popResult.Exception != null)
                {
                    await userDialogs.AlertAsync($"Error adding loaded item: {popResult.Exception.Message}", AppResources.Global_Error);
                    return;
                }

                // If the popup closes without an item, the list is left as it was and the new
                // detail is discarded.
                if (popResult.Parameters.TryGetValue("item", out LoadedItemViewModel item))
                {
                    if (Details == null)
                    {
                        Details = new FullyObservableCollection<LoadedItemViewModel>();
                        Details.CollectionChanged += Details_CollectionChanged;
                    }

                    // Add raises the totals first. UpdateDetailsInList then finds this same item
                    // by DetailRefId, fills a missing gross quantity from NeededQty as it stands
                    // with the item already in the list, and re-sorts.
                    Details.Add(item);
                    UpdateDetailsInList(item);
                }
            }
            catch (Exception ex)
            {
                await userDialogs.AlertAsync($"Error adding loaded item: {ex.Message}", AppResources.Global_Error);
            }
        }

        /// <summary>
        /// Matches on DetailRefId, so the popup may return either the listed instance or a copy.
        /// Only the matched entry is updated: compartment, trimmed BOL, supplier, location and
        /// quantities.
        /// </summary>
        private void UpdateDetailsInList(LoadedItemViewModel item)
        {
            var d = Details?.FirstOrDefault(d => d.LoadDetail.DetailRefId == item.LoadDetail.DetailRefId);
            if (d != null)
            {
                d.Compartment = item.Compartment;
                d.BOLNumber = item.BOLNumber?.Trim();
                d.Supplier = item.Supplier;
                d.SupplierRefId = item.SupplierRefId;
                d.Location = item.Location;
                d.LocationRefId = item.LocationRefId;
                // A missing gross quantity falls back to the current NeededQty.
                d.GrossQuantity = item.GrossQuantity ?? NeededQty;
                // Net equals gross unless the asset is a transport, where the popup's net is kept
                // if given. For example, a non-transport item entered with gross 3000 and net 2950
                // stores a net of 3000.
                d.NetQuantity = IsTransport ? (item.NetQuantity ?? d.GrossQuantity) : d.GrossQuantity;
                RaisePropertyChanged(nameof(TotalQuantityLoaded));
                RaisePropertyChanged(nameof(NeededQty));
            }
            try
            {
                // The handler is detached from the old collection and attached to the sorted copy.
                // Compartments sort as strings, so "10" comes before "2", and items with no
                // compartment sort first.
                Details.CollectionChanged -= Details_CollectionChanged;
                Details = new FullyObservableCollection<LoadedItemViewModel>(Details.OrderBy(d => d.Compartment));
                Details.CollectionChanged += Details_CollectionChanged;
            }
            catch
            {
            }
            finally
            {
                // Raised whether or not the sort succeeded, so the add command's enabled state
                // follows the edited items.
                RaisePropertyChanged(nameof(ShowAddLoadItemButton));
            }
        }

        /// <summary>
        /// Opens the popup on the existing item and copies the result back through
        /// UpdateDetailsInList. ValidateDetail also awaits this to let the user correct a failing
        /// item before its error message is shown.
        /// </summary>
        private async Task HandleEditLoadItemCommand(LoadedItemViewModel item)
        {
            try
            {
                var p = BuildItemParameters(item);
                var popResult = await popupService.ShowPopupAsync("CompartmentLoadItemPopup", p);

                if (popResult.Exception != null)
                {
                    await userDialogs.AlertAsync($"Error editing loaded item: {popResult.Exception.Message}", AppResources.Global_Error);
                    return;
                }

                try
                {
                    // If the popup returns no item, nothing changes.
                    var d = popResult.Parameters.GetValue<LoadedItemViewModel>("item");
                    if (d != null)
                    {
                        UpdateDetailsInList(d);
                    }
                }
                catch
                {
                }
            }
            catch (Exception ex)
            {
                await userDialogs.AlertAsync($"Error editing loaded item: {ex.Message}", AppResources.Global_Error);
            }
        }

        /// <summary>
        /// Hands the popup a snapshot: NeededQty at call time, copied lists of locations and
        /// suppliers, the merged compartment usage, and the caller's original usage. It needs
        /// _terminal to have been found in InitializeAsync.
        /// </summary>
        private PopupParameters BuildItemParameters(LoadedItemViewModel item) =>
            new PopupParameters
            {
                { "loadedItem", item },
                { "asset", _asset },
                { "showBol", ShowBol },
                { "inventoryLocations", InventoryLocations.ToList() },
                { "suppliers", Suppliers.ToList() },
                { "neededQty", NeededQty },
                { "depotTerminal", _terminal.DepotTerminal },
                { "compartmentsInUse", GetCompartmentsInUse() },
                { "origCompartmentsInUse", compartmentsInUse },
                { "changeCompartmentPreference", _changeCompartmentPreference }
            };
        

        /// <summary>
        /// A detail with a positive ID is already stored, so it is deleted from the database at
        /// once rather than at Save. Declining to save in Close therefore does not restore it.
        /// </summary>
        private void HandleRemoveLoadItemCommand(LoadedItemViewModel item)
        {
            if (item.LoadDetail.ID > 0)
            {
                database.Delete(item.LoadDetail);
            }

            // Drops any forms completed for this detail so Save won't enqueue them.
            forms.RemoveAll(f => f.DetailRefid == item.LoadDetail.DetailRefId);
            Details.Remove(item);
        }

        /// <summary>
        /// The local variable forms shadows the field, so the field is reached as this.forms below.
        /// A single form opens directly; several forms are offered in an action sheet.
        /// </summary>
        private async Task HandleFormsCommand(LoadedItemViewModel item)
        {
            var forms = mobileForms.GetOptionalFormsForObjectType(MobileFormHook.LoadDetail);
            if (!forms.Any())
            {
                await userDialogs.AlertAsync(
                    string.Format(AppResources.MobileForms_NoFormsForObjectAlertTextFormat.UnescapeFormattingCharacters(), "loaded items"),
                    AppResources.Global_Alert,
                    AppResources.Global_Ok);
                return;
            }

            var form = forms.First();
            if (forms.Count > 1)
            {
                var names = forms.ConvertAll(f => f.Name);
                var selectedFormName = await userDialogs.ActionSheetAsync(AppResources.MobileFormsPage_PickAFormTitleText, AppResources.Global_Cancel, null, null, names.ToArray());

                // Cancel, or a name that matches no form, returns without showing anything.
                if (selectedFormName == AppResources.Global_Cancel)
                {
                    return;
                }

                form = forms.FirstOrDefault(f => f.Name == selectedFormName);
                if (form == null)
                {
                    return;
                }
            }

            (var wasCompleted, var completedForm) = await mobileForms.ShowMobileForm(form, item.LoadDetail, MobileFormHook.LoadDetail, false);
            // The completed form is kept in memory with Normal sequence and is enqueued only when
            // Save succeeds for this item.
            if (wasCompleted && completedForm != null)
            {
                this.forms.Add(new CompletedForm() { Form = completedForm, FormRefId = form.FormRefId, DetailRefid = item.LoadDetail.DetailRefId, CompletedOn = DateTimeOffset.Now, Sequence = MobileFormCompletionSequence.Normal });
            }
        }

        public async Task Save()
        {
            // One random 12-character value is generated per save and shared by every item that
            // needs one, so items saved together get the same auto BOL.
            var autoGeneratedBolNumber = StringExtensions.RandomString(12);

            // Failures are alerted and logged per item and not rethrown. Remaining items are still
            // saved and navigation still proceeds.
            void SaveItem(LoadedItemViewModel d)
            {
                try
                {
                    // Checks the stored LoadDetail.BolNumber rather than the view model's
                    // BOLNumber.
                    if (_terminal.DepotTerminal && _isBolRequired && string.IsNullOrEmpty(d.LoadDetail.BolNumber))
                    {
                        // Assign BOL number
                        d.LoadDetail.BolNumber = autoGeneratedBolNumber;
                    }
                    // The detail's forms are enqueued only after the detail itself is saved.
                    database.SaveLoadDetail(d.LoadDetail);

                    foreach (var completed in forms.Where(f => f.DetailRefid == d.LoadDetail.DetailRefId).OrderBy(f => f.Sequence))
                    {
                        mobileForms.EnqueueCompletedForm(completed.Form, completed.FormRefId, completed.DetailRefid, MobileFormHook.LoadDetail, completed.CompletedOn);
                    }

                    eventAggregator.GetEvent<LoadDetailUpdatedEvent>().Publish(d.LoadDetail);
                }
                catch (Exception ex)
                {
                    userPrompts.Alert(AppResources.EditLoadPage_SaveLoadDetailAlertTitle, AppResources.Global_Error);
                    instrumentation.Info(
                        string.Format("Error saving load detail with ID {0}: {1}", d.LoadDetail.DetailRefId, ex.Message),
                        AppConstants.g_AUDITTYPE_MOBILE,
                        d.LoadDetail.DetailRefId);
                }
            }

            // Item1 is the validation result and Item2 the message. False with an empty message
            // means the user declined an underload or overload warning, so the page stays open
            // with no alert.
            var v = await ValidateDetail();
            if (v.Item1)
            {
                // Only dirty items are saved. ToList takes a snapshot before the loop runs.
                Details.Where(d => d.IsDirty).ToList().ForEach(SaveItem);

                var p = new NavigationParameters()
                {
                    { "loadId", _loadRefId },
                    { "itemRefId", ItemRefId },
                    { "origOnBoardQty", OriginalOnBoardQty },
                    { "onBoardQty", OnBoardQty },
                    { "loadedQty", _loadedQtyFromOtherItems },
                    { "compartmentsInUse", compartmentsInUse },
                };

                // OnBoardQty is published as a float, with null sent as 0.
                eventAggregator.GetEvent<LoadDetailEditedEvent>().Publish(new Tuple<Guid, float>(ItemRefId, Convert.ToSingle(OnBoardQty ?? 0)));
                await navigationService.GoBackAsync(p, true, true);
            }
            else if (!string.IsNullOrWhiteSpace(v.Item2))
            {
                await userPrompts.AlertAsync(
                    string.Format(AppResources.EditLoadPage_SaveLoadDetailErrorTextFormat.UnescapeFormattingCharacters(),
                    v.Item2),
                    AppResources.Global_Error);
            }
        }

        /// <summary>
        /// Runs in two phases: compartment checks on dirty bulk items when compartments are
        /// required, then limits on total quantity. Several failure paths reopen the item popup
        /// before returning.
        /// </summary>
        private async Task<Tuple<bool, string>> ValidateDetail()
        {
            string msg = string.Empty;
            var compartments = new List<Tuple<Guid, string, double>>();

            // Loads every Item row once so products can be looked up inside the loop.
            var items = database.GetTable<Item>().ToList();

            foreach (var d in Details.Where(d => d.IsDirty))
            {
                //validate bulk items have a compartment assigned.
                if (database.IsBulkItem(UOM) && _compartmentRequired)
                {
                    // Items with no gross quantity, or zero, are not checked for a compartment.
                    if ((d.GrossQuantity ?? 0) <= 0)
                        continue;

                    if (string.IsNullOrWhiteSpace(d.Compartment))
                    {
                        msg = AppResources.EditLoadPage_Validation_NotEnoughCompartments;
                        EditingLoadedItem = d;
                        await HandleEditLoadItemCommand(d);
                        return new Tuple<bool, string>(false, msg);
                    }
                    var sourceItem = items.FirstOrDefault(i => i.ItemRefId == d.ItemRefId);
                    // inUse is rebuilt from the caller's compartmentsInUse on each pass, so
                    // entries added to it below do not carry over to the next item. Each item is
                    // compared only against the usage passed in.
                    var lookup = compartmentsInUse ?? new List<CompartmentViewModel>();
                    var inUse = lookup.Select(c => new Tuple<Guid, string, double>(c.ItemRefId, c.Compartment, c.Quantity))
                                        .Distinct(new GuidStringTupleEqualityComparerIgnoreCase()).ToList();
                    // A compartment counts as occupied when its name matches ignoring case and its
                    // quantity is positive.
                    var fullCompartments = inUse.Where(c => c.Item2.Equals(d.Compartment, StringComparison.OrdinalIgnoreCase) && c.Item3 > 0);

                    // No occupant accepts the item. One occupant goes through the product and
                    // blend checks. More than one occupant is rejected outright.
                    if (!fullCompartments.Any())
                    {
                        inUse.Add(new Tuple<Guid, string, double>(ItemRefId, d.Compartment, (double)d.GrossQuantity));
                        continue;
                    }
                    else if (fullCompartments.Count() == 1)
                    {
                        var incomingCompartmentItem = fullCompartments.First();

                        // The same product already in the compartment is always accepted.
                        if (incomingCompartmentItem.Item1 == d.ItemRefId)
                        {
                            continue;
                        }

                        //if we can't determine the product in the incoming compartment, 
                        //it's the current product so we can guess new product is entering 
                        //compartment and that would make a mixture so we can show the normal mobile error.
                        var incomingProduct = items.FirstOrDefault(i => i.ItemRefId == incomingCompartmentItem.Item1);
                        if (incomingProduct == null)
                        {
                            inUse.Add(new Tuple<Guid, string, double>(d.ItemRefId, d.Compartment, (double)d.GrossQuantity));
                            continue;
                        }

                        // check if products are compatible.
                        var c = blender.GetBlendingRecipes(m => (m.FromItemRefId == d.ItemRefId) && (m.AddItemRefId == incomingCompartmentItem.Item1) ||
                            (m.FromItemRefId == incomingCompartmentItem.Item1) && (m.AddItemRefId == d.ItemRefId));
                        var compatible = c.Any();
                        if (!compatible)
                        {
                            // not compatible so we must show an error - products can't be mixed together.
                            msg = string.Format(AppResources.EditLoadPage_Validation_IncompatibleProductNoBlends, d.Compartment, incomingProduct.Description);
                            EditingLoadedItem = d;
                            await HandleEditLoadItemCommand(d);
                            return new Tuple<bool, string>(false, msg);
                        }
                        // if we get here, products are compatible, we know the new product, so show the alert
                        // to our mobile user.
                        var confirmation = await userPrompts.ConfirmAsync(
                                            string.Format(
                                                AppResources.EditLoadPage_Validation_BlendingConfirmTextFormat,
                                                d.LoadDetail.ItemDesc,
                                                d.Compartment,
                                                incomingProduct.Description),
                                            AppResources.StopListPage_AddLoad_BlendConfirmTitle,
                                            AppResources.Global_Yes,
                                            AppResources.Global_No);

                        // Accepting the blend lets the item through. Declining reopens the popup
                        // and returns the compartment-in-use message.
                        if (confirmation)
                        {
                            inUse.Add(new Tuple<Guid, string, double>(ItemRefId, d.Compartment, (double)d.GrossQuantity));
                            continue;
                        }
                        msg = string.Format(AppResources.EditLoadPage_Validation_CompartmentInUseFormat, d.Compartment, incomingProduct.Description);
                        EditingLoadedItem = d;
                        await HandleEditLoadItemCommand(d);
                        return new Tuple<bool, string>(false, msg);
                    }
                    else
                    {
                        // Rejected without reopening the popup, so the user must correct the item
                        // manually.
                        msg = string.Format(AppResources.EditLoadPage_Validation_TooManyProductsInCompartmentMessageFormat, d.Compartment);
                        return new Tuple<bool, string>(false, msg);
                    }
                }
            }

            // The load limits compare against the quantity planned at initialization. The `loaded`
            // value that includes on-board quantity is used for the underload check below.
            var load = Math.Round(_quantityToLoad, 2);
            // Includes on-board quantity and is used only by the underload test. The overload and
            // non-bulk tests compare TotalQuantityLoaded alone.
            var loaded = Math.Round(TotalQuantityLoaded + (OnBoardQty ?? 0), 2);
            // When nothing has been loaded yet, the quantity limits are skipped entirely.
            if (TotalQuantityLoaded > 0)
            {
                double max = load;
                double min = 0;

                if (database.IsBulkItem(UOM))
                {
                    //Min and max are applied only to bulk liquids; there's no way to know if a
                    //pallet of 24 bottles was actually 25 or only 23.
                    var variance = Math.Abs(database.GetPreferenceValue<int>(AppConstants.g_MAX_LOAD_VARIANCE_PREFERENCE_KEY, 0));

                    //If a max variance value was set, use it.
                    if (variance > 0)
                    {
                        // For example, variance 5 and EstimatedQty 6000 give max 6300 and min
                        // 5700.
                        double multiplier = variance / 100D;
                        max = Math.Round(EstimatedQty * (1 + multiplier), 2);
                        min = Math.Round(EstimatedQty * (1 - multiplier), 2);
                    }
                    else
                    {
                        //no variance value is set, but we'll limit the quantity anyway to 50% over the originally estimated.
                        max = max * 1.5;
                    }

                    var trip = database.GetTrip()?.TripCode ?? "N/A";

                    // For example, with min 5700, loading 5000 onto 800 already on board gives
                    // 5800, so no underload prompt appears.
                    if (loaded < min)
                    {
                        var result = await userPrompts.ConfirmAsync(AppResources.EditLoadPage_Validation_UnderloadConfirmText,
                            AppResources.EditLoadPage_Validation_UnderloadWarningAlertTitle,
                            AppResources.Global_Yes,
                            AppResources.Global_No);
                        if (!result)
                        {
                            return new Tuple<bool, string>(false, string.Empty);
                        }
                        else
                        {
                            // Recorded against the first item's DetailRefId.
                            database.CreateAuditRecord(
                                $"{Product} for trip {trip} was under-loaded: Planned={EstimatedQty:F1}, Actual={TotalQuantityLoaded:F1}",
                                "UNDERLOAD",
                                Models.DataModel.Audit.LogLevel.Warning,
                                Details.First().LoadDetail.DetailRefId);
                        }
                    }
                    else if (!_isFuelItem && TotalQuantityLoaded > max)
                    {
                        var result = await userPrompts.ConfirmAsync(AppResources.EditLoadPage_Validation_OverloadConfirmText,
                            AppResources.EditLoadPage_Validation_OverloadWarningAlertTitle,
                            AppResources.Global_Yes,
                            AppResources.Global_No);
                        if (!result)
                        {
                            return new Tuple<bool, string>(false, string.Empty);
                        }
                        else
                        {
                            database.CreateAuditRecord(
                                $"{Product} for trip {trip} was over-loaded: Planned={EstimatedQty:F1}, Actual={TotalQuantityLoaded:F1}",
                                "UNDERLOAD",
                                Models.DataModel.Audit.LogLevel.Warning,
                                Details.First().LoadDetail.DetailRefId);
                        }
                    }
                }
                else if (TotalQuantityLoaded > max)
                {
                    msg = AppResources.EditLoadPage_Validation_MaxLoadMessage;
                    return new Tuple<bool, string>(false, msg);
                }
            }

            return new Tuple<bool, string>(true, string.Empty);
        }

        /// <summary>
        /// Save is always offered, and the compartment summary only for bulk units. Cancel or any
        /// other choice does nothing.
        /// </summary>
        private async Task MenuCommandHandler()
        {
            var buttons = new List<string> { AppResources.Global_Save };
            if (database.IsBulkItem(UOM))
                buttons.Add(AppResources.EditLoadPage_Menu_ViewCompartmentSummary);

            var action = await userDialogs.ActionSheetAsync(AppResources.Global_Menu, AppResources.Global_Cancel, null, null, buttons.ToArray());

            if (action == AppResources.Global_Save)
            {
                await Save();
            }
            if (action == AppResources.EditLoadPage_Menu_ViewCompartmentSummary)
            {
                // The summary shows this page's items merged with the caller's compartment usage.
                var p = new PopupParameters
                {
                    { "items", GetCompartmentsInUse() }
                };
                var res = await popupService.ShowPopupAsync("CompartmentSummaryPopup", p);
                if (res.Exception != null)
                {
                    await userPrompts.AlertAsync(AppResources.Global_NavigationErrorMessage, AppResources.Global_NavigationErrorTitle);
                }
            }
        }

        /// <summary>
        /// Produces a header line, then one line per compartment as name, quantity to one decimal,
        /// and ProductCode. GetCompartmentsInUse fills ProductCode with the item description.
        /// </summary>
        private string GetCompartmentSummaryString(IEnumerable<CompartmentViewModel> compartments)
        {
            var msg = new StringBuilder();
            msg.AppendLine(AppResources.InventorySummaryPage_CompartmentSummaryAlertHeaderText);
            msg.Append(string.Join(Environment.NewLine, compartments.Select(c => $"{c.Compartment} - {c.Quantity:F1} - {c.ProductCode}")));
            return msg.ToString();
        }

        /// <summary>
        /// Groups this page's items that have a compartment by exact, case-sensitive name, summing
        /// gross quantities and taking the first item's id and description. For example, two items
        /// in "1" with 2000 and 1500 become one entry of 3500.
        /// </summary>
        private List<CompartmentViewModel> GetCompartmentsInUse()
        {
            var d = Details.Where(d => !string.IsNullOrEmpty(d.Compartment)).GroupBy(d => d.Compartment)
                     .Select(g => new CompartmentViewModel
                     {
                         Compartment = g.Key,
                         ItemRefId = g.First().ItemRefId,
                         Quantity = g.Sum(d => d.GrossQuantity ?? 0),
                         ProductCode = g.First().LoadDetail.ItemDesc
                     });
            // Union yields the caller's entries first, so when
            // CompartmentViewModelEqualityComparer matches, the caller's entry is kept and this
            // page's is dropped.
            var l = (compartmentsInUse ?? new List<CompartmentViewModel>())
                            .Union(d, new CompartmentViewModelEqualityComparer()).ToList();
            // Sorted with culture-aware string comparison, like the Details sort.
            l.Sort((Comparison<CompartmentViewModel>)((c1, c2) => string.Compare(c1.Compartment, c2.Compartment)));
            return l;
        }
        /// <summary>
        /// Yes runs Save, which stays on the page if validation fails. No navigates back with empty
        /// parameters and discards unsaved edits, although removed stored details are already
        /// deleted.
        /// </summary>
        public override async Task Close()
        {
            var response = await userDialogs.ConfirmAsync(AppResources.Global_SaveChangesConfirmText,
                AppResources.Global_SaveChangesConfirmTitle,
                AppResources.Global_Yes,
                AppResources.Global_No);

            if (response)
            {
                await Save();
            }
            else
            {
                //still cancelled so we can leave.
                var result = await navigationService.GoBackAsync(new NavigationParameters(), true, true);
                if (!result.Success)
                {
                    await userPrompts.AlertAsync(
                        string.Format(AppResources.EditLoadPage_CloseErrorMessageFormat.UnescapeFormattingCharacters(), result.Exception.Message),
                        AppResources.Global_NavigationErrorTitle);
                    // Logs the full exception after the user has been alerted.
                    instrumentation.Verbose($"Could not close edit load page:\n\n{result.Exception}");
                }
            }
        }
        #endregion

        /// <summary>
        /// Does nothing, so the Details handler stays attached.
        /// </summary>
        public override void Dispose()
        {
        }
    }
}
