using obbeRa.Events;
using obbeRa.Services.Interfaces;
using Prism.Events;
using System;
using System.Threading.Tasks;

namespace obbeRa.Services
{
	/// <summary>
	/// A mock bluetooth printer service
	/// </summary>
	public class MockBluetoothPrinter : IBluetoothPrinter
	{

		#region Fields

		// Event aggregator
		private readonly IEventAggregator eventAggregator;

		#endregion


		#region Constructors

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="eventAggregator">The event aggregator service</param>
		public MockBluetoothPrinter(IEventAggregator eventAggregator)
		{
			// Every print call reports through this aggregator, so tests or screens can watch
			// printer output without a device.
			this.eventAggregator = eventAggregator;
		}

		#endregion


		#region IBluetoothPrinter Interface Members

		/// <summary>
		/// Mock form feed
		/// </summary>
		/// <param name="macAddress">Printer's mac address</param>
		public async Task FormFeed(string macAddress)
		{
			// The short delay stands in for device latency, so callers still see a real
			// asynchronous completion.
			await Task.Delay(50);

			// Notify subscribers
			eventAggregator.GetEvent<MockPrinterEvent>().Publish("Bluetooth printer form feed called");
		}

		/// <summary>
		/// Mock printing a label
		/// </summary>
		/// <param name="macAddress">Printer's mac address</param>
		/// <param name="labelText">label text</param>
		public async Task Print(string macAddress, string labelText)
		{
			// The label text itself is published, so subscribers can check exactly what would have
			// been printed.
			await Task.Delay(50);

			// Notify subscribers
			eventAggregator.GetEvent<MockPrinterEvent>().Publish(labelText);
		}

		/// <summary>
		/// Mock printing an image
		/// </summary>
		/// <param name="macAddress">Printer's mac address</param>
		/// <param name="imageSource">Raw image data</param>
		/// <param name="x">X location to start printing</param>
		/// <param name="y">Y location to start printing</param>
		public async Task PrintImage(string macAddress, byte[] imageSource, int x = 0, int y = 0)
		{
			// Only a fixed notice is published. The image bytes and the x and y offsets are not
			// passed on.
			await Task.Delay(50);

			// Notify subscribers
			eventAggregator.GetEvent<MockPrinterEvent>().Publish("Bluetooth printer print image");
		}

		/// <summary>
		/// Mock printing a label with an image
		/// </summary>
		/// <param name="macAddress">Printer's mac address</param>
		/// <param name="labelText">Label text</param>
		/// <param name="imageSource">Raw image data</param>
		/// <param name="x">X location to start printing</param>
		/// <param name="y">Y location to start printing</param>
		public async Task PrintLabelWithImage(string macAddress, string labelText, byte[] imageSource, int x = 0, int y = 0)
		{
			// Only the label text is published; the image is ignored.
			await Task.Delay(50);

			// Notify subscribers
			eventAggregator.GetEvent<MockPrinterEvent>().Publish(labelText);
		}

		#endregion
	}
}
