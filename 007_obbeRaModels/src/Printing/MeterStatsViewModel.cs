/*
 * Holds one meter's pre-trip and post-trip readings; Delta is derived on read, e.g. 100 to 120.5
 * gives 20.5.
 */
namespace obbeRa.Models.Printing
{
	public class MeterStatsViewModel 
	{
		public MeterStatsViewModel()
		{
		}

		public string Name { get; set; }
		public decimal PreTripValue { get; set; }
		public decimal PostTripValue { get; set; }
		public decimal Delta { get => PostTripValue - PreTripValue; }
	}
}
