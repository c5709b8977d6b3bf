/*
 * Defines stock on hand for one item at one inventory location, stored in SQLite and built from an
 * InventoryDTO, together with a fixed set of named inventory operations. Two static lists expose
 * subsets of those operations. InventoryItem extends the record with bulk and calibration data.
 */
using System;
using System.Collections.Generic;
using obbeRa.Models.DTO;
using obbeRa.Models.ViewModels;
using SQLite.Net.Attributes;

namespace obbeRa.Models.DataModel
{
    public class Inventory
    {
        #region Predefined Inventory Operations

        /// <summary>
        /// Shared static instances, so code can compare an operation by reference against these
        /// fields.
        /// </summary>
        public static readonly InventoryOperation INV_OP_CLEAR =
            new InventoryOperation("Clear Line", true, true,
                "Flush the contents of the hose back into a compartment on the truck or trailer.");

        public static readonly InventoryOperation INV_OP_FLUSH =
            new InventoryOperation("Flush to Waste", true, true,
                "Flush the contents of the hose to a waste tank at the customer or your depot.");

        public static readonly InventoryOperation INV_OP_PUMPOUT =
            new InventoryOperation("Pump Out", true, true,
                "Return to stock for metered bulk products.");

        public static readonly InventoryOperation INV_OP_SELF_FUEL =
            new InventoryOperation("Self Fuel", true, true,
                "Self fueling from your on-board inventory.");

        public static readonly InventoryOperation INV_OP_UNLOAD =
            new InventoryOperation("Unload", false, false,
                "Return to stock for packaged goods.");

        public static readonly InventoryOperation INV_OP_BULK_UNLOAD =
            new InventoryOperation("Bulk Unload", true, false,
                "Return to stock for non-metered bulk products.");

        /// <summary>
        /// Offload has an empty description, and neither it nor Pump From Drum appears in either
        /// list below.
        /// </summary>
        public static readonly InventoryOperation INV_OP_OFFLOAD =
            new InventoryOperation("Offload", false, true, "");

        public static readonly InventoryOperation INV_OP_PFD =
            new InventoryOperation("Pump From Drum", false, true,
                "Pump bulk product from a drum into a customer tank.");

        #endregion Predefined Inventory Operations

        /// <summary>
        /// A new list is built on each read, so a caller can change the list it gets without
        /// affecting other callers; the operation objects inside are still the shared instances.
        /// </summary>
        public static List<InventoryOperation> Operations
        {
            get
            {
                return new List<InventoryOperation>
                {
                    INV_OP_CLEAR,
                    INV_OP_FLUSH,
                    INV_OP_PUMPOUT,
                    INV_OP_SELF_FUEL,
                    INV_OP_UNLOAD,
                    INV_OP_BULK_UNLOAD
                };
            }
        }

        /// <summary>
        /// A three-item subset of Operations: Pump Out, Unload and Bulk Unload.
        /// </summary>
        public static List<InventoryOperation> PostTripOperations
        {
            get
            {
                return new List<InventoryOperation>
                {
                    INV_OP_PUMPOUT,
                    INV_OP_UNLOAD,
                    INV_OP_BULK_UNLOAD
                };
            }
        }

        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }

        public Guid InventoryRefID { get; set; }
        public Guid ItemRefID { get; set; }
        public string ItemID { get; set; }
        public string ItemDescription { get; set; }
        public Guid InventoryLocationRefID { get; set; }
        public float QtyOH { get; set; }
        public string Uom { get; set; }
        public string ItemGroup { get; set; }
        public string ItemSubGroup { get; set; }

        /// <summary>
        /// Gives a locally created record its own reference Guid; ID keeps its default of 0.
        /// </summary>
        public Inventory()
        {
            InventoryRefID = Guid.NewGuid();
        }

        /// <summary>
        /// Copies every DTO field, including the server's reference Guid, and leaves ID at its
        /// default. It does not chain to the parameterless constructor, so no new Guid is made
        /// here.
        /// </summary>
        public Inventory(InventoryDTO inventoryDto)
        {
            InventoryLocationRefID = inventoryDto.inventoryLocationRefId;
            InventoryRefID = inventoryDto.inventoryRefId;
            ItemID = inventoryDto.itemId;
            ItemDescription = inventoryDto.itemDescription;
            ItemRefID = inventoryDto.itemRefId;
            QtyOH = inventoryDto.qtyoh;
            Uom = inventoryDto.uom;
            ItemGroup = inventoryDto.itemGroup;
            ItemSubGroup = inventoryDto.itemSubGroup;
        }

        public override string ToString()
        {
            // Builds text such as "Diesel 12.3" for a QtyOH of 12.34, because F1 keeps one decimal
            // place.
            var name = ItemDescription + " " + QtyOH.ToString("F1");
            // The unit is added only when one is set, so "Diesel 12.3 gal" has a unit and "Diesel
            // 12.3" does not.
            if (!String.IsNullOrEmpty(Uom))
                name += " " + Uom;

            return name;
        }
    }

    /// <summary>
    /// Its parameterless constructor runs the base one implicitly, so each new InventoryItem also
    /// gets a fresh InventoryRefID.
    /// </summary>
    public class InventoryItem : Inventory
    {
        public InventoryItem()
        {

        }
        public bool IsBulk { get; set; }
        public string CalibrationNumber { get; set; }
    }
}
