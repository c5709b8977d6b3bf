/*
 * Declares an asynchronous lookup that returns the Bluetooth printers already paired.
 */
using obbeRa.Models.Printing;
using System.Threading.Tasks;

namespace obbeRa.Services.Interfaces
{
    public interface IPrinterDiscovery
    {
        Task<System.Collections.Generic.List<BluetoothPrinter>> GetPairedPrinters();
    }
}
