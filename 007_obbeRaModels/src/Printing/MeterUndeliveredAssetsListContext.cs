/*
 * Lists assets left undelivered for a meter receipt, each with its ID, barcode, type and class;
 * Units stays null until it is assigned.
 */
using System.Collections.Generic;

namespace obbeRa.Models.Printing
{
	public class MeterUndeliveredAssetsListContext
	{
		public IEnumerable<UndeliveredAssetsContext> Units { get; set; }

		public MeterUndeliveredAssetsListContext()
		{
		}
	}

	public class UndeliveredAssetsContext
	{
		public string AssetID { get; set; }
		public string Barcode { get; set; }
		public string AssetType { get; set; }
		public string AssetClass { get; set; }
	}
}
