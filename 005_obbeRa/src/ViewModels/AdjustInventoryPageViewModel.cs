/*
 * Lets a user review and correct the per-compartment quantities held on the vehicle of the current
 * trip, then store them. On a fresh navigation it loads the trip's asset and its compartment
 * inventory rows into Inventory. Tapping a row copies it into the Selected* properties and opens
 * an edit popup, whose save command is enabled only while ValidateLoadItem accepts the entered
 * quantity against the compartment's maximum volume. Popup saves change only the in-memory row;
 * nothing reaches the database until Close is confirmed, when Save writes every row, audits
 * changed quantities and navigates back, while declining just navigates back.
 */
using Acr.UserDialogs;
using obbeRa.Components;
using obbeRa.Models;
using obbeRa.Models.DataModel;
using static obbeRa.Models.DataModel.Audit;
using obbeRa.Models.ViewModels;
using obbeRa.Resources;
using obbeRa.Services.Interfaces;
using obbeRa.Views;
using MvvmHelpers;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace obbeRa.ViewModels
{
    public class AdjustInventoryPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Vehicle of the active trip, assigned in OnNavigatedTo; ValidateLoadItem and
        /// EditCompartmentInventoryCommandHandler read its Compartments, so both rely on
        /// OnNavigatedTo having run first.
        /// </summary>
        OrgAsset _asset;

        private const string _defaultCompartmentHelperText = "Scan or enter the compartment in which this product is being assigned.";
        private readonly INavigationService navigationService;
        private readonly IPODHelpers podHelpers;
        private readonly IAppSettings appSettings;
        private readonly IInstrumentation instrumentation;
        private readonly IUserDialogs userDialogs;
        private readonly IDeliveryDb database;
        private readonly IEventAggregator eventAggregator;
        private readonly IDeviceService deviceService;

        public AdjustInventoryPageViewModel(INavigationService navigationService,
            IPODHelpers podHelpers,
            IUserPrompts userPrompts,
            IAppSettings appSettings,
            IInstrumentation instrumentation,
            IUserDialogs userDialogs,
            IDeliveryDb database,
            IEventAggregator eventAggregator,
            IDeviceService deviceService)
        {
            this.navigationService = navigationService;
            this.podHelpers = podHelpers; this.userPrompts = userPrompts; this.appSettings = appSettings; this.instrumentation = instrumentation; this.userDialogs = userDialogs;
            this.database = database;
            this.eventAggregator = eventAggregator;
            this.deviceService = deviceService;

            EditCompartmentInventoryCommand = new DelegateCommand<InventoryAdjustmentItemViewModel>(async obj => await EditCompartmentInventoryCommandHandler(obj));
            CancelEditItemCommand = new DelegateCommand(CancelEditItemHandler);
            // ObservesProperty makes the command re-query ValidateLoadItem each time
            // SelectedQuantityOnHand changes, so the popup's save action follows the entered
            // quantity.
            SaveItemCommand = new DelegateCommand(() => SaveItemCommandHandler(), ValidateLoadItem).ObservesProperty(() => SelectedQuantityOnHand);
            // Goes through Close rather than Save so the user is always asked whether to keep the
            // changes.
            SaveInventoryCommand = new DelegateCommand(async () => await Close());

            // Evaluated once, at construction, from the trip's active asset; with no trip,
            // Guid.Empty is passed instead.
            CompartmentRequired = this.podHelpers.ShouldValidateCompartment(database.GetTrip()?.ActiveTripAssetRefId ?? Guid.Empty);
        }

        /// <summary>
        /// CanExecute check for SaveItemCommand; it only limits bulk items on an asset that has
        /// compartments while compartments are required, and returns true in every other case.
        /// Example: compartment with MaxVolume 3000 and an entered 3500 fails, sets the error
        /// message and reverts the quantity, while 2800, 0 or a null quantity passes.
        /// </summary>
        private bool ValidateLoadItem()
        {
            QuantityOnHandInvalid = false;

            if (database.IsBulkItem(SelectedUom) && _asset.Compartments.Any() && CompartmentRequired)
            {
                // The entered compartment id is trimmed and compared case-insensitively.
                var compartmentDto = _asset.Compartments.FirstOrDefault(c => c.CompartmentId.Equals(SelectedCompartmentId?.Trim(), StringComparison.OrdinalIgnoreCase));

                // A compartment with no MaxVolume falls back to a limit of 99999999, and an id
                // that matches no compartment is not checked here at all.
                if (compartmentDto != null && SelectedQuantityOnHand > 0 && SelectedQuantityOnHand > Convert.ToDouble(compartmentDto?.MaxVolume ?? 99999999))
                {
                    QuantityOnHandInvalid = true;
                    QuantityOnHandInvalidMsg = string.Format(AppResources.AdjustCompartmentInventory_Popup_SelectedQuantityOnHandErrorTextFormat, SelectedQuantityOnHand, SelectedUom, SelectedItemName, SelectedCompartmentId);

                    // Reverting to the row's stored quantity writes SelectedQuantityOnHand, which
                    // through ObservesProperty makes the command query this method again.
                    SelectedQuantityOnHand = SelectedInventory.QuantityOnHand;
                    return false;
                }
            }

            return true;
        }

        public override Task InitializeAsync(INavigationParameters parameters)
        {
            return base.InitializeAsync(parameters);
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Data is loaded only on a new navigation; coming back to this page in another mode
            // keeps the current Inventory and any unsaved edits.
            if (parameters.GetNavigationMode() == NavigationMode.New)
            {
                var trip = database.GetTrip();

                // Without a trip or its asset the page cannot work, so both cases throw instead of
                // showing an empty list.
                if (trip == null) throw new Exception("Could not find a trip in progress");

                // SingleOrDefault also throws if more than one asset carries the trip's asset id.
                _asset = database.GetTable<OrgAsset>().SingleOrDefault(a => a.AssetRefId == trip.ActiveTripAssetRefId);

                if (_asset == null) throw new Exception("There is no delivery vehicle for this trip");

                var inventory = database.GetCompartmentInventoryForAdjustment(trip.ActiveTripAssetRefId);

                Inventory = new FullyObservableCollection<InventoryAdjustmentItemViewModel>();
                Inventory.AddRange(inventory);
            }
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);
        }

        #region Commands

        public ICommand SaveItemCommand { get; private set; }

        public ICommand CancelEditItemCommand { get; private set; }

        public ICommand EditCompartmentInventoryCommand { get; private set; }

        public ICommand ZeroOutCommand { get; private set; }

        public ICommand ToggleAllItemsCommand { get; private set; }

        public ICommand SaveInventoryCommand { get; private set; }

        public ICommand ScanCompartmentCommand { get; private set; }

        #endregion Commands

        #region Camera

        public bool CanUseCamera
        {
            // Both the camera being present and photo capture being supported are required.
            get => Plugin.Media.CrossMedia.Current.IsCameraAvailable && Plugin.Media.CrossMedia.Current.IsTakePhotoSupported;
        }

        #endregion Camera

        private bool _allSelected;

        public bool AllSelected { get => _allSelected; set => SetProperty(ref _allSelected, value); }

        private bool _showAdjustmentPopup;

        public bool ShowAdjustmentPopup
        {
            get => _showAdjustmentPopup;
            set => SetProperty(ref _showAdjustmentPopup, value);
        }

        private string _selectedItemId;

        public string SelectedItemId
        {
            get => _selectedItemId;
            set => SetProperty(ref _selectedItemId, value);
        }

        private string _selectedItemName;

        public string SelectedItemName
        {
            get => _selectedItemName;
            set => SetProperty(ref _selectedItemName, value);
        }

        private string _selectedUom;

        public string SelectedUom
        {
            get => _selectedUom;
            set => SetProperty(ref _selectedUom, value);
        }

        private string _selectedCompartmentId;

        public string SelectedCompartmentId
        {
            get => _selectedCompartmentId;
            set => SetProperty(ref _selectedCompartmentId, value);
        }

        private double? _selectedQuantityOnHand;

        public double? SelectedQuantityOnHand
        {
            get => _selectedQuantityOnHand;
            set => SetProperty(ref _selectedQuantityOnHand, value);
        }

        private bool _qtyOnHandInvalid;

        public bool QuantityOnHandInvalid
        {
            get => _qtyOnHandInvalid;
            set => SetProperty(ref _qtyOnHandInvalid, value);
        }

        private string _qtyOnHandInvalidMsg;

        public string QuantityOnHandInvalidMsg
        {
            get => _qtyOnHandInvalidMsg;
            set => SetProperty(ref _qtyOnHandInvalidMsg, value);
        }

        private bool _requireCompartment;

        public bool CompartmentRequired
        {
            get => _requireCompartment;
            set => SetProperty(ref _requireCompartment, value);
        }

        private bool _canEditCompartment;

        public bool CanEditCompartment
        {
            get => _canEditCompartment;
            set => SetProperty(ref _canEditCompartment, value);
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

        private string _compartmentCapacity;

        public string CompartmentHelperText
        {
            get => _compartmentCapacity;
            set => SetProperty(ref _compartmentCapacity, value);
        }

        private InventoryAdjustmentItemViewModel _selectedInventory;

        public InventoryAdjustmentItemViewModel SelectedInventory
        {
            get => _selectedInventory;
            set => SetProperty(ref _selectedInventory, value);
        }

        private FullyObservableCollection<InventoryAdjustmentItemViewModel> _inventory;

        public FullyObservableCollection<InventoryAdjustmentItemViewModel> Inventory
        {
            get => _inventory;
            set => SetProperty(ref _inventory, value);
        }

        /// <summary>
        /// Copies the tapped row into the popup properties; SelectedInventory keeps the row itself
        /// so SaveItemCommandHandler can write the new quantity back into it. The compartment
        /// lookup here is case-insensitive but, unlike ValidateLoadItem, does not trim the id.
        /// </summary>
        async Task EditCompartmentInventoryCommandHandler(InventoryAdjustmentItemViewModel obj)
        {
            SelectedInventory = obj;
            SelectedItemId = obj.ItemID;
            SelectedItemName = obj.ItemDesc;
            SelectedUom = obj.UOM;
            SelectedCompartmentId = obj.Compartment;
            SelectedQuantityOnHand = obj.QuantityOnHand;

            if (!string.IsNullOrEmpty(_selectedCompartmentId))
            {
                // Default text when the compartment has a value but its capacity cannot be shown,
                // e.g. the asset has no compartments.
                CompartmentHelperText = AppResources.EditLoadPage_UnknownCompartmentCapacityHelperText;

                if (_asset.Compartments.Any())
                {
                    var compartmentDto = _asset.Compartments.FirstOrDefault(c => c.CompartmentId.Equals(SelectedCompartmentId, StringComparison.OrdinalIgnoreCase));

                    if (compartmentDto == null)
                    {
                        // An id not on the asset alerts the user, clears the compartment and
                        // allows editing it, then returns before ShowAdjustmentPopup is set, so
                        // the popup stays closed while the other Selected* values stay filled.
                        await userDialogs.AlertAsync(string.Format(AppResources.EditLoadPage_CompartmentDoesNotExistAlertTextFormat, SelectedCompartmentId), AppResources.InvMgmtOpsPage_InvalidCompartment);

                        SelectedCompartmentId = null;
                        CanEditCompartment = true;
                        CompartmentHelperText = AppResources.EditLoadPage_UnknownCompartmentCapacityHelperText;
                        return;
                    }
                    else
                    {
                        // Shows the capacity with the row's unit, e.g. MaxVolume 3000 and the
                        // row's UOM.
                        CompartmentHelperText = string.Format(AppResources.EditLoadPage_CompartmentHelperTextFormat, compartmentDto.MaxVolume, SelectedUom);
                    }
                }
            }

            ShowAdjustmentPopup = true;
        }

        void CancelEditItemHandler()
        {
            ClearEditPopup();
        }

        /// <summary>
        /// Resets all popup state and hides the popup; both cancel and item save end here, so the
        /// next edit starts from empty fields.
        /// </summary>
        void ClearEditPopup()
        {
            SelectedQuantityOnHand = null;

            SelectedItemId = null;
            SelectedItemName = null;
            SelectedUom = null;
            SelectedCompartmentId = null;
            SelectedInventory = null;

            ShowAdjustmentPopup = false;
        }

        void SaveItemCommandHandler()
        {
            if (SelectedInventory != null)
            {
                // A cleared quantity entry (null) is stored on the row as 0.
                SelectedInventory.QuantityOnHand = SelectedQuantityOnHand.GetValueOrDefault();
            }

            // The row was changed in place, so the Inventory change is raised to make bound views
            // refresh.
            RaisePropertyChanged(nameof(Inventory));
            ClearEditPopup();
        }

        /// <summary>
        /// Calls ClearCompartments before writing any row, then writes every row, changed or not,
        /// through UpdateCompartmentInventory tagged with the trip's TripRefId.
        /// </summary>
        async Task Save()
        {
            database.ClearCompartments();

            foreach (var inv in Inventory)
            {
                var tripModel = database.GetTrip();

                podHelpers.UpdateCompartmentInventory(inv.Product.ItemRefId, inv.Compartment, inv.QuantityOnHand, tripModel.TripRefId);

                // Only rows whose quantity differs from the loaded value get an audit entry; with
                // F1 formatting, a change from 200 to 250 reads "changed from 200.0 to 250.0".
                if (inv.QuantityOnHand != inv.OriginalQtyOnHand)
                {
                    database.CreateAuditRecord($"Quantity of {inv.Product.ItemId} ({inv.Product.Description}) in compartment {inv.Compartment} changed from {inv.OriginalQtyOnHand:F1} to {inv.QuantityOnHand:F1}", "MOBILE_INVENTORY_ADJUSTMENT", LogLevel.INFO, tripModel.TripRefId);
                }
            }

            // Runs only after every row has been written back.
            podHelpers.AlignInventoryWithCompartments();

            var back = await navigationService.GoBackAsync(new NavigationParameters(), true, true);

            // Navigation failure is reported to the user and logged as an error; the data written
            // above is not rolled back.
            if (!back.Success)
            {
                await userPrompts.AlertAsync(string.Format(AppResources.Global_GenericCloseErrorFormat, "adjust inventory", back.Exception.Message));

                instrumentation.Error(msg: $"Could not close adjust inventory page:\n\n{back.Exception}");
            }
        }

        /// <summary>
        /// Asks whether to save: yes hands the rest, navigation included, to Save; no leaves the
        /// database untouched and discards the in-memory edits by navigating back.
        /// </summary>
        public override async Task Close()
        {
            var respSave = await userDialogs.ConfirmAsync(AppResources.Global_SaveChangesConfirmText, AppResources.Global_SaveChangesConfirmTitle, AppResources.Global_Yes, AppResources.Global_No);

            if (respSave)
            {
                await Save();
            }
            else
            {
                var back = await navigationService.GoBackAsync(new NavigationParameters(), true, true);

                if (!back.Success)
                {
                    await userPrompts.AlertAsync(string.Format(AppResources.Global_GenericCloseErrorFormat, "adjust inventory", back.Exception.Message));

                    // On this path a failed close is logged at verbose level, whereas Save logs
                    // the same failure as an error.
                    instrumentation.Verbose(msg: $"Could not close adjust inventory page:\n\n{back.Exception}");
                }
            }
        }

        public override void Dispose()
        {
        }
    }
}
