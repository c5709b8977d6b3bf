/*
 * Holds one product's section of a meter receipt: the product code, its per-asset filling records
 * and a total. Total is set separately and is not computed from Units. Each asset record carries
 * its readings as string–number pairs.
 */
using System;
using System.Collections.Generic;

namespace obbeRa.Models.Printing
{
	public class MeterProductBodyContext
	{
		public MeterProductBodyContext()
		{
		}

		public string ProductCode { get; set; }
		public IEnumerable<AssetFillingRecordContext> Units { get; set; }
		public double Total { get; set; }
	}


	public class AssetFillingRecordContext {
		public string AssetID {get; set;}
		public string Barcode { get; set; }
		public double Quantity { get; set; }
		public string Mode { get; set; }
		public List<Tuple<string, double>> AssetReadings { get; set; }
	}
}
