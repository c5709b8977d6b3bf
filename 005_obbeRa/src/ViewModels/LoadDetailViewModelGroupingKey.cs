/*
 * Holds an item id, optional supplier and location ids, and two text codes together as one value.
 */
using System;

namespace obbeRa.ViewModels
{
    public class LoadDetailViewModelGroupingKey
    {
        public Guid ItemRefId { get; set; }
        /// <summary>
        /// Nullable, unlike ItemRefId, so a key can carry no supplier.
        /// </summary>
        public Guid? SupplierRefId { get; set; }
        public Guid? InventoryLocationRefId { get; set; }
        public string BolNumber { get; set; }
        public string CompartmentId { get; set; }
    }
}
