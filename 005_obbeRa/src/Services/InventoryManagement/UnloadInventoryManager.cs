/*
 * Records an unload as a transfer with the unload sub-type. The source compartment loses Qty, the
 * target compartment gains it and the BOL loses it, each when given, and then the shared execution
 * stores and audits it.
 */
using obbeRa.Interfaces;
using obbeRa.Models.DataModel;
using obbeRa.Services.Interfaces;

namespace obbeRa.Services.InventoryManagement
{
	public class UnloadInventoryManager : BaseInventoryManager, IInventoryManager
    {
        /// <summary>
        /// Transaction type that the inherited BuildTransaction passes to BuildInvTxn.
        /// </summary>
        static readonly string TXN_TYPE = "transfer";

        public UnloadInventoryManager(IPODHelpers podHelpers, IDeliveryDb db, IAppSettings settings) : base(podHelpers, db, settings)
        {
            _transactionType = TXN_TYPE;
			_transactionSubType = InventoryTxn.TXN_SUB_TYPE_UNLOAD;
        }

		public override void ExecuteTransaction(InventoryTxn transaction, string compartment = null, string toCompartment = null, string bolNumber = null, string targetVehicleCompartment = null)
		{
			// These updates run before the base execution and without a no-item check.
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
