/*
 * Lets a user fill in the details of one loaded item and place it in a compartment of an asset,
 * then hands the edited item back to the caller. The caller opens the popup with parameters, and
 * OnPopupOpened copies them, along with the item's own values, into bindable properties. Leaving
 * the compartment entry runs a set of checks: a PIN when the server-assigned compartment is
 * changed, whether the compartment exists on the asset, a bulk/non-bulk mismatch, and a summary of
 * what the compartment already holds. Save first validates the fields. It may then offer to empty
 * a compartment that holds a different product, writes the values back onto the item and dismisses
 * with it. Barcode scans fill the compartment while the popup is open, and the subscription is
 * released on dismiss.
 */
using Acr.UserDialogs;
using obbeRa.Components;
using obbeRa.Components.Comparers;
using obbeRa.Components.Extensions;
using obbeRa.Models.DataModel;
using obbeRa.Models.DTO;
using obbeRa.Models.ViewModels;
using obbeRa.Resources;
using obbeRa.Services.Interfaces;
using obbeRa.ViewModels.Loads;
using MoreLinq;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Unity;
using XCT.Popups.Prism;
using Xamarin.CommunityToolkit.Helpers;
using BarcodeScanning.Components;

namespace obbeRa.ViewModels.Popups
{
    /// <summary>
    /// Bindable popup model that holds a copy of the item's values while they are edited. It writes
    /// them back onto the original LoadedItemViewModel only in SaveLoadItemHandler, so cancelling
    /// leaves the item unchanged.
    /// </summary>
    public class CompartmentLoadItemPopupViewModel : BindableBase, IPopupAware
    {
        private bool _isBolRequired;
        /// <summary>
        /// When true, a missing BOL does not fail validation even if the item requires one.
        /// </summary>
        private bool _depotTerminal;
        /// <summary>
        /// Whether the item's unit of measure is a bulk unit. It decides which compartments are
        /// accepted and which existing products count as a conflict on save.
        /// </summary>
        private bool _isBulk;
        private Guid _loadRefId;
        private Guid _itemRefId;
        private OrgAsset _asset;
        /// <summary>
        /// Decides whether a compartment already set by the server can be changed: not at all
        /// (Disable), only after a valid PIN (AllowWithPin), or freely.
        /// </summary>
        private TriStateSettingsPreferences _changeCompartmentPreference;
        /// <summary>
        /// Compartments currently in use on the load. They are used for the capacity check and the
        /// contents summary.
        /// </summary>
        private List<CompartmentViewModel> _compartmentsInUse;
        /// <summary>
        /// Compartment contents as they were passed in. Save uses them to detect another product in
        /// the chosen compartment and zeroes an entry's quantity when that compartment is emptied.
        /// </summary>
        private List<CompartmentViewModel> _origCompartmentsInUse;
        /// <summary>
        /// Text restored to the compartment helper whenever an entered compartment is rejected.
        /// </summary>
        private string _defaultCompartmentHelperText = AppResources.EditLoadPage_DefaultCompartmentHelperText;

        private readonly IPopupService popupService;
        private readonly INavigationService navigationService;
        private readonly IUserDialogs userDialogs;
        private readonly IUserPrompts userPrompts;
        private readonly IInstrumentation instrumentation;
        private readonly IPODHelpers podHelpers;
        private readonly IDeliveryDb database;
        private readonly IEventAggregator eventAggregator;

        /// <summary>
        /// Set while the popup listens for barcode events. It is cleared on dismiss so the
        /// unsubscribe runs only once.
        /// </summary>
        private SubscriptionToken barcodeToken;
        private readonly IDeviceService deviceService;

        public CompartmentLoadItemPopupViewModel(IPopupService popupService,
                                                 INavigationService navigationService,
                                                 IUserDialogs userDialogs,
                                                 IUserPrompts userPrompts,
                                                 IInstrumentation instrumentation,
                                                 IPODHelpers podHelpers,
                                                 IDeliveryDb deliveryDb,
                                                 IEventAggregator eventAggregator,
                                                 IDeviceService deviceService)
        {
            this.popupService = popupService;
            this.navigationService = navigationService;
            this.userDialogs = userDialogs;
            this.userPrompts = userPrompts;
            this.instrumentation = instrumentation;
            this.podHelpers = podHelpers;
            database = deliveryDb;
            this.eventAggregator = eventAggregator;

            this.deviceService = deviceService;

            #region Commands

            // ValidateLoadItem catches its own errors and returns false, so this catch mainly
            // shows the messages of exceptions rethrown by SaveLoadItemHandler.
            SaveItemCommand = new DelegateCommand(async () =>
            {
                try
                {
                    if (ValidateLoadItem())
                    {
                        await SaveLoadItemHandler();
                    }
                }
                catch (Exception ex)
                {
                    await userPrompts.AlertAsync(ex.Message, AppResources.Global_Error, AppResources.Global_Ok);
                }
            });
            CancelItemCommand = new DelegateCommand(HandleCancelCommand);

            CompartmentUnfocusedCommand = new DelegateCommand(async () => await HandleCompartmentUnfocusedCommand());

            // Subscribing here means scans are received from construction until OnPopupDismissed
            // unsubscribes.
            barcodeToken = eventAggregator.GetEvent<BarcodeEvent>().Subscribe(CompartmentBarcodeHandler);
            #endregion

            // The keyboard type for the BOL entry comes from a stored preference, or the app's
            // default value when none is stored.
            string preference = database.GetPreferenceValue<string>(obbeRa.AppConstants.g_BOL_KEYBOARD_TYPE_PREFERENCE_KEY, obbeRa.AppConstants.g_BOL_KEYBOARD_TYPE_DEFAULT_VALUE);
            KeyboardType = preference;
        }


        /// <summary>
        /// Raised to close the popup. Save passes the edited item under "item", while cancel passes
        /// empty parameters.
        /// </summary>
        public event Action<IPopupParameters> RequestDismiss;

        public void OnPopupDismissed()
        {
            if (barcodeToken != null)
            {
                eventAggregator.GetEvent<BarcodeEvent>().Unsubscribe(barcodeToken);
                barcodeToken = null;
            }
        }

        /// <summary>
        /// The order of these steps matters. The location and supplier lists must exist before
        /// EditingLoadedItem is set, because its setter looks up the item's selections in them.
        /// </summary>
        public void OnPopupOpened(IPopupParameters parameters)
        {
            _asset = parameters.GetValue<OrgAsset>("asset");
            _compartmentsInUse = parameters.GetValue<List<CompartmentViewModel>>("compartmentsInUse");
            _origCompartmentsInUse = parameters.GetValue<List<CompartmentViewModel>>("origCompartmentsInUse");
            _depotTerminal = parameters.GetValue<bool>("depotTerminal");

            InventoryLocations = new ObservableCollection<InventoryLocation>(parameters.GetValue<List<InventoryLocation>>("inventoryLocations"));
            Suppliers = new ObservableCollection<FuelVendor>(parameters.GetValue<List<FuelVendor>>("suppliers"));

            EditingLoadedItem = parameters.GetValue<LoadedItemViewModel>("loadedItem");
            // Runs after EditingLoadedItem because UOM is only set in that setter.
            _isBulk = database.IsBulkItem(UOM);

            // Auto-selection applies only when the item matched no entry. For example, if there is
            // exactly one location and the item's LocationRefId is null, that location is chosen.
            if (SelectedInventoryLocation == null)
            {
                if (InventoryLocations?.Count == 1)
                {
                    SelectedInventoryLocation = InventoryLocations.First();
                }
            }
            if (SelectedSupplier == null)
            {
                if (Suppliers?.Count == 1)
                {
                    SelectedSupplier = Suppliers.First();
                }
            }

            ShowBol = parameters.GetValue<bool>("showBol");
            NeededQty = parameters.GetValue<double>("neededQty");

            _changeCompartmentPreference = parameters.GetValue<TriStateSettingsPreferences>("changeCompartmentPreference");

            // True when the server gave no compartment, or when the preference is anything but
            // Disable. For example, server compartment "3" with the preference Disable makes it
            // false, while an empty server compartment makes it true whatever the preference.
            CanChangeCompartment = string.IsNullOrEmpty(_item.ServerCompartment) || (!string.IsNullOrEmpty(_item.ServerCompartment) && _changeCompartmentPreference != TriStateSettingsPreferences.Disable);

            CompartmentInvalid = false;
            CompartmentHelperText = _defaultCompartmentHelperText;
            // Reset on each open. It is replaced once a compartment that holds an item is entered.
            LastCompartmentProduct = obbeRa.Resources.AppResources.Global_Unknown.ToUpperInvariant();
        }

        private LoadedItemViewModel _item;
        public LoadedItemViewModel EditingLoadedItem
        {
            get => _item;
            set
            {
                // Prism runs this callback only when a different item is assigned. It copies the
                // item into the editable properties so the item itself is untouched until save.
                SetProperty(ref _item, value, () =>
                {
                    CompartmentRequired = _item.requireCompartment;
                    _isBolRequired = _item.requireBol;
                    IsTransport = _item.isTransport;
                    UOM = _item.LoadDetail.Uom;
                    _itemRefId = _item.LoadDetail.ItemRefId;
                    _loadRefId = _item.LoadDetail.LoadRefId;
                    Product = _item.LoadDetail.ItemDesc;
                    GrossQty = _item.GrossQuantity;
                    // Net quantity only applies to transport items, so for other items the field
                    // starts empty.
                    NetQty = (IsTransport ? _item.NetQuantity : null);
                    OrderedQuantity = _item.OrderedQuantity;
                    CompartmentId = _item.Compartment;
                    BOL = _item.BOLNumber;

                    // Selections are matched by reference id. If there is no id or no match, they
                    // are left null.
                    SelectedInventoryLocation = _item.LocationRefId == null
                        ? null
                        : InventoryLocations.FirstOrDefault((InventoryLocation l) => l.InventoryLocationRefId == _item.LocationRefId);

                    SelectedSupplier = _item.SupplierRefId == null
                        ? null
                        : Suppliers.FirstOrDefault((FuelVendor s) => s.VendorRefId == _item.SupplierRefId);

                    // BolHelperText depends on _isBolRequired, which is a plain field, so its
                    // change has to be announced by hand.
                    RaisePropertyChanged(nameof(BolHelperText));
                });
            }
        }

        private string _keyboardType;
        public string KeyboardType
        {
            get => _keyboardType;
            set => SetProperty(ref _keyboardType, value);
        }

        private string _product;
        public string Product
        {
            get => _product;
            set => SetProperty(ref _product, value);
        }

        private string _uom;
        public string UOM
        {
            get => _uom;
            set => SetProperty(ref _uom, value);
        }

        private bool _showSuppliers;
        public bool ShowSuppliers
        {
            get => _showSuppliers;
            set => SetProperty(ref _showSuppliers, value);
        }

        private bool _supplierInvalid;
        public bool SupplierInvalid
        {
            get => _supplierInvalid;
            set => SetProperty(ref _supplierInvalid, value);
        }

        private string _supplierInvalidMsg;
        public string SupplierInvalidMsg
        {
            get => _supplierInvalidMsg;
            set => SetProperty(ref _supplierInvalidMsg, value);
        }

        private bool _locationInvalid;
        public bool LocationInvalid
        {
            get => _locationInvalid;
            set => SetProperty(ref _locationInvalid, value);
        }

        private string _locationInvalidMsg;
        public string LocationInvalidMsg
        {
            get => _locationInvalidMsg;
            set => SetProperty(ref _locationInvalidMsg, value);
        }

        private bool _bolInvalid;
        public bool BolInvalid
        {
            get => _bolInvalid;
            set => SetProperty(ref _bolInvalid, value);
        }

        private string _bolInvalidMsg;
        public string BolInvalidMsg
        {
            get => _bolInvalidMsg;
            set => SetProperty(ref _bolInvalidMsg, value);
        }

        private FuelVendor _selectedSupplier;
        public FuelVendor SelectedSupplier
        {
            get => _selectedSupplier;
            set => SetProperty(ref _selectedSupplier, value);
        }

        private ObservableCollection<FuelVendor> _suppliers;
        public ObservableCollection<FuelVendor> Suppliers
        {
            get => _suppliers;
            set => SetProperty(ref _suppliers, value, () =>
            {
                // The supplier picker is shown only when suppliers exist. _showSuppliers also
                // decides whether a supplier is required in ValidateLoadItem.
                ShowSuppliers = _suppliers.Any();
            });
        }

        private ObservableCollection<InventoryLocation> _inventoryLocations;
        public ObservableCollection<InventoryLocation> InventoryLocations
        {
            get => _inventoryLocations;
            set => SetProperty(ref _inventoryLocations, value);
        }

        private InventoryLocation _selectedInventoryLocation;
        public InventoryLocation SelectedInventoryLocation
        {
            get => _selectedInventoryLocation;
            set => SetProperty(ref _selectedInventoryLocation, value);
        }

        private bool _showBol;
        public bool ShowBol
        {
            get => _showBol;
            set => SetProperty(ref _showBol, value);
        }

        private string _bol;
        public string BOL
        {
            get => _bol;
            set => SetProperty(ref _bol, value);
        }

        /// <summary>
        /// Adds " *" to mark the BOL as required.
        /// </summary>
        public string BolHelperText => AppResources.EditLoadPage_DefaultBOLHelperText + (_isBolRequired ? " *" : "");

        private bool _isTransport;
        public bool IsTransport
        {
            get => _isTransport;
            set => SetProperty(ref _isTransport, value);
        }

        private bool _compartmentInvalid;
        public bool CompartmentInvalid
        {
            get => _compartmentInvalid;
            set => SetProperty(ref _compartmentInvalid, value);
        }

        private string _compartmentInvalidMsg;
        public string CompartmentInvalidMsg
        {
            get => _compartmentInvalidMsg;
            set => SetProperty(ref _compartmentInvalidMsg, value);
        }

        private string _compartmentId;
        public string CompartmentId
        {
            get => _compartmentId;
            set => SetProperty(ref _compartmentId, value);
        }

        /// <summary>
        /// Backs CompartmentHelperText. It holds the default text, the unknown-capacity text, or
        /// the chosen compartment's maximum volume with the UOM.
        /// </summary>
        private string _compartmentCapacity;
        public string CompartmentHelperText
        {
            get => _compartmentCapacity;
            set => SetProperty(ref _compartmentCapacity, value);
        }

        private string _lastCompartmentProduct;
        public string LastCompartmentProduct
        {
            get => _lastCompartmentProduct;
            set => SetProperty(ref _lastCompartmentProduct, value);
        }

        private bool _compartmentRequired;
        public bool CompartmentRequired
        {
            get => _compartmentRequired;
            set => SetProperty(ref _compartmentRequired, value);
        }

        private bool _canChangeCompartment;
        public bool CanChangeCompartment
        {
            get => _canChangeCompartment;
            set => SetProperty(ref _canChangeCompartment, value);
        }

        private bool _actualQtyInvalid;
        public bool ActualQtyInvalid
        {
            get => _actualQtyInvalid;
            set => SetProperty(ref _actualQtyInvalid, value);
        }

        private string _actualQtyInvalidMsg;
        public string ActualQtyInvalidMsg
        {
            get => _actualQtyInvalidMsg;
            set => SetProperty(ref _actualQtyInvalidMsg, value);
        }

        private bool _netQtyInvalid;
        public bool NetQtyInvalid
        {
            get => _netQtyInvalid;
            set => SetProperty(ref _netQtyInvalid, value);
        }

        private string _netQtyInvalidMsg;
        public string NetQtyInvalidMsg
        {
            get => _netQtyInvalidMsg;
            set => SetProperty(ref _netQtyInvalidMsg, value);
        }

        private double _neededQty;
        public double NeededQty
        {
            get => _neededQty;
            // The hint text is formatted from NeededQty, so it is refreshed here.
            set => SetProperty(ref _neededQty, value, () =>
            {
                RaisePropertyChanged(nameof(NeededQtyHintText));
            });
        }

        private double? _actualQty;
        public double? GrossQty
        {
            get => _actualQty;
            set => SetProperty(ref _actualQty, value);
        }

        private double? _netQty;
        public double? NetQty
        {
            get => _netQty;
            set => SetProperty(ref _netQty, value);
        }

        private double _orderedQuantity;
        public double OrderedQuantity
        {
            get => _orderedQuantity;
            // Announces NeededQty again so bindings re-read it when the ordered quantity changes.
            set => SetProperty(ref _orderedQuantity, value, () =>
            {
                RaisePropertyChanged(nameof(NeededQty));
            });
        }

        /// <summary>
        /// A new LocalizedString is built on each read, formatting the current NeededQty.
        /// </summary>
        public LocalizedString NeededQtyHintText
        {
            get
            {
                return new LocalizedString(() => string.Format(obbeRa.Resources.AppResources.EditLoadPage_Popup_NeededQtyHintTextFormat, NeededQty));
            }
        }

        public ICommand SaveItemCommand { get; private set; }
        public ICommand CancelItemCommand { get; private set; }
        public ICommand CompartmentUnfocusedCommand { get; private set; }
        public ICommand ScanCompartmentCommand { get; protected set; }

        /// <summary>
        /// Asks for confirmation before closing. Declining keeps the popup open with its edits, but
        /// the log line below is written either way.
        /// </summary>
        private async void HandleCancelCommand()
        {
            var isConfirmed = await userPrompts.ConfirmAsync(AppResources.MobileFormsPage_CancelConfirmText,
                                                             AppResources.Global_Confirm,
                                                             AppResources.Global_Yes,
                                                             AppResources.Global_No);

            if (isConfirmed)
            {
                // Empty parameters carry no "item", which lets the caller tell a cancel from a
                // save.
                RequestDismiss?.Invoke(new PopupParameters());
            }

            instrumentation.Verbose("edit compartment load canceled. closing", "EDIT_COMPARTMENTLOAD");
        }

        /// <summary>
        /// Trims the trailing CR/LF that a scan may carry, and ignores empty or null scans. The
        /// value is set through the device service's main-thread dispatch. Setting CompartmentId
        /// here does not run the checks in HandleCompartmentUnfocusedCommand; only the save-time
        /// validation checks it.
        /// </summary>
        private void CompartmentBarcodeHandler(BarcodeScanning.Components.BarcodeEventArgs e)
        {
            string barcodeData = e?.Barcode?.TrimEnd('\r', '\n') ?? "";
            if (!string.IsNullOrEmpty(barcodeData))
            {
                deviceService.BeginInvokeOnMainThread(() =>
                {
                    CompartmentId = barcodeData;
                });
            }
        }

        /// <summary>
        /// Does nothing while the compartment entry is empty. Each rejecting branch resets the
        /// entry and returns early, so later checks run only for an accepted value.
        /// </summary>
        private async Task HandleCompartmentUnfocusedCommand()
        {
            if (!string.IsNullOrEmpty(_compartmentId))
            {
                // A PIN is needed only when the server set a compartment, the entry differs from
                // it ignoring case, and the preference is AllowWithPin.
                if (!string.IsNullOrEmpty(_item.ServerCompartment) && !string.Equals(_compartmentId, _item.ServerCompartment, StringComparison.OrdinalIgnoreCase)
                    && _changeCompartmentPreference == TriStateSettingsPreferences.AllowWithPin)
                {
                    IPromptResult result = await userPrompts.PromptAsync(AppResources.EditLoadPage_Popup_CompartmentChangePINPrompt,
                                                                         AppResources.Global_EnterPIN,
                                                                         AppResources.Global_VerifyPINMessage,
                                                                         AppResources.Global_Cancel,
                                                                         AppResources.Global_PinNumber,
                                                                         3);

                    // The prompt's last argument, 3, is passed through to IUserPrompts.PromptAsync
                    // unchanged.
                    if (result.Ok)
                    {
                        string p = result.Text.Trim();

                        using (var d = userDialogs.Loading($"{AppResources.Global_CheckingPinPrompt}...", null, null, true))
                        {
                            // A blank PIN fails without calling IsResetPINValid, and the loading
                            // dialog is hidden before the alert appears.
                            if (string.IsNullOrEmpty(p) || !await podHelpers.IsResetPINValid(p, "compartment")) //can't change compartment
                            {
                                d.Hide();

                                await userPrompts.AlertAsync(AppResources.EditLoadPage_Popup_InvalidCompartmentChangePINMessage, AppResources.Global_InvalidPIN);

                                // A rejected PIN puts back the item's stored compartment, while a
                                // cancelled prompt (below) puts back the server's compartment.
                                CompartmentId = _item.Compartment; //reset entry
                                return;
                            }
                        }
                    }
                    else
                    {
                        CompartmentId = _item.ServerCompartment; //reset entry
                        return;
                    }
                }

                // Assumes an unknown capacity until a matching compartment on the asset replaces
                // this text.
                CompartmentHelperText = AppResources.EditLoadPage_UnknownCompartmentCapacityHelperText;

                // When the asset lists no compartments, any entry is accepted here and the helper
                // text stays "unknown capacity".
                if (_asset.Compartments.Any())
                {
                    // Matched ignoring case, so "a1" finds "A1".
                    var compartment = _asset.Compartments.FirstOrDefault((OrgAssetCompartmentDto c) => c.CompartmentId.Equals(_compartmentId, StringComparison.OrdinalIgnoreCase));
                    if (compartment == null)
                    {
                        await userDialogs.AlertAsync(string.Format(AppResources.EditLoadPage_CompartmentDoesNotExistAlertTextFormat, _compartmentId), AppResources.InvMgmtOpsPage_InvalidCompartment);

                        CompartmentId = null;
                        CompartmentHelperText = _defaultCompartmentHelperText;
                        return;
                    }

                    // Only a non-bulk item going into a bulk compartment is rejected. A bulk item
                    // may go into any compartment that exists.
                    if (!_isBulk && compartment.IsBulk)
                    {
                        await userDialogs.AlertAsync(string.Format(AppResources.EditLoadPage_CompartmentProductTypeMismatchAlertText, CompartmentId), AppResources.InvMgmtOpsPage_InvalidCompartment);

                        CompartmentId = null;
                        CompartmentHelperText = _defaultCompartmentHelperText;
                        return;
                    }

                    // For example, MaxVolume 4000 and UOM "GAL" give a helper text that shows 4000
                    // GAL.
                    CompartmentHelperText = string.Format(AppResources.EditLoadPage_CompartmentHelperTextFormat, compartment.MaxVolume, UOM);
                }

                // Unlike the checks above, this match uses ==, so it is case-sensitive. The query
                // is lazy and is enumerated again by each Any and First below.
                var loadedItem = _compartmentsInUse.Where((CompartmentViewModel c) => c.Compartment == _compartmentId);

                // Reset first, so a compartment with no entries shows Unknown.
                LastCompartmentProduct = obbeRa.Resources.AppResources.Global_Unknown.ToUpperInvariant();
                if (loadedItem.Any())
                {
                    var item = database.GetItem(loadedItem.First().ItemRefId);
                    LastCompartmentProduct = item?.Description ?? obbeRa.Resources.AppResources.Global_Unknown.ToUpperInvariant();
                }
                // The summary popup lists only the entries that still hold a positive quantity.
                if (loadedItem.Any((CompartmentViewModel c) => c.Quantity > 0))
                {
                    var result = await popupService.ShowPopupAsync("CompartmentSummaryPopup", new PopupParameters
                    {
                        { "items", loadedItem.Where((CompartmentViewModel c) => c.Quantity > 0).ToList() }
                    });

                    if (result.Exception != null)
                    {
                        await userPrompts.AlertAsync(obbeRa.Resources.AppResources.Global_NavigationErrorMessage, obbeRa.Resources.AppResources.Global_NavigationErrorTitle);
                    }
                }
            }
        }

        /// <summary>
        /// Clears every error flag, then runs the checks in order: BOL, supplier, location, then
        /// compartment checks. It stops at the first failure, sets that field's flag and message,
        /// and returns false. Most checks apply only when the quantity in use, GrossQty or else
        /// NeededQty, is above zero. For example, GrossQty null with NeededQty 0 passes a missing
        /// supplier.
        /// </summary>
        private bool ValidateLoadItem()
        {
            SupplierInvalid = false;
            LocationInvalid = false;
            CompartmentInvalid = false;
            BolInvalid = false;
            ActualQtyInvalid = false;
            NetQtyInvalid = false;

            // With no item being edited, validation passes without any checks.
            if (EditingLoadedItem == null)
            {
                return true;
            }

            // Each inner catch rethrows a generic exception that names the failing step. This
            // outer catch reports it and returns false, so the user sees no alert from validation.
            try
            {
                if (_isBolRequired && string.IsNullOrEmpty(BOL))
                {
                    try
                    {
                        // A missing BOL is allowed when the quantity is zero or the load is at a
                        // depot terminal.
                        if ((GrossQty ?? NeededQty) > 0 && !_depotTerminal)
                        {
                            BolInvalid = true;
                            BolInvalidMsg = AppResources.EditLoadPage_BolInvalidMessage;

                            return false;
                        }
                    }
                    catch
                    {
                        throw new Exception("Error validating BOL");
                    }
                }

                try
                {
                    // A supplier is required only when the supplier list is not empty.
                    if (_showSuppliers && SelectedSupplier == null)
                    {
                        if ((GrossQty ?? NeededQty) > 0)
                        {
                            SupplierInvalid = true;
                            SupplierInvalidMsg = AppResources.EditLoadPage_SupplierInvalidMessage;

                            return false;
                        }
                    }
                }
                catch
                {
                    throw new Exception("Error validating supplier");
                }

                try
                {
                    if (SelectedInventoryLocation == null)
                    {
                        if ((GrossQty ?? NeededQty) > 0)
                        {
                            LocationInvalid = true;
                            LocationInvalidMsg = AppResources.EditLoadPage_LocationInvalidMessage;

                            return false;
                        }
                    }
                }
                catch
                {
                    throw new Exception("Error validating inventory location");
                }

                // The compartment checks, including the net quantity check for transport items at
                // the end of this block, run only when the item requires a compartment.
                if (_compartmentRequired)
                {
                    // Null becomes "" and whitespace is trimmed, so " 2 " compares as "2".
                    var compId = CompartmentId?.Trim() ?? "";

                    try
                    {
                        if (string.IsNullOrEmpty(compId))
                        {
                            if ((GrossQty ?? NeededQty) > 0)
                            {
                                CompartmentInvalid = true;
                                CompartmentInvalidMsg = AppResources.EditLoadPage_NoCompartmentSpecifiedMessage;

                                return false;
                            }
                        }
                    }
                    catch
                    {
                        throw new Exception("Error validating compartment ID");
                    }

                    try
                    {
                        // If the asset lists no compartments, any compartment id passes this
                        // check.
                        if (_asset?.Compartments?.Any() ?? false)
                        {
                            if ((GrossQty ?? NeededQty) > 0 && !_asset.Compartments.Any(c => (c.CompartmentId ?? "").Trim().Equals(compId, StringComparison.OrdinalIgnoreCase)))
                            {
                                CompartmentInvalid = true;
                                CompartmentInvalidMsg = string.Format(AppResources.EditLoadPage_CompartmentNotOnTruckMessageFormat, CompartmentId);

                                return false;
                            }
                        }
                    }
                    catch
                    {
                        throw new Exception("Error validating compartment ID against vehicle configuration");
                    }

                    if ((GrossQty ?? NeededQty) > 0)
                    {
                        try
                        {
                            // Adds up the positive quantities already recorded for this
                            // compartment. Names are compared after trimming and ignoring case,
                            // and a null list gives 0.
                            var availableQuantity = _compartmentsInUse?.Where((CompartmentViewModel c) => string.Equals((c.Compartment ?? "").Trim(), compId, StringComparison.OrdinalIgnoreCase) && c.Quantity > 0)
                                                                      .Sum((CompartmentViewModel c) => c.Quantity) ?? 0;

                            // The item's previous gross quantity is taken out so it is not counted
                            // twice, never going below 0. For example, 3000 in the compartment
                            // including this item's earlier 1000, plus a new 1500, gives max(3000
                            // − 1000, 0) + 1500 = 3500.
                            var totalQuantity = Math.Max(availableQuantity - (_item.GrossQuantity ?? 0), 0) + (GrossQty ?? NeededQty);

                            if (_asset != null)
                            {
                                var compartment = _asset.Compartments.FirstOrDefault((OrgAssetCompartmentDto c) => (c.CompartmentId ?? "").Trim().Equals(compId, StringComparison.OrdinalIgnoreCase));

                                // With MaxVolume 4000, a total of 3500 passes while 4500 fails. An
                                // unknown compartment or a null MaxVolume uses 99999999 as the
                                // limit.
                                if (totalQuantity > Convert.ToDouble(compartment?.MaxVolume ?? 99999999d)) //if null, max capacity is unknown
                                {
                                    ActualQtyInvalid = true;
                                    ActualQtyInvalidMsg = string.Format(AppResources.EditLoadPage_ActualQuantityInvalidMessageFormat, GrossQty, Product, CompartmentId);

                                    return false;
                                }
                            }
                        }
                        catch
                        {
                            throw new Exception("Error validating loaded quantity against compartment contents");
                        }
                    }

                    if (IsTransport)
                    {
                        if (!NetQty.HasValue)
                        {
                            NetQtyInvalid = true;
                            NetQtyInvalidMsg = AppResources.EditLoadPage_NetQtyInvalidMessage;

                            return false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The load's ref id is attached so the report can be traced to this load.
                instrumentation.ReportError(ex, "Error validating loaded item", new Dictionary<string, string>(), _loadRefId, "Load");
                return false;
            }

            return true;
        }

        /// <summary>
        /// The emptying step runs only when a compartment is entered. It then always writes the
        /// fields onto _item and dismisses. Declining to empty the compartment does not stop the
        /// save; the item is still placed there.
        /// </summary>
        private async Task SaveLoadItemHandler()
        {
            if (!string.IsNullOrWhiteSpace(_compartmentId))
            {
                List<Tuple<Guid, string, double>> compartmentInventoryList = new List<Tuple<Guid, string, double>>();
                try
                {
                    if (_compartmentsInUse != null)
                    {
                        // Builds (item id, trimmed compartment, quantity) tuples from the original
                        // contents, skipping blank compartments. Duplicates are removed with
                        // GuidStringTupleEqualityComparerIgnoreCase.
                        compartmentInventoryList = _origCompartmentsInUse.Where((CompartmentViewModel c) => !string.IsNullOrWhiteSpace(c.Compartment))
                                                                         .Select((CompartmentViewModel c) => new Tuple<Guid, string, double>(c.ItemRefId, (c.Compartment ?? "").Trim(), c.Quantity))
                                                                         .Distinct(new GuidStringTupleEqualityComparerIgnoreCase())
                                                                         .ToList();
                    }
                }
                catch (Exception ex)
                {
                    instrumentation.ReportError(ex, $"Error getting compartment product list to validate {EditingLoadedItem?.LoadDetail?.ItemDesc ?? "Item not found"}", new Dictionary<string, string>(), _loadRefId, "Load");
                    throw new Exception($"Error getting compartment product list to validate {EditingLoadedItem?.LoadDetail?.ItemDesc ?? "Item not found"}", ex);
                }

                try
                {
                    // These are entries in the chosen compartment, compared after trimming and
                    // ignoring case. Both queries are lazy, so the database lookups in
                    // matchingProducts run each time it is enumerated.
                    var products = compartmentInventoryList?.Where((c) => !string.IsNullOrWhiteSpace(c.Item2) && c.Item2.Trim().Equals(_compartmentId.Trim(), StringComparison.OrdinalIgnoreCase));
                    // Keeps only entries whose item's UOM is bulk. A missing item is checked with
                    // an empty UOM.
                    var matchingProducts = products?.Where((i) =>
                    {
                        var item = database.GetItem(i.Item1);
                        return database.IsBulkItem(item?.Uom ?? "");
                    });
                    // A non-bulk item conflicts only with a bulk product already in the
                    // compartment, while a bulk item conflicts with any product there.
                    if (((matchingProducts?.Any() ?? false) && !_isBulk) || (products?.Any() ?? false) && _isBulk)
                    {
                        var c = _isBulk ? products.FirstOrDefault() : matchingProducts.FirstOrDefault();

                        // The same item already in the compartment is not a conflict, so nothing
                        // is emptied.
                        if (c != null && !c.Item1.Equals(_itemRefId))
                        {
                            var item = database.GetTable<Models.DataModel.Item>().FirstOrDefault((i) => i.ItemRefId == c.Item1); //need item different from one contained in load item
                            var currentQty = c.Item3;

                            // An entry with quantity 0 is emptied without asking. Any other
                            // quantity needs the user's confirmation.
                            var changeCompartment = currentQty == 0;
                            if (!changeCompartment)
                            {
                                changeCompartment = await userPrompts.ConfirmAsync(string.Format(AppResources.EditLoadPage_Validation_EmptyCompartmentConfirmTextFormat.UnescapeFormattingCharacters(),
                                                                                                 CompartmentId,
                                                                                                 currentQty,
                                                                                                 UOM,
                                                                                                 item?.Description ?? "Item Not Found"),
                                                                                   AppResources.Global_Confirm,
                                                                                   AppResources.Global_Yes,
                                                                                   AppResources.Global_No);
                            }

                            if (changeCompartment)
                            {
                                // Clears every entry in that compartment, not only the one shown
                                // in the prompt. Each cleared entry gets its own audit record when
                                // the item has a load detail.
                                products.ToList().ForEach((i) =>
                                {
                                    podHelpers.ClearCompartmentInventory(i.Item1, i.Item2);
                                    if (EditingLoadedItem.LoadDetail != null)
                                    {
                                        var refId = EditingLoadedItem.LoadDetail.DetailRefId;
                                        // The audit text is built from the first conflicting entry
                                        // c for every cleared entry.
                                        database.CreateAuditRecord($"Compartment '{c.Item2},' with {c.Item3:F1} {UOM} of {Product} marked as 'empty' before loading {Product}",
                                                                   "COMPARTMENT_EMPTIED",
                                                                   Models.DataModel.Audit.LogLevel.Information,
                                                                   refId,
                                                                   "LoadDetail");
                                    }

                                    // Zeroes the matching entry in the list the popup was opened
                                    // with. Compartment names are compared ignoring case.
                                    var emptiedCompartment = _origCompartmentsInUse?.FirstOrDefault((x) => x.ItemRefId == c.Item1 && x.Compartment.Equals(c.Item2, StringComparison.OrdinalIgnoreCase));
                                    if (emptiedCompartment != null)
                                    {
                                        emptiedCompartment.Quantity = 0d;
                                    }
                                });
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    instrumentation.ReportError(ex, $"Error checking to see if driver wants to mark compartment {_compartmentId} as empty before loading {EditingLoadedItem?.LoadDetail?.ItemDesc ?? "Item not found"}", new Dictionary<string, string>(), _loadRefId, "Load");
                    throw new Exception($"Error checking to see if driver wants to mark compartment {_compartmentId} as empty before loading {EditingLoadedItem?.LoadDetail?.ItemDesc ?? "Item not found"}", ex);
                }
            }

            // A null selection clears the supplier and its ref id on the item. The same applies to
            // the location below.
            _item.Supplier = SelectedSupplier?.VendorName;
            _item.SupplierRefId = SelectedSupplier?.VendorRefId;

            _item.BOLNumber = BOL;
            _item.Compartment = CompartmentId;

            _item.Location = SelectedInventoryLocation?.Name;
            _item.LocationRefId = SelectedInventoryLocation?.InventoryLocationRefId;

            // When no gross quantity was entered, the needed quantity is saved as the gross.
            _item.GrossQuantity = GrossQty ?? NeededQty;
            // Transport items take NetQty, or the gross when NetQty is empty. Other items get
            // their net set to the gross. For example, a transport item with gross 1000 and no net
            // saves a net of 1000.
            _item.NetQuantity = IsTransport ? (NetQty ?? GrossQty) : GrossQty;

            // Returning the item under "item" is what marks a completed save for the caller.
            RequestDismiss?.Invoke(new PopupParameters()
            {
                { "item", _item }
            });
        }
    }
}
