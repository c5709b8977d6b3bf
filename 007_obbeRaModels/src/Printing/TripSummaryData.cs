using System;
using System.Collections.Generic;
using obbeRa.Models.DataModel;

namespace obbeRa.Models.Printing
{
	/// <summary>
	/// The trip summary report: loads and orders in printed-column widths, and the inventory.
	/// </summary>
	public class TripSummaryData
	{
		public DateTime ReportDate { get; set; }
		public string ShipperName { get; set; }
		public Trip Trip { get; set; }
		public List<LoadReportData> Loads { get; set; }
		public List<OrderReportData> Orders { get; set; }
		public InventoryReportContext Inventory { get; set; }
	}
}
