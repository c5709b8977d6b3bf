/*
 * Extends the inventory transaction record with text fields for unit of measure, item description,
 * and source and destination locations.
 */
using Humanizer;
using SQLite.Net.Attributes;
using obbeRa.Models.Resources;

namespace obbeRa.Models
{
    public class ReconRptInventoryTxn : DataModel.InventoryTxn
    {
        public ReconRptInventoryTxn() : base()
        {
        }

        public string UOM { get; set; }
        public string ItemDescription { get; set; }
        public string ToLocation { get; set; }
        public string FromLocation { get; set; }
    }
}
