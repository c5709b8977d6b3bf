/*
 * Stored load line, linked to its load by LoadRefId. It holds the planned quantity, optional
 * loaded quantities, supplier and BOL data, and three compartment fields. The JsonIgnore members
 * derive fallback values and the IFormsObjectContext identity, and they are left out of JSON.
 */
using System;
using Newtonsoft.Json;
using SQLite.Net.Attributes;

namespace obbeRa.Models.DataModel
{
    /// <summary>
    /// One product line of a load: what is to be loaded and what was loaded, by BOL and
    /// compartment.
    /// </summary>
    public class LoadDetail : Interfaces.IFormsObjectContext
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        [Indexed]
        public Guid LoadRefId { get; set; }
        public Guid DetailRefId { get; set; }
        public Guid ItemRefId { get; set; }
        public string ItemId { get; set; }
        public string ItemDesc { get; set; }
        public string Uom { get; set; }
        public double PcsToQtyMultiplier { get; set; }
        public double QtyToLoad { get; set; }
        public double? QuantityLoaded { get; set; }
        public double? GrossQtyLoaded { get; set; }
        public double? NetQtyLoaded { get; set; }
        public string BolNumber { get; set; }
        public Guid? SupplierRefId { get; set; }
        public string SupplierID { get; set; }
        public string SupplierName { get; set; }
        public string Compartment { get; set; }
        public string MobileCompartment { get; set; }
        public string ServerCompartment { get; set; }
        public Guid? InventoryLocationRefId { get; set; }
        public bool IsBlendIngredient { get; set; }

        /// <summary>
        /// Gross loaded quantity, falling back to QuantityLoaded; it is null only when both are
        /// null.
        /// </summary>
        [JsonIgnore]
        public double? ResolvedGrossQuantity => GrossQtyLoaded ?? QuantityLoaded;

        /// <summary>
        /// Net falls back through gross to QuantityLoaded. For example, with NetQtyLoaded and
        /// GrossQtyLoaded null and QuantityLoaded 500, this gives 500.
        /// </summary>
        [JsonIgnore]
        public double? ResolvedNetQuantity => NetQtyLoaded ?? ResolvedGrossQuantity;

        /// <summary>
        /// MobileCompartment and ServerCompartment each fall back to Compartment only when null; an
        /// empty string does not fall back.
        /// </summary>
        [JsonIgnore]
        public string ResolvedMobileCompartment => MobileCompartment ?? Compartment;

        [JsonIgnore]
        public string ResolvedServerCompartment => ServerCompartment ?? Compartment;

        /// <summary>
        /// The IFormsObjectContext identity is DetailRefId, not the table ID, and ObjectId below is
        /// ItemId.
        /// </summary>
        [JsonIgnore]
        public Guid ObjectRefId => DetailRefId;

        [JsonIgnore]
        string Interfaces.IFormsObjectContext.AssociatedObjectType => nameof(LoadDetail);

        [JsonIgnore]
        public string ObjectId => ItemId;
    }
}
