using System;
using System.Collections.Generic;

namespace obbeRa.Models.DTO
{
    /// <summary>
    /// What the server says is on a truck before the trip.
    /// </summary>
    public class PretripInventoryDTO
    {
        public List<InventoryDTO> Inventory { get; set; } = new List<InventoryDTO>();
        public List<CompartmentInventoryDTO> Compartments { get; set; } = new List<CompartmentInventoryDTO>();
        public List<BolInventoryDTO> BOLs { get; set; } = new List<BolInventoryDTO>();
        public List<ProductDTO> PriorCargoItems { get; set; } = new List<ProductDTO>();
    }
}
