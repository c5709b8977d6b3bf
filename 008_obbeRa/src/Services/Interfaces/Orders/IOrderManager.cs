/*
 * Declares an order-handling contract that extends IStopValidator, covering starting, rejecting
 * and completing orders, delivery quantities, compartment inventory, geofence checks and taxes;
 * some members return tasks, others complete synchronously.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Acr.UserDialogs;
using obbeRa.Models.DataModel;
using obbeRa.Models.ViewModels;

namespace obbeRa.Services.Interfaces.Orders
{
    public interface IOrderManager : IStopValidator
    {
		Task<bool> StartOrder(Order order, IProgressDialog progressDialog);
		/// <summary>
		/// Unlike CompleteOrder, this returns its success flag and message without a task, and
		/// accepts a null photo reference.
		/// </summary>
		Tuple<bool, string> RejectOrder(Order order, string reason, Guid? rejectPhotoRefId);
		Task<Tuple<bool, string>> CompleteOrder(Order order);
		Task<List<OrderDetail>> DeliverAsOrdered(List<OrderDetail> details, bool requireCompartment);
		Task<bool> CanStartStop(Order order, DateTime earliestEta);
		Task<GeoFenceTestResult> TestGeoFenceForAssetFill(Order order, string barcode, bool showWarning = true);
		Task<Order> GetOrderTaxesAndFees(Order order);
		List<Guid> GetUnderDeliveredOrderDetails(List<OrderDetail> details);
		Order AutoSplitOrderDetails(Order order);
		Task UpdateCompartmentInventoryForOrderDetail(OrderDetail detail, double qtyToUpdate);
	}
}
