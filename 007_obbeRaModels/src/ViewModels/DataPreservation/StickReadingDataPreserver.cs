/*
 * Holds one StickReading for later reuse through a plain get/set property that does not raise
 * change notifications.
 */
using obbeRa.Models.DataModel;
using Prism.Mvvm;

namespace obbeRa.Models.ViewModels.DataPreservation
{
	public class StickReadingDataPreserver
	{
		private StickReading _reading;

		public StickReadingDataPreserver()
		{
		}

		public StickReading Reading
		{
			get { return _reading; }
			set { _reading = value; }
		}
	}
}
