/*
 * Shared base for inventory operations. Each subclass constructor fixes a transaction type and
 * sub-type, BuildTransaction turns caller values into an InventoryTxn through the POD helpers, and
 * ExecuteTransaction stores it. Execution fills an unset quantity from totalizer readings,
 * processes the transaction, writes an audit line and queues an inventory snapshot for the trip.
 * When stock moves to a different location in the truck-to-truck category, it also queues a
 * transfer message for the receiving truck. Subclass overrides change compartment and BOL balances
 * first, then call this execution.
 */
using obbeRa.Interfaces;
using obbeRa.Models.DataModel;
using obbeRa.Services.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace obbeRa.Services.InventoryManagement
{
	public abstract class BaseInventoryManager
	{
		protected readonly IPODHelpers _podHelpers;
		protected readonly IDeliveryDb _db;

		/// <summary>
		/// Set by each subclass constructor. BuildTransaction passes the type to BuildInvTxn, and
		/// the audit line starts with the sub-type.
		/// </summary>
		protected string _transactionType;
		protected string _transactionSubType;
	    protected readonly IAppSettings appSettings;

	    public BaseInventoryManager(IPODHelpers podHelpers, IDeliveryDb db, IAppSettings appSettings)
		{
		    this.appSettings = appSettings;
			_podHelpers = podHelpers;
			_db = db;
		}

		public virtual void ExecuteTransaction(InventoryTxn transaction, string compartment = null, string toCompartment = null, string bolNumber = null,string targetVehicleCompartment=null)
		{
			// compute the quantity transferred if not set
			if (transaction.Qty == -1d)
			{
				// Both readings must be present. For example, start 1200 and stop 1450 give Qty
				// 250, while a missing reading leaves the -1 marker in place.
				if (transaction.StartTotalizer != null)
				{
					if (transaction.StopTotalizer != null)
					{
						transaction.Qty = (double)transaction.StopTotalizer - (double)transaction.StartTotalizer;
					}
				}
			}

			List<InventoryTxn> txns = new List<InventoryTxn>() { transaction };
			_db.ProcessInventoryTransactions(txns, true);

			// The audit entry is tied to the current trip reference and uses the compartment and
			// BOL arguments only for its text.
			_db.CreateAuditRecord(BuildAuditMessage(transaction, compartment, toCompartment, bolNumber), AppConstants.g_AUDITTYPE_INVENTORY_OPERATION, obbeRa.Models.DataModel.Audit.LogLevel.Info, appSettings.TripRefId, "Trip");

			_podHelpers.EnqueueInventorySnapshot("INVENTORY", appSettings.TripRefId);

            #region T2T
            //Checking if current truck (sender) needs to send this transaction to receiver

            if(transaction.FromLocRefID != null && transaction.ToLocRefID != null)
            {
                // Truck-to-truck handling runs only when both locations are set and differ, so a
                // move within one location sends nothing.
                if(!transaction.FromLocRefID.Equals(transaction.ToLocRefID))
                {
                    InventoryLocation fromLocation = _db.GetTable<InventoryLocation>(l => l.InventoryLocationRefId == transaction.FromLocRefID.Value).SingleOrDefault();
                    InventoryLocation transferToLocation = _db.GetTable<InventoryLocation>(l => l.InventoryLocationRefId == transaction.ToLocRefID).SingleOrDefault(); //Receiver's inv loc

                    if (transferToLocation.CategoryLookupRefId != null)
                    {
                        Lookup transferToCategory = _db.GetTable<Lookup>(l => l.LookupRefId == transferToLocation.CategoryLookupRefId).SingleOrDefault();
                        // The receiving truck is found by matching an asset ID to the destination
                        // location's name, ignoring case; FirstOrDefault takes the first of
                        // several matches.
                        OrgAsset receiverTruckOrgAsset = _db.GetTable<OrgAsset>(a => a.AssetID.ToLower() == transferToLocation.Name.ToLower()).FirstOrDefault();
                        OrgAsset senderTruckOrgAsset = _db.GetTable<OrgAsset>(a => a.AssetRefId == fromLocation.AssociatedObjectRefId).SingleOrDefault(); //Sender's org asset

                        // A message is queued only when the destination category is T2T, the
                        // receiving asset exists and a location for that asset is found; a missing
                        // sender asset is sent as an empty name.
                        if ((transferToCategory?.DataValue??"") == "T2T")
                        {
                            if (receiverTruckOrgAsset != null)
                            {
                                //Fetch receiver's TIL
                                Guid? receiverTruckInventoryLocationRefId = _db.GetInventoryLocationRefIdForAssociatedObject(receiverTruckOrgAsset.AssetRefId);
                                if (receiverTruckInventoryLocationRefId != null)
                                {
                                    //Build & enqueue t2t message
                                    _podHelpers.CreateTruckToTruckTransferMessage(transferToLocation.InventoryLocationRefId, receiverTruckInventoryLocationRefId.Value, receiverTruckOrgAsset.AssetRefId, senderTruckOrgAsset?.AssetID ?? "", transaction.ItemRefID, transaction.Qty, bolNumber,targetVehicleCompartment);
                                }
                            }
                        }
                    }
                }
            }

            #endregion
        }

	    /// <summary>
	    /// Builds a semicolon-separated audit line that starts with the sub-type. Missing
	    /// locations, compartments or BOL print as N/A, and Qty has two decimals, so 250 prints as
	    /// 250.00.
	    /// </summary>
	    private string BuildAuditMessage(InventoryTxn txn, string fromCompartment, string toCompartment, string bol)
	    {
		    var fromLocation = txn.FromLocRefID == null ? null : _db.GetTable<InventoryLocation>(l => l.InventoryLocationRefId == txn.FromLocRefID.Value).SingleOrDefault();
		    var toLocation = txn.ToLocRefID == null ? null : _db.GetTable<InventoryLocation>(l => l.InventoryLocationRefId == txn.ToLocRefID.Value).SingleOrDefault();

		    string product = AppConstants.g_ITEM_NOT_ON_TRUCK_STRING;

		    // The no-item marker shows a fixed text instead of a looked-up item ID; if the lookup
		    // finds no item, the product prints empty.
		    if (txn.ItemRefID != AppConstants.g_NO_ITEM_ITEMREFID)
		    {
			    product = _db.GetItem(txn.ItemRefID)?.ItemId;
			}

		    return $"{_transactionSubType}:Product={product};FromLocation={fromLocation?.Name ?? "N/A"};ToLocation={toLocation?.Name ?? "N/A"};SourceCompartment={fromCompartment ?? "N/A"};DestCompartment={toCompartment ?? "N/A"};BOL:{bol ?? "N/A"};Quantity:{txn.Qty:F2}";

	    }

		/// <summary>
		/// itemRefId must have a value, because .Value on an empty Guid? throws
		/// InvalidOperationException. The other values are forwarded with this instance's type and
		/// sub-type.
		/// </summary>
		public virtual InventoryTxn BuildTransaction(Guid? itemRefId, Guid? fromLocRefId, Guid? toLocRefId, double qty, string refNo, double? altQty, Guid? assocObjRefId, string extraData,
		    int? meterNumber = null, double? startTotalizer = null, double? stopTotalizer = null, string fromCompartment = null, string toCompartment = null)
		{

			return _podHelpers.BuildInvTxn(_transactionType,
				itemRefId.Value, fromLocRefId, toLocRefId, qty, refNo, altQty, assocObjRefId, _transactionSubType, extraData, meterNumber, startTotalizer, stopTotalizer, fromCompartment, toCompartment);
		}
	}
}
