/*
 * Records pumping from a drum as an issue. Building always drops the destination, so the
 * transaction has only a source location, and execution is the shared one with no compartment or
 * BOL updates.
 */
using obbeRa.Interfaces;
using obbeRa.Models.DataModel;
using obbeRa.Services.Interfaces;
using System;

namespace obbeRa.Services.InventoryManagement
{
    public class PumpFromDrumInventoryManager : BaseInventoryManager, IInventoryManager
    {
		public PumpFromDrumInventoryManager(IPODHelpers podHelper, IDeliveryDb db, IAppSettings settings) : base(podHelper, db, settings)
        {
            _transactionType = InventoryTxn.TXN_TYPE_ISSUE;
            _transactionSubType = InventoryTxn.TXN_SUB_TYPE_PUMP_FROM_DRUM;
        }

        /// <summary>
        /// itemRefId must have a value; toLocRefId is accepted to match the shared signature but is
        /// not used.
        /// </summary>
        public override InventoryTxn BuildTransaction(Guid? itemRefId, Guid? fromLocRefId, Guid? toLocRefId, double qty, string refNo, double? altQty,
	        Guid? assocObjRefId, string extraData, int? meterNumber, double? startTotalizer, double? stopTotalizer, string fromCompartment = null, string toCompartment = null)
        {
            return _podHelpers.BuildInvTxn(_transactionType, itemRefId.Value, fromLocRefId, null, qty, refNo, altQty, assocObjRefId, _transactionSubType,
				extraData, meterNumber, startTotalizer, stopTotalizer, fromCompartment, toCompartment);
        }
    }
}
