using obbeRa.Services.Interfaces;
using Prism.Events;
using System.Threading.Tasks;

namespace obbeRa.Services
{
	/// <summary>
	/// A null supported printer
	/// </summary>
	public class NullBluetoothPrinter : IBluetoothPrinter
	{
		#region Constructors

		/// <summary>
		/// Default constructor
		/// </summary>
		public NullBluetoothPrinter()
		{
		}

		#endregion


		#region IBluetoothPrinter Interface Members

		/// <summary>
		/// Null form feed
		/// </summary>
		/// <param name="macAddress">Printer's mac address</param>
		public Task FormFeed(string macAddress)
		{
			// This does nothing except a 50 ms delay, so callers waiting on print operations still
			// complete normally.
			return Task.Delay(50);
		}

		/// <summary>
		/// Null printing a label
		/// </summary>
		/// <param name="macAddress">Printer's mac address</param>
		/// <param name="labelText">label text</param>
		public Task Print(string macAddress, string labelText)
		{
			// The label text is discarded; nothing is published or printed.
			return Task.Delay(50);
		}

		/// <summary>
		/// Null printing an image
		/// </summary>
		/// <param name="macAddress">Printer's mac address</param>
		/// <param name="imageSource">Raw image data</param>
		/// <param name="x">X location to start printing</param>
		/// <param name="y">Y location to start printing</param>
		public Task PrintImage(string macAddress, byte[] imageSource, int x = 0, int y = 0)
		{
			// The image data and position are ignored.
			return Task.Delay(50);

		}

		/// <summary>
		/// Null printing a label with an image
		/// </summary>
		/// <param name="macAddress">Printer's mac address</param>
		/// <param name="labelText">Label text</param>
		/// <param name="imageSource">Raw image data</param>
		/// <param name="x">X location to start printing</param>
		/// <param name="y">Y location to start printing</param>
		public Task PrintLabelWithImage(string macAddress, string labelText, byte[] imageSource, int x = 0, int y = 0)
		{
			// The label and image are both discarded after the delay.
			return Task.Delay(50);
		}

		#endregion
	}
}
