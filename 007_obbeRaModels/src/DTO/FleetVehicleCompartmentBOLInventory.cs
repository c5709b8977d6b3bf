using System;
using System.Collections.Generic;

namespace obbeRa.Models.DTO
{
    /// <summary>
    /// The truck's compartment and BOL inventory sent with the end of a trip.
    /// </summary>
    public class FleetVehicleCompartmentBOLInventory
    {
        public List<CompartmentInventoryDTO> Compartments { get; set; }
        public List<BolInventoryDTO> BOLs { get; set; }
    }
}
