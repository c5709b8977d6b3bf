/*
 * Groups an order's detail rows under its number, customer name and RTA text; the class is itself
 * the observable collection of OrderDetail rows.
 */
using System;
using System.Collections.ObjectModel;
using obbeRa.Models.DataModel;

namespace obbeRa.Models.Printing
{
	public class OrderReportItemViewModel: ObservableCollection<OrderDetail>
	{
		public OrderReportItemViewModel()
		{
		}

		public OrderReportItemViewModel(string orderNo, string customerName, DateTime? rta = null)
		{
			OrderNo = orderNo;
			CustomerName = customerName;

			if (rta != null)
			{
				// A given RTA is converted to local time and formatted with the short "g"
				// date-time pattern; a null RTA becomes an empty string.
				Rta = ((DateTime)rta).ToLocalTime().ToString("g");
			} else {
				Rta = "";
			}
			
		}

		public string OrderNo { get; set; }
		public string CustomerName { get; set; }
		public string Rta { get; set; }

	}
}
