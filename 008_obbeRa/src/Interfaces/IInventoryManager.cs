using System;
using obbeRa.Models.DataModel;

namespace obbeRa.Interfaces
{
    /// <summary>
    /// One inventory operation (Unload, Pump Out, Clear Line...); registered by operation name.
    /// </summary>
    public interface IInventoryManager
    {
        InventoryTxn BuildTransaction(Guid? itemRefId, Guid? fromLocRefId, Guid? toLocRefId, double qty, string refNo, double? altQty, Guid? assocObjRefId, string extraData,
            int? metercount = null, double? startTotalizer = null, double? stopTotalizer = null, string fromCompartment = null, string toCompartment = null);

        void ExecuteTransaction(InventoryTxn transaction, string compartment = null, string toCompartment = null, string bolNumber = null, string targetVehicleCompartment = null);
    }
}
