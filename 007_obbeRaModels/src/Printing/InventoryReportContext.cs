/*
 * Gathers the vehicle, the driver's ID and name, and the inventory report items for one inventory
 * report; the item list starts empty rather than null.
 */
using System;
using System.Collections.Generic;

namespace obbeRa.Models.Printing
{
	public class InventoryReportContext
	{
		public InventoryReportContext() {
			Items = new List<InventoryReportItem>();
		}

		public string Vehicle { get; set; }
		public string DriverID { get; set; }
		public string DriverFirstName { get; set; }
		public string DriverLastName { get; set; }
		public List<InventoryReportItem> Items { get; set; }

		public DateTime CurrentDate
		{
			// Recomputed on every read, so two reads during one print can return different times.
			get => DateTime.Now.ToLocalTime();
		}

		public bool ShowFutureLoads { get; set; }
	}
}
