namespace obbeRa.Models.Printing
{
	/// <summary>
	/// One inventory transaction line of a post-trip report: item, location and quantity.
	/// </summary>
	public class TxnReportItemViewModel
	{
		public string ItemDesc { get; set; }
		public string LocationName { get; set; }
		public double Qty { get; set; }
	}

	/// <summary>
	/// The total quantity a trip moved under one meter transaction type.
	/// </summary>
	public class TxnStatsViewModel
	{
		public MeterTxnType MeterTxnType { get; set; }
		public float Qty { get; set; }
	}
}
