/*
 * Records a pump-out as a transfer. Before shared execution it takes Qty from the source
 * compartment, adds it to the target compartment and subtracts it from the BOL, each only when
 * that argument is given.
 */
using obbeRa.Interfaces;
using obbeRa.Models.DataModel;
using obbeRa.Services.Interfaces;

namespace obbeRa.Services.InventoryManagement
{
    public class PumpoutInventoryManager : BaseInventoryManager, IInventoryManager
	{
        public PumpoutInventoryManager(IPODHelpers podHelpers, IDeliveryDb db, IAppSettings settings) : base(podHelpers, db, settings)
		{
            _transactionType = InventoryTxn.TXN_TYPE_TRANSFER;
            _transactionSubType = InventoryTxn.TXN_SUB_TYPE_PUMPEDOUT;
        }

        public override void ExecuteTransaction(InventoryTxn transaction, string compartment = null, string toCompartment = null, string bolNumber = null, string targetVehicleCompartment = null)
		{
			// There is no no-item check here, so the updates run for whatever item the transaction
			// carries. For example, Qty 500 with a BOL set lowers that BOL balance by 500.
			if (compartment != null)
			{
				_podHelpers.UpdateCompartmentInventory(transaction.ItemRefID, compartment, transaction.Qty * -1);
			}

			if (toCompartment != null)
			{
				_podHelpers.UpdateCompartmentInventory(transaction.ItemRefID, toCompartment, transaction.Qty);
			}

			if (bolNumber != null)
			{
				_podHelpers.UpdateBolInventory(transaction.ItemRefID, bolNumber, transaction.Qty * -1);
			}

			base.ExecuteTransaction(transaction, compartment, toCompartment, bolNumber, targetVehicleCompartment);
		}
	}
}
