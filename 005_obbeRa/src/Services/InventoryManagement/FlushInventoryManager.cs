/*
 * Records a flush: for a real item, execution takes Qty out of the source compartment and the BOL
 * before shared processing, and building picks the transaction type from the destination.
 */
using obbeRa.Interfaces;
using obbeRa.Models.DataModel;
using obbeRa.Services.Interfaces;
using System;

namespace obbeRa.Services.InventoryManagement
{
	public class FlushInventoryManager : BaseInventoryManager, IInventoryManager
	{
		public FlushInventoryManager(IPODHelpers podHelpers, IDeliveryDb db, IAppSettings settings) : base(podHelpers, db, settings)
		{
			_transactionSubType = InventoryTxn.TXN_SUB_TYPE_FLUSHED;
			_transactionType = InventoryTxn.TXN_TYPE_TRANSFER;
		}

		public override void ExecuteTransaction(InventoryTxn transaction, string compartment = null, string toCompartment = null, string bolNumber = null, string targetVehicleCompartment = null)
		{
			if (transaction.ItemRefID != AppConstants.g_NO_ITEM_ITEMREFID)
			{
				if (compartment != null)
				{
					_podHelpers.UpdateCompartmentInventory(transaction.ItemRefID, compartment, transaction.Qty * -1);
				}

				// Flushed product also leaves the BOL balance, so the BOL is lowered by Qty in the
				// same way as the compartment.
				if (bolNumber != null)
				{
					_podHelpers.UpdateBolInventory(transaction.ItemRefID, bolNumber, transaction.Qty * -1);
				}
			}

			base.ExecuteTransaction(transaction, compartment, toCompartment, bolNumber);
		}

		/// <summary>
		/// toLocRefId must have a value. The customer waste tank destination turns the transaction
		/// into an issue with no destination, and any other destination stays a transfer. The type
		/// field is reset on every call, so one instance can build both kinds.
		/// </summary>
		public override InventoryTxn BuildTransaction(Guid? itemRefId, Guid? fromLocRefId, Guid? toLocRefId, double qty, string refNo, double? altQty, Guid? assocObjRefId, string extraData,
		    int? meterNumber, double? startTotalizer, double? stopTotalizer, string fromCompartment = null, string toCompartment = null)
		{
			if (toLocRefId.Value == AppConstants.g_CUST_WASTE_TANK_INV_LOC)
			{
				_transactionType = InventoryTxn.TXN_TYPE_ISSUE;
				toLocRefId = null;
			}
			else
			{
				_transactionType = InventoryTxn.TXN_TYPE_TRANSFER;
			}

			return base.BuildTransaction(itemRefId, fromLocRefId, toLocRefId, qty, refNo, altQty, assocObjRefId, extraData, meterNumber, startTotalizer, stopTotalizer, fromCompartment, toCompartment);
		}
	}
}
