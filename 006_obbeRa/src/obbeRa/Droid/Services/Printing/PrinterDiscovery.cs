/*
 * Lists the Bluetooth devices bonded to this device as printer models. The lookup runs on a
 * thread-pool task, so the caller is not blocked. Every bonded device is returned, not only
 * printers, and each has manufacturer and model set to the fixed text "Android". On an emulator,
 * or when the lookup fails, the caller gets an empty list instead of an exception.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using obbeRa.Models.Printing;
using obbeRa.Services.Interfaces;
using Android.App;
using Android.Bluetooth;
using Android.Content;
using Android.Util;
using Plugin.CurrentActivity;
using Plugin.DeviceInfo;

namespace obbeRa.Droid.Services.Printing
{
    public class PrinterDiscovery : IPrinterDiscovery
    {
        public async Task<List<BluetoothPrinter>> GetPairedPrinters()
        {
            var printers = await Task.Run(() =>
            {
                var output = new List<BluetoothPrinter>();

                if (CrossDeviceInfo.Current.IsDevice)
                {
                    try
                    {
                        // A missing Bluetooth service or adapter throws inside this try, so the
                        // method still returns the empty list.
                        var bluetoothManager = CrossCurrentActivity.Current.Activity.GetSystemService(Context.BluetoothService) as BluetoothManager;
                        var bluetoothAdapter = bluetoothManager.Adapter;

                        // A device with no name falls back to its address, so Name is never null.
                        output = bluetoothAdapter.BondedDevices.Select(d => new BluetoothPrinter
                        {
                            Address = d.Address,
                            Name = d.Name ?? d.Address,
                            Manufacturer = "Android",
                            Model = "Android"
                        }).ToList();
                    }
                    catch (System.Exception ex)
                    {
                        Log.Error("GO_ROAM", "Error discovering paired printers: {0}", ex);
                    }
                }
                else
                {
                    Log.Info("GO_ROAM", "Running on an emulator. Can't get bluetooth manager.");
                }

                return output;
            });

            return printers;
        }
    }
}
