/*
 * Holds the name, address, manufacturer and model of a Bluetooth printer as plain settable
 * properties.
 */
namespace obbeRa.Models.Printing
{
	public class BluetoothPrinter
	{
		public BluetoothPrinter()
		{
		}

		public string Name { get; set; }
		public string Address { get; set; }
		public string Manufacturer { get; set; }
		public string Model { get; set; }
	}
}
