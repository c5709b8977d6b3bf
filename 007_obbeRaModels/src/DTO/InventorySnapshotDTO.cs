using System;
using System.Collections.Generic;

namespace obbeRa.Models.DTO
{
    /// <summary>
    /// The truck's inventory at an operation of the trip; JSON keys are the member names.
    /// </summary>
    public class InventorySnapshotDTO
    {
        public string operation { get; set; }
        public Guid operationId { get; set; }
        public Guid tripRefId { get; set; }
        public DateTimeOffset inventoryDate { get; set; }
        public List<ProductInventorySnapshotDTO> inventory { get; set; }
    }
}
