/*
 * Bindable on-hand inventory record for one item at one location. It can be built from a stored
 * row, a transfer object, an inventory item with a calibration number, or a product seeded at zero
 * quantity. The constructors assign backing fields directly, so no change notices fire during
 * construction. The compartment and BOL breakdown lists start empty, and their totals are summed
 * on each read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prism.Mvvm;
using obbeRa.Models.DataModel;
using obbeRa.Models.DTO;

namespace obbeRa.Models.ViewModels
{
    public class InventoryViewModel : BindableBase
    {
        /// <summary>
        /// UI Defaulting
        /// </summary>
        public InventoryViewModel()
        {

        }

        /// <summary>
        /// Builds VM from a DB Object
        /// </summary>
        /// <param name="inventory"></param>
        public InventoryViewModel(Inventory inventory)
        {
            // Only this overload copies the database ID; the others leave it at 0. This overload
            // also does not copy a calibration number.
            _id = inventory.ID;
            _inventoryRefId = inventory.InventoryRefID;
            _inventoryLocationRefId = inventory.InventoryLocationRefID;
            _itemDesc = inventory.ItemDescription;
            _itemId = inventory.ItemID;
            _itemRefId = inventory.ItemRefID;
            _qtyOh = inventory.QtyOH;
            _uom = inventory.Uom;
        }

        /// <summary>
        /// Builds a VM from a DTO
        /// </summary>
        /// <param name="inventory"></param>
        public InventoryViewModel(InventoryDTO inventory)
        {
            _inventoryRefId = inventory.inventoryRefId;
            _inventoryLocationRefId = inventory.inventoryLocationRefId;
            _itemDesc = inventory.itemDescription;
            _itemId = inventory.itemId;
            _itemRefId = inventory.itemRefId;
            _qtyOh = inventory.qtyoh;
            _uom = inventory.uom;
        }

        /// <summary>
        /// Builds a VM from a DB Object
        /// </summary>
        /// <param name="inventory"></param>
        public InventoryViewModel(InventoryItem inventory)
        {
            _inventoryRefId = inventory.InventoryRefID;
            _inventoryLocationRefId = inventory.InventoryLocationRefID;
            _itemDesc = inventory.ItemDescription;
            _itemId = inventory.ItemID;
            _itemRefId = inventory.ItemRefID;
            _qtyOh = inventory.QtyOH;
            _uom = inventory.Uom;
            _calibration = inventory.CalibrationNumber;
        }

        public InventoryViewModel(ProductDTO product, Guid inventoryLocationRefId)
        {
            // A new inventory reference is generated, so each call gives a distinct record for the
            // same product and location, starting at zero on hand.
            _inventoryRefId = Guid.NewGuid();
            _inventoryLocationRefId = inventoryLocationRefId;
            _itemDesc = product.Description;
            _itemId = product.ItemId;
            _itemRefId = product.ItemRefId;
            _qtyOh = 0;
            _uom = product.Uom;
            _calibration = product.CalibrationNumber;
        }

        protected int _id;
        public int ID
        {
            get => _id;
            set => SetProperty(ref _id, value);
        }

        protected Guid _inventoryRefId;
        public Guid InventoryRefID
        {
            get => _inventoryRefId;
            set => SetProperty(ref _inventoryRefId, value);
        }

        protected Guid _itemRefId;
        public Guid ItemRefID
        {
            get => _itemRefId;
            set => SetProperty(ref _itemRefId, value);
        }

        protected string _itemId;
        public string ItemID
        {
            get => _itemId;
            set => SetProperty(ref _itemId, value);
        }

        protected string _itemDesc;
        public string ItemDescription
        {
            get => _itemDesc;
            set => SetProperty(ref _itemDesc, value);
        }

        protected Guid _inventoryLocationRefId;
        public Guid InventoryLocationRefID
        {
            get => _inventoryLocationRefId;
            set => SetProperty(ref _inventoryLocationRefId, value);
        }

        /// <summary>
        /// Quantity on hand is single precision, while the compartment and BOL totals below are
        /// double.
        /// </summary>
        protected float _qtyOh;
        public float QtyOH
        {
            get => _qtyOh;
            set => SetProperty(ref _qtyOh, value);
        }

        protected string _uom;
        public string Uom
        {
            get => _uom;
            set => SetProperty(ref _uom, value);
        }

        protected string _calibration;
        public string CalibrationNumber
        {
            get => _calibration;
            set => SetProperty(ref _calibration, value);
        }

        protected bool _isCompartmentBolMatch;
        public bool IsCompartmentBolMatch
        {
            get => _isCompartmentBolMatch;
            set => SetProperty(ref _isCompartmentBolMatch, value);
        }

        /// <summary>
        /// Starts as an empty list, so the total reads 0 rather than throwing. Assigning null
        /// through the setter makes TotalCompartmentInventory throw.
        /// </summary>
        protected List<CompartmentInventory> _compartmentInventory = new List<CompartmentInventory>();
        public List<CompartmentInventory> CompartmentInventory
        {
            get => _compartmentInventory;
            set => SetProperty(ref _compartmentInventory, value);
        }

        /// <summary>
        /// Summed on every read. For example, entries of 300 and 200 give 500. No change notice is
        /// raised for it when entries change.
        /// </summary>
        public double TotalCompartmentInventory => _compartmentInventory.Sum(i => i.Quantity);

        protected List<BolInventory> _bolInventory = new List<BolInventory>();
        public List<BolInventory> BolInventory
        {
            get => _bolInventory;
            set => SetProperty(ref _bolInventory, value);
        }

        /// <summary>
        /// Same as the compartment total, summed over the BOL entries.
        /// </summary>
        public double TotalBolInventory => _bolInventory.Sum(i => i.Quantity);
    }
}
