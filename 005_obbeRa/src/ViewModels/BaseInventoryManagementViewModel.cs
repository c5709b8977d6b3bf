/*
 * Holds the shared state of an inventory movement screen: where product leaves from, where it
 * goes, which item is moved, its quantities and the kind of inventory work being done. Each
 * property stores into a protected backing field through SetProperty, so bound views are notified
 * of changes, and derived view models can read or fill those fields. The only logic is in
 * InventoryWorkType, whose change also picks the page title, so derived classes get the right
 * title just by setting the work type.
 */
using System;
using obbeRa.Models.DataModel;
using System.Collections.ObjectModel;
using obbeRa.Services.Interfaces;
using Xamarin.Forms;
using Acr.UserDialogs;
using obbeRa.Resources;

namespace obbeRa.ViewModels
{ 
    public abstract class BaseInventoryManagementViewModel : ViewModelBase
    {
        #region Members

        /// <summary>
        /// Writing these protected fields directly skips change notification; go through the
        /// properties when a bound view must refresh.
        /// </summary>
        protected InventoryLocation _destinationInvLocation;
        protected InventoryLocation _sourceInvLocation;
        protected Guid? _itemRefId;
        protected string _itemId;
        protected string _itemDesc;
        protected Guid? _assocObjectRefId;
        protected Trip _trip;

        protected string _invWorkType;
        /// <summary>
        /// Starting and ending quantities are float while the change is a nullable decimal; nothing
        /// in this class derives ChangedQty from the other two, so each is set on its own.
        /// </summary>
        protected float _startingQty;
        protected float _endingQty;
        protected decimal? _changedQty;

        protected string _pageTitle;

        protected bool _productHasFlowed;

        protected ObservableCollection<InventoryLocation> _destinationLocations;
        protected ObservableCollection<InventoryLocation> _sourceLocations;
        protected readonly IPODHelpers podHelpers;
        protected readonly IUserDialogs userDialogs;

        #endregion

        #region Contructor

        /// <summary>
        /// Only stores the two services for derived classes; the base class itself never calls
        /// them.
        /// </summary>
        protected BaseInventoryManagementViewModel(IPODHelpers podHelpers, IUserDialogs userDialogs)
        {
            this.podHelpers = podHelpers;
            this.userDialogs = userDialogs;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The inventory location that the product is going to
        /// Populated if product is being loaded or inventory is being added
        /// </summary>
        public InventoryLocation DestinationInvLocation
        {
            get => _destinationInvLocation;
            set => SetProperty(ref _destinationInvLocation, value);
        }

        /// <summary>
        /// The inventory location that the product is coming from
        /// Populated if when product is being offloaded or inventory is being subtracted
        /// </summary>
        public InventoryLocation SourceInvLocation
        {
            get => _sourceInvLocation;
            set => SetProperty(ref _sourceInvLocation, value);
        }

        /// <summary>
        /// refId of associated object (bol, load schedule, inventory location, etc)
        /// </summary>
        public Guid? AssociatedObjectRefId
        {
            get => _assocObjectRefId;
            set => SetProperty(ref _assocObjectRefId, value);
        }

        public Trip Trip
        {
            get => _trip;
            set => SetProperty(ref _trip, value);
        }

        public Guid? ItemRefId
        {
            get => _itemRefId;
            set => SetProperty(ref _itemRefId, value);
        }

        // ProductCode is a poorly named property that actually holds the item id/item code
        public string ProductCode
        {
            get => _itemId;
            set => SetProperty(ref _itemId, value);
        }

        public string ItemDesc
        {
            get => _itemDesc;
            set => SetProperty(ref _itemDesc, value);
        }

        public string PageTitle
        {
            get => _pageTitle;
            set => SetProperty(ref _pageTitle, value);
        }

        public virtual string InventoryWorkType
        {
            get => _invWorkType;
            // The callback runs only when SetProperty stores a new value, so assigning the same
            // work type again leaves a separately set PageTitle alone.
            set => SetProperty(ref _invWorkType, value, () =>
            {
                // Only an exact match with the PFD operation name gives the PFD title; any other
                // value, including null or a differently cased name, gets the offload title.
                if (_invWorkType == Inventory.INV_OP_PFD.OperationName)
                {
                    // Set through the property so the title change is announced to the view.
                    PageTitle = AppResources.Offload_PfdPageTitle;
                }
                else
                {
                    PageTitle = AppResources.Offload_OffloadPageTitle;
                }
            });
        }

        public float StartingQty
        {
            get => _startingQty;
            set => SetProperty(ref _startingQty, value);
        }

        public float EndingQty
        {
            get => _endingQty;
            set => SetProperty(ref _endingQty, value);
        }

        public decimal? ChangedQty
        {
            get => _changedQty;
            set => SetProperty(ref _changedQty, value);
        }

        public bool ProductHasFlowed
        {
            get => _productHasFlowed;
            set => SetProperty(ref _productHasFlowed, value);
        }

        /// <summary>
        /// Replacing the whole collection notifies through SetProperty; adding items to the
        /// existing ObservableCollection notifies through the collection itself instead.
        /// </summary>
        public ObservableCollection<InventoryLocation> DestinationLocations
        {
            get => _destinationLocations;
            set => SetProperty(ref _destinationLocations, value);
        }

        public ObservableCollection<InventoryLocation> SourceLocations
        {
            get => _sourceLocations;
            set => SetProperty(ref _sourceLocations, value);
        }

        #endregion
    }
}
