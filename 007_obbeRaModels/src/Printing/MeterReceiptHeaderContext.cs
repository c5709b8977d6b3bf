/*
 * Holds the header data of a meter receipt. This covers the organization's depot address and
 * phone, and the customer's name, address and account number. It also covers the RTA time, the
 * order number, the driver name and the truck number. Every member is a plain settable property
 * with no derived values.
 */
using System;

namespace obbeRa.Models.Printing
{
	public class MeterReceiptHeaderContext
	{
		public string OrgName { get; set; }
		public string DepotAddress1 { get; set; }
		public string DepotAddress2 { get; set; }
		public string DepotCity { get; set; }
		public string DepotState { get; set; }
		public string OrgPhone { get; set; }

		public string CustomerName { get; set; }
		public string CustomerAddress1 { get; set; }
		public string CustomerAddress2 { get; set; }
		public string CustomerCity { get; set; }
		public string CustomerState { get; set; }
		public string CustomerZip { get; set; }
		public string CustomerAccountNumber { get; set; }

		public DateTime RTA { get; set; }
		public string OrderNumber { get; set; }
		public string DriverName { get; set; }
		public string TruckNumber { get; set; }
	}
}
