using System;

namespace obbeRa.Models.DTO
{
    /// <summary>
    /// One product line of an InventorySnapshotDTO: item identity, compartment, quantity and an
    /// onTrip flag.
    /// </summary>
    public class ProductInventorySnapshotDTO
    {
        public Guid itemRefId { get; set; }
        public string itemId { get; set; }
        public string description { get; set; }
        public string compartment { get; set; }
        public double quantity { get; set; }
        public bool onTrip { get; set; }
    }
}
