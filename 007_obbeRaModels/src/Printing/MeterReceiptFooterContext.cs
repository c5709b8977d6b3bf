/*
 * Holds the customer total, position text and signer name for a meter receipt footer.
 */
namespace obbeRa.Models.Printing
{
	public class MeterReceiptFooterContext
	{
		public double CustomerTotal {get; set;}
		public string PositionString { get; set; }
		public string SignedBy { get; set; }
	}
}
