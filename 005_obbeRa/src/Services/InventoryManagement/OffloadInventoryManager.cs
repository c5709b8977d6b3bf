/*
 * Records an offload as a pumped-out transfer and checks the inputs before building. The item and
 * both locations must be set, the quantity must not be negative, and stock of that item must exist
 * at the source. A quantity within 0.5% of the stock on hand is rounded to the full amount. Any
 * other difference is rejected unless a meter connection is supported.
 */
using obbeRa.Interfaces;
using obbeRa.Models.DataModel;
using obbeRa.Resources;
using obbeRa.Services.Interfaces;
using System;
using System.Linq;

namespace obbeRa.Services.InventoryManagement
{
	public class OffloadInventoryManager : BaseInventoryManager, IInventoryManager
	{
	    private readonly IMeterHelpers meterHelpers;
	    public OffloadInventoryManager(IPODHelpers podHelpers, IDeliveryDb db, IAppSettings settings,
	        IMeterHelpers meterHelpers) : base(podHelpers, db, settings)
		{
		    this.meterHelpers = meterHelpers;
            _transactionType = InventoryTxn.TXN_TYPE_TRANSFER;
			_transactionSubType = InventoryTxn.TXN_SUB_TYPE_PUMPEDOUT;
		}

		public override InventoryTxn BuildTransaction(Guid? itemRefId, Guid? fromLocRefId, Guid? toLocRefId, double qty, string refNo, double? altQty, Guid? assocObjRefId, string extraData, int? meterNumber = null, double? startTotalizer = null, double? stopTotalizer = null, string fromCompartment = null, string toCompartment = null)
		{
			ValidateTxnParameters(itemRefId, fromLocRefId, toLocRefId, assocObjRefId, ref qty);
			return _podHelpers.BuildInvTxn(_transactionType, itemRefId.Value, fromLocRefId, toLocRefId, qty, refNo, altQty, assocObjRefId, _transactionSubType, extraData, meterNumber, startTotalizer, stopTotalizer, fromCompartment, toCompartment);
        }

		/// <summary>
		/// qty is passed by ref, so rounding to the on-hand amount carries into the built
		/// transaction.
		/// </summary>
		protected void ValidateTxnParameters(Guid? itemRefId, Guid? fromLocRefId, Guid? toLocRefId, Guid? assocObjRefId, ref double qty)
		{
			if (itemRefId == null)
			{
				throw new InvManagementParameterException(AppResources.OffloadInvMgr_Validation_Product, nameof(itemRefId));
			}
			if (fromLocRefId == null)
			{
				throw new InvManagementParameterException(AppResources.OffloadInvMgr_Validation_FromLocation, nameof(fromLocRefId));
			}
			if (toLocRefId == null)
			{
				throw new InvManagementParameterException(AppResources.OffloadInvMgr_Validation_ToLocation, nameof(toLocRefId));
			}
			if (qty < 0)
			{
				throw new InvManagementParameterException(AppResources.OffloadInvMgr_Validation_NoQty, nameof(qty));
			}

			// compute the current quantity pumped, based on qty passed, and make sure its not over max
			var inv = _db.GetCurrentInventory().FirstOrDefault(i => i.InventoryLocationRefID == fromLocRefId.Value && i.ItemRefID == itemRefId.Value);

			if (inv == null)
			{
				throw new InvManagementParameterException(AppResources.OffloadInvMgr_Validation_NoInventory, "");
			}

		    // Relative difference from the stock on hand. With 1000 on hand, 996 gives 0.004 and
		    // becomes 1000, while 990 gives 0.01 and stays 990. Zero on hand with zero qty gives
		    // 0/0, which is NaN and counts as an exact match.
		    double pct = Math.Abs(qty - inv.QtyOH) / inv.QtyOH;
		    if (Double.IsNaN(pct))
		    {
		        pct = 0;
		    }

            // if we're within .5% of the total, then just make it whole
		    if (pct < 0.005)
		    {
		        qty = inv.QtyOH;
		    }
            
			// Without meter support, any remaining difference, above or below the stock, throws.
			// With meter support, partial or larger quantities pass unchanged.
			if ((Math.Abs(qty - inv.QtyOH) > 0) && !meterHelpers.IsMeterConnectionSupported())
			{
				throw new InvManagementParameterException(String.Format(AppResources.OffloadInvMgr_Validation_MaxQtyExceeded, inv.QtyOH), "qty");
			}
		}
	}
}
