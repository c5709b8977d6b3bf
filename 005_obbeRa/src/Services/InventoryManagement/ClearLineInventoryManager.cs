/*
 * Records a cleared line as a transfer: for a real item it moves Qty out of the source compartment
 * and into the target compartment, then runs the shared execution.
 */
using obbeRa.Interfaces;
using obbeRa.Models.DataModel;
using obbeRa.Services.Interfaces;

namespace obbeRa.Services.InventoryManagement
{
	public class ClearLineInventoryManager : BaseInventoryManager, IInventoryManager
	{
		public ClearLineInventoryManager(IPODHelpers podHelper, IDeliveryDb db, IAppSettings appSettings) : base(podHelper, db, appSettings)
		{
			_transactionType = InventoryTxn.TXN_TYPE_TRANSFER;
			_transactionSubType = InventoryTxn.TXN_SUB_TYPE_CLEARED;
        }

		public override void ExecuteTransaction(InventoryTxn transaction, string compartment = null, string toCompartment = null, string bolNumber = null, string targetVehicleCompartment = null )
		{
			// The no-item marker skips both compartment updates, but the transaction is still
			// processed and audited. For example, Qty 40 from compartment A to B changes A by -40
			// and B by +40.
			if (transaction.ItemRefID != AppConstants.g_NO_ITEM_ITEMREFID)
			{
				if (compartment != null)
				{
					_podHelpers.UpdateCompartmentInventory(transaction.ItemRefID, compartment, transaction.Qty * -1);
				}

				if (toCompartment != null)
				{
					_podHelpers.UpdateCompartmentInventory(transaction.ItemRefID, toCompartment, transaction.Qty);
				}
			}

			base.ExecuteTransaction(transaction, compartment, toCompartment, bolNumber);
		}
	}
}
