/*
 * Holds the values an order receipt is printed from. The culture and original-copy flag are fixed
 * when the object is built, and everything else is set afterwards.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using obbeRa.Models.DataModel;

namespace obbeRa.Models.Printing
{
	/// <summary>
	/// Values of the order receipt template (ReceiptContextBuilder fills it).
	/// </summary>
	public class ReceiptContext
	{
		/// <summary>
		/// Only these two values are required; the other properties stay null, false or zero until
		/// they are assigned.
		/// </summary>
		public ReceiptContext(CultureInfo culture, bool isOriginal)
		{
			Culture = culture;
			IsOriginal = isOriginal;
		}

		public CultureInfo Culture { get; }
		public bool IsOriginal { get; }
		public Order Order { get; set; }
		public Trip Trip { get; set; }
		public Organization Org { get; set; }
		public Site Depot { get; set; }
		public bool ShowPricing { get; set; }
		public bool PrintUndeliveredAssets { get; set; }
		public List<Asset> UndeliveredAssets { get; set; }
		public DateTime ArriveTime { get; set; }
		public DateTime StartTime { get; set; }
		public DateTime DepartTime { get; set; }
		public double TotalDeliveredQuantity { get; set; }
		public string TicketNumber { get; set; }
	}
}
