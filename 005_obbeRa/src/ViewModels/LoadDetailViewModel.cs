/*
 * Presents one Guid-keyed group of load details as a single product row and lets the driver mark
 * it loaded as ordered, not loaded, or moved to another terminal. The constructor finds the active
 * trip vehicle and its inventory location, then assigns Details, whose setter derives description,
 * product code, unit and the estimated, gross and net quantities from the group. Editing stays off
 * until a WorkItemStartedEvent arrives. The mark-not-loaded and load-as-ordered handlers change
 * only the first detail. Each writes the quantities back to that detail, saves it, publishes
 * LoadDetailUpdatedEvent and recomputes StatusColor over the whole group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Prism.Commands;
using Prism.Events;
using obbeRa.Resources;
using obbeRa.Models.DataModel;
using obbeRa.Extensions;
using obbeRa.Models.DTO;
using obbeRa.Services.Interfaces;
using obbeRa.Models.Events;
using obbeRa.Events;
using obbeRa.Services.Interfaces.Loads;
using Acr.UserDialogs;
using obbeRa.Models.Interfaces;
using Xamarin.CommunityToolkit.Helpers;

using Prism.Mvvm;

using Xamarin.Forms;

namespace obbeRa.ViewModels
{
    public partial class LoadDetailViewModel : BindableBase, ICanSaveLineItems
    {
        /// <summary>
        /// Token returned by the WorkItemStartedEvent subscription made in the constructor.
        /// </summary>
        private SubscriptionToken loadStartToken;
        private IGrouping<Guid, LoadDetail> _loadDetails;
        private string _itemDesc;
        private string _productCode;
        private double _estQty;
        private double? _actualQty;
        private double? _netQty;
        private float _onBoardQty;
        private string _supplier;
        private string _bol;
        private string _compartment;
        private bool _canEdit;
        private bool _isLoadComplete;
        private bool _isBulk;
        /// <summary>
        /// Active trip vehicle, read once at construction; later used to decide whether a
        /// compartment number is required for load-as-ordered.
        /// </summary>
        private Guid _tripVehicleRefId;
        private InventoryLocation _inventoryLocation;
        private readonly IDeliveryDb database;
        private readonly IEventAggregator eventAggregator;
        private readonly IUserDialogs userDialogs;
        private readonly IUserPrompts userPrompts;
        private readonly IStatusColorGenerator colorGenerator;
        private readonly IPODHelpers podHelpers;
        private readonly ILoadManager loadManager;

        public LoadDetailViewModel(IDeliveryDb database, IEventAggregator eventAggregator, IUserPrompts userPrompts, IUserDialogs userDialogs,
            IStatusColorGenerator colorGenerator, IPODHelpers podHelpers, ILoadManager loadManager, IGrouping<Guid, LoadDetail> details, float onBoardQty)
        {
            this.userDialogs = userDialogs;
            this.colorGenerator = colorGenerator;
            this.podHelpers = podHelpers;
            this.loadManager = loadManager;
            this.userPrompts = userPrompts;
            this.eventAggregator = eventAggregator;
            this.database = database;
            // Chained lookups: trip, then the vehicle's inventory-location id, then the location
            // record.
            _tripVehicleRefId = database.GetTrip().ActiveTripAssetRefId;
            var invLocationGuid = database.GetInventoryLocationForVehicle(_tripVehicleRefId).InventoryLocationRefId;
            _inventoryLocation = database.GetInventoryLocation(invLocationGuid);
            // Details must be assigned before IsBulk is computed, because the Details setter is
            // what fills Uom, which IsBulk reads.
            Details = details;
            OnBoardQty = onBoardQty;
            IsBulk = this.database.IsBulkItem(Uom);
            // The handler runs on the view model passed as the command parameter, not necessarily
            // this one; ObservesProperty re-queries CanExecute whenever CanEdit or Details change.
            ItemNotLoadedCommand = new DelegateCommand<LoadDetailViewModel>(async obj =>
            {
                await obj.HandleMarkNotLoadedCommand();
            }, obj => CanMarkNotLoaded).ObservesProperty(() => CanEdit).ObservesProperty(() => Details);
            ItemLoadedAsOrderedCommand = new DelegateCommand<LoadDetailViewModel>(async obj =>
            {
                await obj.HandleLoadAsOrderedCommand();
            }, obj => CanLoadAsOrdered).ObservesProperty(() => CanEdit).ObservesProperty(() => Details).ObservesProperty(() => Uom).ObservesProperty(() => IsBulk);
            // No can-execute predicate, so moving is offered even while CanEdit is false; the
            // parameter is ignored and this instance handles it.
            MoveItemCommand = new DelegateCommand<LoadDetailViewModel>(async obj => { await HandleMoveItemCommand(); });
            // Any started work item enables editing; the extra notifications fire even when
            // CanEdit was already true, where SetProperty would raise nothing.
            loadStartToken = this.eventAggregator.GetEvent<WorkItemStartedEvent>().Subscribe(arg =>
            {
	            CanEdit = true;
                RaisePropertyChanged(nameof(CanLoadAsOrdered));
                RaisePropertyChanged(nameof(CanMarkNotLoaded));
            });
        }

        public ICommand ItemNotLoadedCommand { get; protected set; }
        public ICommand ItemLoadedAsOrderedCommand { get; private set; }
        public ICommand MoveItemCommand { get; private set; }

        public IGrouping<Guid, LoadDetail> Details
        {
            get => _loadDetails;
            protected set
            {
                // The callback runs only when a different grouping is assigned. Example: QtyToLoad
                // of 10 and 5 gives EstimatedQty 15.
                SetProperty(ref _loadDetails, value, () =>
                {
                    ItemDesc = _loadDetails?.FirstOrDefault()?.ItemDesc;
                    ProductCode = _loadDetails?.FirstOrDefault()?.ItemId;
                    EstimatedQty = _loadDetails.Sum(d => d.QtyToLoad);
                    // Each detail contributes net, else gross, else plain quantity; Sum skips
                    // nulls, so net 4 on one detail and only gross 6 on another gives NetQty 10.
                    // With nothing loaded anywhere, NetQty keeps its previous value.
                    if (_loadDetails.Any(d => d.NetQtyLoaded != null || d.GrossQtyLoaded != null || d.QuantityLoaded != null))
                    {
                        NetQty = _loadDetails.Sum(d => d.NetQtyLoaded ?? d.GrossQtyLoaded ?? d.QuantityLoaded);
                    }
                    // Gross ignores NetQtyLoaded and falls back only to QuantityLoaded; like
                    // NetQty, it is left unchanged when no detail has a loaded value.
                    if (_loadDetails.Any(d => d.GrossQtyLoaded != null || d.QuantityLoaded != null))
                    {

                        GrossQty = _loadDetails.Sum(d => d.GrossQtyLoaded ?? d.QuantityLoaded);
                    }

                    // Unit of measure comes from the first detail only, assuming the group shares
                    // one unit.
                    Uom = _loadDetails?.FirstOrDefault()?.Uom;
                });
            }
        }

        public bool CanEdit
        {
            get => _canEdit;
            set => SetProperty(ref _canEdit, value, () =>
                {
                    RaisePropertyChanged(nameof(CanLoadAsOrdered));
                    RaisePropertyChanged(nameof(CanMarkNotLoaded));
                }
            );
        }

        /// <summary>
        /// A group of several details disables the command, since the handlers only ever update the
        /// first detail.
        /// </summary>
        public bool CanMarkNotLoaded => CanEdit && Details.Count() == 1;

        /// <summary>
        /// Bulk units cannot be loaded as ordered; they need measured quantities.
        /// </summary>
        public bool CanLoadAsOrdered => CanEdit && (Details.Count() == 1) && !IsBulk;

        public string ProductCode
        {
            get => _productCode;
            set => SetProperty(ref _productCode, value);
        }

        public bool IsBulk
        {
            get => _isBulk;
            set => SetProperty(ref _isBulk, value);
        }

        public string ItemDesc
        {
            get => _itemDesc;
            set => SetProperty(ref _itemDesc, value);
        }

        private string _uom;
        public string Uom
        {
            get => _uom;
            set => SetProperty(ref _uom, value);
        }

        public double EstimatedQty
        {
            get => _estQty;
            set => SetProperty(ref _estQty, value, () => RaisePropertyChanged(nameof(EstimatedQtyLabel)));
        }

        /// <summary>
        /// Wrapping the format in a lambda lets the label re-render with the current culture's
        /// resource text.
        /// </summary>
        public LocalizedString EstimatedQtyLabel =>
            new LocalizedString(() => string.Format(AppResources.LoadDetail_EstimatedQtyLabelText, _estQty));

        public double? GrossQty
        {
            get => _actualQty;
            set => SetProperty(ref _actualQty, value, () => RaisePropertyChanged(nameof(ActualQtyLabel)));
        }

        public double? NetQty
        {
            get => _netQty;
            set => SetProperty(ref _netQty, value);
        }

        /// <summary>
        /// A null gross quantity is shown as 0.
        /// </summary>
        public LocalizedString ActualQtyLabel => new LocalizedString(() => string.Format(AppResources.LoadDetail_ActualQtyLabelText, _actualQty.GetValueOrDefault(0.0)));

        public float OnBoardQty
        {
            get => _onBoardQty;
            set => SetProperty(ref _onBoardQty, value);
        }

        private List<InventoryLocation> _invLocations;
        public List<InventoryLocation> InventoryLocations
        {
            get => _invLocations;
            set => SetProperty(ref _invLocations, value);
        }

        private Xamarin.Forms.Color _statusColor;
        public Xamarin.Forms.Color StatusColor
        {
            get => _statusColor;
            set => SetProperty(ref _statusColor, value);
        }

        public bool IsLoadComplete
        {
            get => _isLoadComplete;
            set
            {
                SetProperty(ref _isLoadComplete, value);
            }
        }
        
        /// <summary>
        /// Declining the prompt leaves the detail and the displayed quantities untouched.
        /// </summary>
        public async Task HandleMarkNotLoadedCommand()
        {
            var confirmResult = await userPrompts.ConfirmAsync(AppResources.LoadDetail_MarkNotLoadedConfirmText, AppResources.Global_Confirm, AppResources.Global_Ok, AppResources.Global_Cancel);
            if (confirmResult)
            {
                var ld = _loadDetails.First();
                MarkNotLoaded(ld);
            }

        }

        private void MarkNotLoaded(LoadDetail ld)
        {
            // Chained assignment zeroes gross and net on both the view model and the detail;
            // QuantityLoaded is not changed. The detail is saved before the update event is
            // published.
            GrossQty = NetQty = ld.GrossQtyLoaded = ld.NetQtyLoaded = 0;
            database.SaveLoadDetail(ld);
            eventAggregator.GetEvent<LoadDetailUpdatedEvent>().Publish(ld);
            // Status color is computed over every detail in the group, not just the one changed.
            StatusColor = colorGenerator.GetStatusColorForLoadDetail(_loadDetails.ToList());
        }

        public async Task HandleLoadAsOrderedCommand()
        {
            var confirmResult = await userPrompts.ConfirmAsync(AppResources.LoadDetail_LoadAsOrderedConfirmText, AppResources.Global_Confirm, AppResources.Global_Yes, AppResources.Global_No);
            
            if (confirmResult)
            {
                // Location is chosen before anything is modified, so a null result (cancel, no
                // list, or lookup error) aborts with no changes.
                var invLocation = await SelectInventoryLocation();
                if (invLocation == null)
                    return;

                var loadDetail = _loadDetails.First();
                
                // Compartment is asked for only when the helper requires validation for this
                // vehicle; an empty answer aborts before the location or quantities are written.
                if (podHelpers.ShouldValidateCompartment(_tripVehicleRefId))
                {
                    var compNum = await this.loadManager.GetCompartmentNumberForLoadAsOrdered(_tripVehicleRefId);
                    if (string.IsNullOrEmpty(compNum))
                        return;
                    loadDetail.MobileCompartment = compNum;
                }

                loadDetail.InventoryLocationRefId = invLocation.InventoryLocationRefId;
                // Loaded quantities are set to the planned amount, e.g. QtyToLoad 500 gives gross
                // and net of 500 on both the view model and the detail.
                GrossQty = NetQty = loadDetail.GrossQtyLoaded = loadDetail.NetQtyLoaded = loadDetail.QtyToLoad;

                database.SaveLoadDetail(loadDetail);
                eventAggregator.GetEvent<LoadDetailUpdatedEvent>().Publish(loadDetail);
                StatusColor = colorGenerator.GetStatusColorForLoadDetail(_loadDetails.ToList());
            }
        }

        public async Task HandleMoveItemCommand()
        {
            // Only publishes MoveLoadItemEvent with the first detail; nothing is saved here, so
            // subscribers do the actual move.
            var confirmResult = await userPrompts.ConfirmAsync("Do you want to load this item at a different terminal?", AppResources.Global_Confirm, AppResources.Global_Yes, AppResources.Global_No);

            if (confirmResult)
            {
                var loadDetail = _loadDetails.First();
                eventAggregator.GetEvent<MoveLoadItemEvent>().Publish(loadDetail);
            }
        }

        /// <summary>
        /// Returns null when the user cancels, when InventoryLocations was never set (an alert is
        /// shown), or when a NullReferenceException is caught during the lookup.
        /// </summary>
        private async Task<InventoryLocation> SelectInventoryLocation()
        {
            InventoryLocation selectedLocation = null;

            try
            {
                if (_invLocations != null)
                {
                    // Locations are offered by name, and the chosen name is matched back to a
                    // record; with duplicate names the first match wins.
                    var locationName = await userDialogs.ActionSheetAsync(AppResources.LoadDetail_SelectLocationActionSheetTitle, AppResources.Global_Cancel, null, null, _invLocations.Select(i => i.Name).ToArray());

                    if (locationName != AppResources.Global_Cancel)
                        selectedLocation = _invLocations.FirstOrDefault(i => i.Name == locationName);
                }
                else
                    await userDialogs.AlertAsync(AppResources.LoadDetail_NoLocationsForTerminalAlertText, AppResources.LoadDetail_TerminalErrorAlertTitle);
            }
            catch (NullReferenceException)
            { 
                await userDialogs.AlertAsync(AppResources.LoadDetail_CantFindLocationsForTerminalAlertText, AppResources.LoadDetail_TerminalErrorAlertTitle);
            }

            return selectedLocation;
        }

        /// <summary>
        /// Builds the product DTO from the item record of the first detail; returns null when
        /// Details is empty or the item is not in the database.
        /// </summary>
        public ProductDTO ToDto()
        {
            ProductDTO dto = null;

            if (Details.Any())
            {
                var item = database.GetItem(Details.First().ItemRefId);

                if (item != null)
                {
                    dto = new ProductDTO
                    {
                        ItemRefId = item.ItemRefId,
                        ItemId = item.ItemId,
                        ItemGroupName = item.ItemGroupName,
                        ItemSubGroupName = item.ItemSubGroupName,
                        Uom = item.Uom,
                        Description = item.Description
                    };
                }
            }

            return dto;
        }
    }
}
