/*
 * Flattens a finished trip into print-ready strings and lists. The constructor takes the trip
 * code, dates, odometer readings and notes. It also takes view-model groups for loads, orders,
 * transfers, offloads and meter stats. It copies each group into its own PostTrip type and formats
 * quantities and readings as one-decimal text. Trip fields are read-only once built, while the
 * five result lists remain settable. PostTripLoad and PostTripOrder each enumerate their source
 * collection to build their detail rows.
 */
using System;
using System.Collections.Generic;
using Xamarin.Essentials;



namespace obbeRa.Models.Printing
{
	public class PostTripSummaryData
	{
		private string _tripStartDate;
		private string _tripEndDate;
		private double _startOdometer;
		private double _endOdometer;
		private string _tripCode;
		private string _notes;

		public PostTripSummaryData(
			string tripCode,
			DateTimeOffset? startDate,
			DateTimeOffset? endDate,
			double? startOdometer,
			double? endOdometer,
			string notes,
			List<LoadReportItemViewModel> loads,
			List<OrderReportItemViewModel> orders,
			List<TxnReportItemViewModel> transfers,
			List<TxnReportItemViewModel> offloads,
			List<MeterStatsViewModel> meterStats
		)
		{
			// Trip Info
			_tripStartDate = startDate?.ToLocalTime().ToString("g");
			// As with the start date, a null end date stays null instead of becoming text; a
			// present date is shown in local time with the short "g" pattern.
			_tripEndDate = endDate?.ToLocalTime().ToString("g");
			// A missing odometer reading becomes 0, so a printed 0 can mean either no reading or a
			// true zero.
			_startOdometer = startOdometer.GetValueOrDefault(0);
			_endOdometer = endOdometer.GetValueOrDefault(0);
			_tripCode = tripCode;
			_notes = notes;

			// Loads
			Loads = new List<PostTripLoad>();
			// Each list argument is enumerated without a null check, so all five lists must be
			// non-null, though any of them may be empty.
			foreach (var l in loads)
			{
				Loads.Add(new PostTripLoad(l));
			}

			// Orders
			Orders = new List<PostTripOrder>();
			foreach (var o in orders)
			{
				Orders.Add(new PostTripOrder(o));
			}

			// Transfers
				TransferItems = new List<PostTripTransferItem>();

				foreach (var t in transfers)
				{
					// Transfers and offloads share the PostTripTransferItem shape; a quantity of
					// 12.34 is formatted as "12.3".
					PostTripTransferItem transfer = new PostTripTransferItem
					{
						LocationName = t.LocationName,
						ItemDesc = t.ItemDesc,
						Qty = t.Qty.ToString("F1")
					};
					TransferItems.Add(transfer);
				}

			// Offloads
				OffloadItems = new List<PostTripTransferItem>();

				foreach (var o in offloads)
				{
					PostTripTransferItem offload = new PostTripTransferItem
					{
						LocationName = o.LocationName,
						ItemDesc = o.ItemDesc,
						Qty = o.Qty.ToString("F1")
					};
					OffloadItems.Add(offload);
				}
			

			// Meter Stats
			MeterStats = new List<PostTripMeterStats>();

				foreach (var m in meterStats)
				{
					// Readings are formatted to one decimal place; Delta comes from the source's
					// derived difference, e.g. 100.0 to 120.5 gives "20.5".
					PostTripMeterStats meter = new PostTripMeterStats
					{
						MeterName = m.Name,
						PostTripValue = m.PostTripValue.ToString("F1"),
						PreTripValue = m.PreTripValue.ToString("F1"),
						Delta = m.Delta.ToString("F1")
					};
					MeterStats.Add(meter);
				}
		}

		/// <summary>
		/// The trip fields are exposed through getter-only properties, so they stay fixed once the
		/// constructor has run.
		/// </summary>
		public string TripStartDate
		{
			get { return _tripStartDate; }
		}

		public string TripEndDate
		{
			get { return _tripEndDate; }
		}

		public double StartOdometer
		{
			get { return _startOdometer; }
		}

		public double EndOdometer
		{
			get { return _endOdometer; }
		}

		public string TripCode
		{
			get { return _tripCode; }
		}

		public string Notes
		{
			get { return _notes; }
		}

		/// <summary>
		/// These result lists are filled only by the constructor but remain replaceable through
		/// their setters.
		/// </summary>
		public List<PostTripLoad> Loads { get; set; }
		public List<PostTripOrder> Orders { get; set; }
		public List<PostTripTransferItem> TransferItems { get; set; }
		public List<PostTripTransferItem> OffloadItems { get; set; }
		public List<PostTripMeterStats> MeterStats { get; set; }

	}

	/// <summary>
	/// Holds one terminal's loads as print rows, built by enumerating the LoadReportItemViewModel
	/// collection in order.
	/// </summary>
	public class PostTripLoad
	{
		public string TerminalName { get; set; }
		public List<PostTripLoadDetail> Details { get; set; }

		public PostTripLoad(LoadReportItemViewModel loadItems)
		{
			TerminalName = loadItems.TerminalName;

			Details = new List<PostTripLoadDetail>();

			foreach (var li in loadItems)
			{
				PostTripLoadDetail d = new PostTripLoadDetail();
				d.ItemDesc = li.ItemDesc;
				// A null net loaded quantity prints as "0.0".
				d.NetLoadedQty = (li.NetQtyLoaded ?? 0).ToString("F1");
				d.Uom = li.Uom;
				Details.Add(d);
			}
		}
	}

	public class PostTripLoadDetail
	{
		public string ItemDesc { get; set; }
		public string NetLoadedQty { get; set; }
		public string Uom { get; set; }
	}

	public class PostTripOrder
	{


		public string OrderNum { get; set; }
		public string CustomerName { get; set; }
		public string Rta { get; set; }
		public List<PostTripOrderDetail> Details { get; set; }

		public PostTripOrder(OrderReportItemViewModel orderItem)
		{
			OrderNum = orderItem.OrderNo;
			CustomerName = orderItem.CustomerName;
			// A null Rta becomes empty text; the parameterless OrderReportItemViewModel
			// constructor leaves Rta null, so this case can occur.
			Rta = orderItem.Rta ?? "";

			Details = new List<PostTripOrderDetail>();

			foreach (var od in orderItem)
			{
				PostTripOrderDetail d = new PostTripOrderDetail();
				d.ItemDesc = od.ItemDesc;
				// Uses the detail's resolved delivered quantity, and a null value prints as "0.0".
				d.NetDeliveredQty = (od.ResolvedDeliveredQuantity ?? 0).ToString("F1");
				d.Uom = od.Uom;
				Details.Add(d);
			}
		}
	}

	public class PostTripOrderDetail
	{
		public string ItemDesc { get; set; }
		public string NetDeliveredQty { get; set; }
		public string Uom { get; set; }
	}



	/// <summary>
	/// Serves as the row shape for both transfers and offloads.
	/// </summary>
	public class PostTripTransferItem
	{
		public string LocationName { get; set; }
		public string ItemDesc { get; set; }
		public string Qty { get; set; }
	}

	/// <summary>
	/// Every meter value here is a preformatted string, ready for printing.
	/// </summary>
	public class PostTripMeterStats
	{
		public string MeterName { get; set; }
		public string PreTripValue { get; set; }
		public string PostTripValue { get; set; }
		public string Delta { get; set; }
	}
}
