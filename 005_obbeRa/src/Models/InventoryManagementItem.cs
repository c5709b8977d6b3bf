/*
 * Display model for an inventory item, either copied from an Inventory record or filled in
 * directly.
 */
using obbeRa.Models.DataModel;
using System;

namespace obbeRa.Models
{
    public class InventoryManagementItem
    {
        public InventoryManagementItem()
        {

        }
        /// <summary>
        /// Copies seven fields from inv; Calibration is not copied and stays null.
        /// </summary>
        public InventoryManagementItem(Inventory inv)
        {
            ItemRefID = inv.ItemRefID;
            ItemID = inv.ItemID;
            ItemDescription = inv.ItemDescription;
            QtyOH = inv.QtyOH;
            Uom = inv.Uom;
            ItemGroup = inv.ItemGroup;
            ItemSubGroup = inv.ItemSubGroup;
        }

        public Guid ItemRefID { get; set; }

        public string ItemID { get; set; }

        public string ItemDescription { get; set; }

        public float QtyOH { get; set; }

        public string Uom { get; set; }

        public string Calibration { get; set; }

        public string ItemGroup { get; set; }

        public string ItemSubGroup { get; set; }

        /// <summary>
        /// Writes the description, then the quantity to one decimal in the current culture, then
        /// the unit if present. "Propane", 5 and "GAL" give "Propane 5.0 GAL"; with no unit the
        /// result is "Propane 5.0".
        /// </summary>
        public override string ToString()
        {
            var str = String.Format("{0} {1:F1}", ItemDescription, QtyOH);
            if (!String.IsNullOrEmpty(Uom))
            {
                str += " " + Uom;
            }
            return str;
        }
    }
}
