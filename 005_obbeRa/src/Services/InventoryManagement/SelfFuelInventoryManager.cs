/*
 * Records self-fueling as an issue. Before shared execution it lowers the source compartment and
 * the BOL by Qty when they are given; toCompartment only reaches the audit text and adds to no
 * compartment.
 */
using obbeRa.Interfaces;
using obbeRa.Models.DataModel;
using obbeRa.Services.Interfaces;

namespace obbeRa.Services.InventoryManagement
{
    public class SelfFuelInventoryManager : BaseInventoryManager, IInventoryManager
	{
        public SelfFuelInventoryManager(IPODHelpers podHelper, IDeliveryDb db, IAppSettings settings) : base(podHelper, db, settings)
		{
			_transactionType = InventoryTxn.TXN_TYPE_ISSUE;
			_transactionSubType = InventoryTxn.TXN_SUB_TYPE_SELF_FUEL;
        }

        public override void ExecuteTransaction(InventoryTxn transaction, string compartment = null, string toCompartment = null, string bolNumber = null, string targetVehicleCompartment = null)
        {
			// For example, Qty 60 from a compartment with a BOL set takes 60 from each.
			if (compartment != null)
            {
                _podHelpers.UpdateCompartmentInventory(transaction.ItemRefID, compartment, transaction.Qty * -1);
            }

			if (bolNumber != null)
            {
                _podHelpers.UpdateBolInventory(transaction.ItemRefID, bolNumber, transaction.Qty * -1);
            }

			base.ExecuteTransaction(transaction, compartment, toCompartment, bolNumber);
		}
    }
}
