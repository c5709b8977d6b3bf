/*
 * Drives the screen where a driver picks an item on the vehicle, an inventory operation and, for
 * metered operations, a meter register before starting that operation. InitializeAsync loads the
 * trip, vehicle and metering flags from navigation parameters and the database, and OnNavigatedTo
 * then fills the inventory picker. Choosing an inventory item rebuilds the operation list; a
 * change of SelectedOperation, raised through PropertyChanged, loads registers either from an
 * electronic meter or from the register numbers recorded on the trip. StartCommand validates the
 * selections, reads a starting shift total for electronic meters and navigates to the operations
 * page, passing every selection along. IsBusy is shared between the command's can-execute check
 * and its handler so a start cannot overlap another.
 */
using obbeRa.Components.Extensions;

using Prism.Navigation;

using obbeRa.Models.DataModel;
using obbeRa.Services.Interfaces;
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using obbeRa.Models.ViewModels;
using obbeRa.Models;
using obbeRa.Extensions;
using obbeRa.Resources;
using MeterService.Models;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Prism.Commands;
using XCT.Popups.Prism;
using MeterService.Models.Exceptions;

namespace obbeRa.ViewModels
{
    public class InvMgmtMainMenuPageViewModel : ViewModelBase
    {
        private Trip _trip;
        private Guid _vehicleRefId;
        private OrgAsset _tripVehicle;

        /// <summary>
        /// Set from the "itemRefId" parameter; when present the inventory list is narrowed to that
        /// item, gets no placeholder entry, and navigation backs out if the item has nothing on
        /// hand.
        /// </summary>
        private Guid? _preselectedItemRefId;
        private string _referenceNumber = "";
        /// <summary>
        /// Only the exact value "postTrip" picks the post-trip operation set; empty or any other
        /// value uses the normal set.
        /// </summary>
        private string _mode = "";

        /// <summary>
        /// Gates both which operations are offered and whether a register must be chosen.
        /// </summary>
        private bool _isMeteredVehicle;

        private readonly INavigationService navigationService;

        private readonly IDeliveryDb database;

        private readonly IUserDialogs userDialogs;

        private readonly IPODHelpers pODHelpers;

        private readonly IMeterHelpers meterHelpers;

        private readonly IInstrumentation instrumentation;

        private readonly XCT.Popups.Prism.IPopupService popupService;

        private ObservableCollection<InventoryManagementItem> _vehicleInventory;
        private InventoryManagementItem _selectedInventory;
        private ObservableCollection<InventoryOperation> _operations;
        private InventoryOperation _selectedOperation;
        private bool _showOperationDescription;
        private string _operationDescription;
        private List<RegisterInfo> _registers;
        private RegisterInfo _selectedRegister;
        private bool _isElectronicMeter;
        private bool _registersRequired;

        protected static bool _isSafeToStart = true;

        public InvMgmtMainMenuPageViewModel(
                                        INavigationService navigationService,
                                        IDeliveryDb database,
                                        IUserPrompts userPrompts,
                                        IUserDialogs userDialogs,
                                        IPODHelpers pODHelpers,
                                        IMeterHelpers meterHelpers,
                                        IInstrumentation instrumentation,
                                        IPopupService popupService)
        {
            this.instrumentation = instrumentation;
            this.popupService = popupService;

            this.meterHelpers = meterHelpers;
            this.pODHelpers = pODHelpers;
            this.userDialogs = userDialogs;
            this.userPrompts = userPrompts;
            this.database = database;
            this.navigationService = navigationService;

            // IsBusy is set before awaiting, and the can-execute delegate observes IsBusy, so the
            // button stays disabled until StartCommandHandler resets it in its finally block.
            StartCommand = new Prism.Commands.DelegateCommand(async () => 
                {
                    IsBusy = true;

                    await StartCommandHandler();
                },
                () => { return !IsBusy; })
                .ObservesProperty(() => IsBusy);

            PickRegisterCommand = new Prism.Commands.DelegateCommand(async () =>
            {
                // The current list goes in under "registers" and the choice comes back under
                // "register"; if that key is absent, such as when the popup is dismissed,
                // SelectedRegister keeps its old value.
                IPopupResult popupResult = await popupService.ShowPopupAsync("RegisterSelectorPopup", new PopupParameters() { { "registers", Registers } });
                if (popupResult.Exception != null)
                {
                    await userDialogs.AlertAsync("There was a problem selecting the register for this inventory operation. Please try again");
                    return;
                }

                if (popupResult.Parameters.TryGetValue("register", out RegisterInfo register))
                {
                    SelectedRegister = register;
                }
            });

            // The async lambda is fire-and-forget, so the SelectedOperation setter returns before
            // registers finish loading.
            PropertyChanged += async (sender, e) =>
            {
                if (e.PropertyName == nameof(SelectedOperation))
                {
                    await HandleInvOperationChanged();
                }
            };
        }

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);

            if (parameters.TryGetValue("itemRefId", out Guid itemRefId))
            {
                _preselectedItemRefId = itemRefId;
            }

            if (parameters.TryGetValue("mode", out string mode))
            {
                _mode = mode;
            }

            // The out argument writes the field even when the key is missing, so the empty-string
            // initial value is not guaranteed to survive this call.
            parameters.TryGetValue<string>("referenceNumber", out _referenceNumber);

            _trip = database.GetTrip();
            _vehicleRefId = pODHelpers.GetVehicleRefId(_trip);
            // Single throws unless exactly one asset row matches the vehicle id taken from the
            // trip.
            _tripVehicle = database.GetTable<OrgAsset>().Single(a => a.AssetRefId == _vehicleRefId);
            _isMeteredVehicle = meterHelpers.GetIsVehicleMetered(_trip);

            // Whether the meter is digital is decided once here; only GetRegisters can later
            // switch it off.
            IsElectronicMeter = meterHelpers.GetHasDigitalMeters(_isMeteredVehicle);
            RegistersRequired = false;
        }

        /// <summary>
        /// async void override: the page can show before the inventory has loaded.
        /// </summary>
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            RegistersRequired = false;

            // Populate the picker with what's on the vehicle
            using (userDialogs.Loading($"{AppResources.InventoryMgmtMainMenuPage_GettingInventoryLoadingMessage}...", null, null, true, null))
            {
                // Runs the database query off the UI thread while the loading dialog is shown.
                VehicleInventory = await Task.Run(() => GetVehicleInventory(_preselectedItemRefId));

                UpdateOperationDescriptionBindings();

                if (VehicleInventory.Count == 1) // There's only 1 item, select it automatically
                {
                    SelectedInventory = VehicleInventory[0];
                }
                else if (_preselectedItemRefId.HasValue) // a specific product was sent in, select it automatically (if it exists in the picker)
                {
                    // With a preselected id the list was already filtered to that item, so this
                    // yields it or null.
                    SelectedInventory = VehicleInventory.FirstOrDefault(i => i.ItemRefID == _preselectedItemRefId.Value);
                }
                else // there's more than 1 item on the bill, no specific one was selected, don't select anything automatically
                {
                    SelectedInventory = null;
                }
            }

            // If a specific item was requested but none of it is on the vehicle,
            // let's just kick them back to the previous page.
            if (_preselectedItemRefId.HasValue)
            {
                // GetVehicleInventory drops rows with QtyOH of 0 or less, so a requested item that
                // is not on the vehicle is missing from the list and falls back to 0 here.
                float qtyOH = VehicleInventory.FirstOrDefault(i => i.ItemRefID == _preselectedItemRefId.Value)?.QtyOH ?? 0.0f;
                // Float tolerance: any quantity within 0.00005 of zero counts as none on hand.
                if (Math.Abs(qtyOH) < 0.00005)
                {
                    // go back to the previous page
                    await navigationService.GoBackAsync();
                }
            }

            // Returning from the operations page clears every selection so a new operation starts
            // from scratch; clearing SelectedOperation also re-runs HandleInvOperationChanged,
            // which resets RegistersRequired.
            if (parameters.GetNavigationMode() == NavigationMode.Back)
            {
                SelectedRegister = null;
                Registers?.Clear();

                SelectedOperation = null;
                SelectedInventory = null;
            }
        }


        public ICommand StartCommand { get; private set; }

        public ICommand PickRegisterCommand { get; private set; }

        public ObservableCollection<InventoryManagementItem> VehicleInventory
        {
            get => _vehicleInventory;
            set => SetProperty(ref _vehicleInventory, value);
        }

        public InventoryManagementItem SelectedInventory
        {
            get { return _selectedInventory; }
            set
            {
                // The callback runs only when the value actually changes, so reassigning the same
                // item does not rebuild Operations.
                SetProperty(
                    ref _selectedInventory,
                    value,
                    () =>
                    {
                        if (_selectedInventory != null)
                        {
                            // Operations depend on the item's unit of measure; when exactly one
                            // remains it is selected, which fires the register loading in
                            // HandleInvOperationChanged.
                            Operations = GetInventoryTasks(_selectedInventory.Uom);

                            if (Operations?.Count == 1)
                            {
                                SelectedOperation = Operations[0];
                            }
                        }
                        else
                        {
                            // Clearing the item also clears the operation, which hides the
                            // description and resets RegistersRequired.
                            Operations = null;
                            SelectedOperation = null;
                        }
                    });
            }
        }

        public ObservableCollection<InventoryOperation> Operations
        {
            get => _operations;
            set => SetProperty(ref _operations, value);
        }

        public InventoryOperation SelectedOperation
        {
            get { return _selectedOperation; }
            set
            {
                SetProperty(ref _selectedOperation, value, () => { UpdateOperationDescriptionBindings(); });
            }
        }

        /// <summary>
        /// OperationDescription is not cleared when there is no operation; ShowOperationDescription
        /// going false hides the stale text instead.
        /// </summary>
        private void UpdateOperationDescriptionBindings()
        {
            ShowOperationDescription = (_selectedOperation != null);

            if (_selectedOperation != null)
            {
                OperationDescription = _selectedOperation.HelpText;
            }
        }

        public bool ShowOperationDescription
        {
            get => _showOperationDescription;
            set => SetProperty(ref _showOperationDescription, value);
        }

        public string OperationDescription
        {
            get => _operationDescription;
            set => SetProperty(ref _operationDescription, value);
        }

        public List<RegisterInfo> Registers
        {
            get => _registers;
            set => SetProperty(ref _registers, value);
        }

        public RegisterInfo SelectedRegister
        {
            get => _selectedRegister;
            // SelectedRegisterName and SelectedRegisterLastProduct are computed from this value
            // and have no setters, so their change notices are raised here.
            set => SetProperty(ref _selectedRegister, value, () => 
            {
                RaisePropertyChanged(nameof(SelectedRegisterName)); 
                RaisePropertyChanged(nameof(SelectedRegisterLastProduct)); 
            });
        }

        public Xamarin.CommunityToolkit.Helpers.LocalizedString SelectedRegisterName
        {
            // Falls back to the picker title text when no register is selected.
            get { return new Xamarin.CommunityToolkit.Helpers.LocalizedString(() => { return SelectedRegister?.Name ?? AppResources.InventoryMgmtMainMenuPage_SelectRegisterPickerTitle; }); }
        }

        public Xamarin.CommunityToolkit.Helpers.LocalizedString SelectedRegisterLastProduct
        {
            // Parsed as ((!SelectedRegister?.HasProduct) ?? true) ? "" : label; a null register or
            // one without a product gives an empty string, otherwise "label: product".
            get { return new Xamarin.CommunityToolkit.Helpers.LocalizedString(() => { return !SelectedRegister?.HasProduct ?? true ? string.Empty : AppResources.TotalizerListItem_ProductLabelText + ": " + SelectedRegister?.CurrentProduct; }); }
        }

        public bool IsElectronicMeter
        {
            get { return _isElectronicMeter; }
            set { this.SetProperty(ref _isElectronicMeter, value); }
        }

        public bool RegistersRequired
        {
            get => _registersRequired;
            set => SetProperty(ref _registersRequired, value);
        }

        #region Application Logic
        /// <summary>
        /// The finally block re-enables StartCommand even when validation, metering or navigation
        /// throws.
        /// </summary>
        private async Task StartCommandHandler()
        {
            try
            {
                if (await Validate())
                {
                    await OnStartOperationRequested();
                }
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// An empty list counts as not loaded in HandleInvOperationChanged, so registers are
        /// fetched again on the next metered operation.
        /// </summary>
        public void ClearRegisters()
        {
            Registers = new List<RegisterInfo>();
        }

        #region Helpers

        protected ObservableCollection<InventoryManagementItem> GetVehicleInventory(Guid? itemRefId)
        {
            // Only positive on-hand quantities are kept; zero and negative rows are dropped.
            var vehicleInventory = database.GetInventoryForVehicle(_vehicleRefId)
                                    .Where(i => i.QtyOH > 0)
                                    .Select(i => new InventoryManagementItem(i))
                                    .ToList();

            if (itemRefId != null)
            {
                vehicleInventory = vehicleInventory.Where(i => i.ItemRefID == itemRefId).ToList();
            }
            else
            {
                // Without a preselected item, a placeholder entry with zero quantity and "N/A"
                // unit is appended so a product not on the truck can still be chosen.
                vehicleInventory.Add(new InventoryManagementItem()
                {
                    ItemRefID = AppConstants.g_NO_ITEM_ITEMREFID,
                    ItemID = "NO_ITEM",
                    ItemDescription = AppConstants.g_ITEM_NOT_ON_TRUCK_STRING,
                    QtyOH = 0.0f,
                    Uom = "N/A"
                });
            }

            // Deferred query; it is enumerated inside the database predicate below.
            var refIds = vehicleInventory.Select(i => i.ItemRefID);

            // ToDictionary throws if two Item rows share an ItemRefId.
            var itemCalibrationDict = database.GetTable<Item>(i => refIds.Contains(i.ItemRefId))
                                              .Select(i => new KeyValuePair<Guid, string>(i.ItemRefId, i.CalibrationNumber))
                                              .ToDictionary(pair => pair.Key, pair => pair.Value);

            //load calibration from Item table
            vehicleInventory.ForEach(i =>
            {
                if (itemCalibrationDict.TryGetValue(i.ItemRefID, out string calibration))
                {
                    i.Calibration = calibration;
                }
                else
                {
                    // Items with no Item row, such as the placeholder unless one exists for it,
                    // get calibration "1".
                    i.Calibration = "1";
                }
            });

            return new ObservableCollection<InventoryManagementItem>(vehicleInventory);
        }

        /// <summary>
        /// Get tasks to display
        /// </summary>
        /// <param name="uom"></param>
        /// <returns></returns>
        protected ObservableCollection<InventoryOperation> GetInventoryTasks(string uom)
        {
            // Operations are matched on equality, so bulk units get only bulk operations and
            // non-bulk units only non-bulk ones.
            bool isBulkUom = database.IsBulkItem(uom);

            IEnumerable<InventoryOperation> operations = (_mode ?? "") == "postTrip" ? Inventory.PostTripOperations : Inventory.Operations;

            operations = operations.Where(o => o.RequiresBulkProduct == isBulkUom);

            // A metered vehicle keeps both metered and non-metered operations; an unmetered one
            // loses the metered ones.
            if (!_isMeteredVehicle)
            {
                operations = operations.Where(o => !o.RequiresMeteredVehicle);
            }

            return new ObservableCollection<InventoryOperation>(operations);
        }

        /// <summary>
        /// Checks run in order operation, product, register; only the first missing selection is
        /// reported, and true is returned only when none is missing.
        /// </summary>
        protected virtual async Task<bool> Validate()
        {
            if (SelectedOperation == null)
            {
                await userPrompts.AlertAsync(AppResources.Global_SelectOperationAlertText, AppResources.Global_MissingOperation, AppResources.Global_Ok);
            }
            else if (SelectedInventory == null)
            {
                await userPrompts.AlertAsync(AppResources.Global_SelectProductAlertText, AppResources.Global_MissingProduct, AppResources.Global_Ok);
            }
            else if (RegistersRequired && SelectedRegister == null)
            {
                await userPrompts.AlertAsync(AppResources.Global_SelectRegisterAlertText, AppResources.Global_MissingRegister, AppResources.Global_Ok);
            }
            else
            {
                return true;
            }

            return false;
        }

        public virtual async Task HandleInvOperationChanged()
        {
            if (SelectedOperation != null)
            {
                // A register is needed only for a metered operation on a metered vehicle.
                RegistersRequired = _isMeteredVehicle && SelectedOperation.RequiresMeteredVehicle;

                // A non-empty register list from an earlier selection is reused rather than
                // reloaded.
                if (RegistersRequired && Registers?.Any() != true)
                {
                    if (IsElectronicMeter)
                    {
                        // Picks the metered asset from the trip's vehicle and trailer ids.
                        OrgAsset meteredAsset = meterHelpers.CoalesceMeteredVehicleForTrip(_trip.VehicleRefId, _trip.TrailerRefId);

                        Tuple<bool, string> wifiConfirmation = meterHelpers.ConfirmWiFiConfiguration(meteredAsset);
                        // Item1 false means the device network does not match the asset; Item2 is
                        // shown beside the asset's SSID. Clearing SelectedOperation re-enters this
                        // handler with null, which resets RegistersRequired.
                        if (!wifiConfirmation.Item1)
                        {
                            await userPrompts.AlertAsync(string.Format(AppResources.PostTripTotalizerPage_WiFiMismatchAlertTextFormat.UnescapeFormattingCharacters(), wifiConfirmation.Item2, meteredAsset.ObcSsid), AppResources.Global_Warning, AppResources.Global_Ok);

                            SelectedOperation = null;
                        }
                        else
                        {
                            // May yield null when the meter connection fails; GetRegisters then
                            // also turns off IsElectronicMeter and RegistersRequired.
                            Registers = await GetRegisters();
                        }
                    }
                    else
                    {
                        Registers = await GetManualRegisters();
                    }
                }
            }
            else
            {
                RegistersRequired = false;
            }
        }
        #endregion

        /// <summary>
        /// When starting an inventory operation, read the starting totalizer if needed and open the operation page
        /// </summary>
        protected virtual async Task OnStartOperationRequested()
        {
            // Guarded again here because subclasses may override Validate.
            if (_trip == null)
            {
                await userDialogs.AlertAsync("There is no active trip. No inventory operations are allowed.", AppResources.Global_Error);
                return;
            }
            else if (SelectedOperation == null)
            {
                await userDialogs.AlertAsync(AppResources.Global_SelectOperationAlertText);
                return;
            }

            double? startTotalizer = null;

            if (IsElectronicMeter)
            {
                // at this point they have definitely selected a register
                try
                {
                    // Register number 0 is passed when none is selected; a MeterException is
                    // logged and startTotalizer stays null, but navigation still goes ahead.
                    startTotalizer = await meterHelpers.GetShiftTotal(SelectedRegister?.RegisterNumber ?? 0);
                }
                catch (MeterException ex)
                {
                    instrumentation.Error($"{ex.Message} for operation {SelectedOperation.OperationName} on trip {_trip?.TripCode ?? "N/A"}", ex, "TOTALIZER", _trip?.TripRefId ?? Guid.Empty, "Trip");
                }
            }

            // Going to totalizer page, to start the operation
            var navParameters = new NavigationParameters()
                                {
                                    {"register", SelectedRegister },
                                    {"startTotalizer", startTotalizer }, // null if not electronic metered
                                    {"referenceNumber", _referenceNumber},
                                    {"isElectronicMetered", IsElectronicMeter },
                                    {"selectedOperation", SelectedOperation.OperationName },
                                    {"selectedInventory", SelectedInventory }
                                 };

            // The target page is wrapped in a NavigationPage and requested as modal, animated
            // navigation.
            var resultNav = await navigationService.NavigateAsync($"{nameof(Xamarin.Forms.NavigationPage)}/{nameof(Views.InvMgmtOperationsPage)}", navParameters, true, true);
            // On failure the user is alerted and the navigation exception is logged at verbose
            // level; the selections stay as they were.
            if (!resultNav.Success)
            {
                await userPrompts.AlertAsync(AppResources.InventoryMgmtMainMenuPage_InventoryOperationNavigationErrorMessage, AppResources.Global_NavigationErrorTitle);
                instrumentation.Verbose($"Cannot start inventory operation: {resultNav.Exception}");
            }
        }


        /// <summary>
        /// Connects, lists the registers and reads the last product for each; a MeterException
        /// stops the remaining product reads but the list is still returned. A disconnect is
        /// attempted either way, and a failed connect returns null and clears the electronic and
        /// register-required flags so Start proceeds without a register or totalizer.
        /// </summary>
        protected virtual async Task<List<RegisterInfo>> GetRegisters()
        {
            var result = await meterHelpers.Connect().ConfigureAwait(true);
            if (result.IsConnected)
            {
                List<RegisterInfo> registers = meterHelpers.GetRegisters();

                try
                {
                    foreach (RegisterInfo r in registers)
                    {
                        r.CurrentProduct = await meterHelpers.GetLastProductThroughRegister(r.RegisterNumber).ConfigureAwait(false);
                    }
                }
                catch (MeterException ex)
                {
                    await userPrompts.AlertAsync(ex.Message);
                }
                finally
                {
                    try
                    {
                        // Disconnect from the electronic pump
                        await meterHelpers.Disconnect();
                    }
                    catch (MeterException ex)
                    {
                        await userPrompts.AlertAsync(string.Format(AppResources.InventoryMgmtMainMenuPage_MeterDisconnectErrorAlertMessage, ex.Message));
                    }
                }

                return registers;
            }
            else
            {
                IsElectronicMeter = false;
                RegistersRequired = false;
            }

            return null;
        }

        private async Task<List<RegisterInfo>> GetManualRegisters()
        {
            // Builds one entry per register number in use on the trip, named like "2 (MANUAL)" for
            // register 2, with its last product looked up through the meter helper.
            var registerNumbersInUse = database.GetTrip().RegisterNumbersInUseOnTrip();
            List<RegisterInfo> ret = new List<RegisterInfo>();

            foreach (byte registerNumber in registerNumbersInUse)
            {
                ret.Add(new RegisterInfo()
                {
                    RegisterNumber = registerNumber, 
                    Name = string.Format("{0} (MANUAL)", registerNumber), 
                    CurrentProduct = await meterHelpers.GetLastProductThroughRegister(registerNumber).ConfigureAwait(false)
                });
            }

            return new List<RegisterInfo>(ret);
        }

        #endregion

        /// <summary>
        /// Reloads synchronously on the caller's thread and, unlike OnNavigatedTo, does not redo
        /// the automatic item selection.
        /// </summary>
        public void UpdateInventory()
        {
            VehicleInventory = GetVehicleInventory(_preselectedItemRefId);
        }

        public async override Task Close()
        {
            await base.Close();
        }

        public override void Dispose()
        {
        }
    }
}
