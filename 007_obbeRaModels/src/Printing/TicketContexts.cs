/*
 * Plain data holders that the printing code reads to render transfer tickets, the printer test
 * page and trip-summary rows. Only TestPageContext fills itself, by copying from settings; the
 * rest are filled through property setters.
 */
using System;
using System.Collections.Generic;
using obbeRa.Services.Interfaces;

namespace obbeRa.Models.Printing
{
	public class TransferTicketContext
	{
		public string ProductCode { get; set; }
		public string SourceLocation { get; set; }
		public string DestinationLocation { get; set; }
		public decimal Quantity { get; set; }
		public DateTime TransferDate { get; set; }
	}

	/// <summary>
	/// Values of the printer test page: the configured printer and the time of printing.
	/// </summary>
	public class TestPageContext
	{
		/// <summary>
		/// Copies the printer name and address once, so later settings changes do not reach an
		/// existing context.
		/// </summary>
		public TestPageContext(IAppSettings settings)
		{
			PrinterName = settings.PrinterName;
			PrinterAddress = settings.PrinterAddress;
		}

		public string PrinterName { get; }
		public string PrinterAddress { get; }
		/// <summary>
		/// Set from the local clock when the object is created, not when the page prints.
		/// </summary>
		public DateTime PrintDate { get; } = DateTime.Now;
	}

	public class LoadReportData
	{
		public string LoadTicket { get; set; }
		public string Terminal { get; set; }
		public string Address { get; set; }
		public string ETA { get; set; }
		public string RTA { get; set; }
	}

	public class OrderReportData
	{
		public string OrderNumber { get; set; }
		public string Address { get; set; }
		public string Customer { get; set; }
		public string ETA { get; set; }
		public string RTA { get; set; }
		public List<OrderReportDataDetail> Details { get; set; }
	}

	public class OrderReportDataDetail
	{
		public string Product { get; set; }
		public double Qty { get; set; }
	}
}
