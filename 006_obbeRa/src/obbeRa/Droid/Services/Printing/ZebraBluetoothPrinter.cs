/*
 * Sends label text to a bonded Bluetooth printer over an RFCOMM socket. The public Print finds the
 * device by MAC address and passes it to the private overload. That overload connects with
 * retries, writes the encoded label in chunks with pauses between them, and then closes the
 * socket. FormFeed builds a fixed command sequence and sends it through the same path. Transfer
 * errors are logged at verbose level and rethrown.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Android.Bluetooth;
using Android.Content;
using Android.Util;
using obbeRa.Components.Extensions;
using obbeRa.Droid.Resources;
using obbeRa.Models.Exceptions;
using obbeRa.Services.Interfaces;
using Java.Lang;
using Java.Util;
using Plugin.CurrentActivity;
using Environment = Android.OS.Environment;
using Exception = System.Exception;

namespace obbeRa.Droid.Services.Printing
{
    /// <summary>
    /// Implements Bluetooth Printing for Zebra printers the old fashioned way.
    /// </summary>
    public class ZebraBluetoothPrinter : Java.Lang.Object, IBluetoothPrinter
    {
        protected Action<string> PrinterFoundAction;
        protected Action FindFinishedAction;
        protected Action<string> FindErrorAction;

        private readonly IInstrumentation instrumentation;

        public ZebraBluetoothPrinter()
        {
            instrumentation = App.IocContainer.Resolve<IInstrumentation>();
        }
        
        public async Task Print(string macAddress, string labelText)
        {
            var bluetoothManager = CrossCurrentActivity.Current.Activity.GetSystemService(Context.BluetoothService) as BluetoothManager;
            var bluetoothAdapter = bluetoothManager.Adapter;
            // With no adapter, an error is logged and the call returns without printing and
            // without throwing.
            if (bluetoothAdapter == null)
            {
                instrumentation.Error("No bluetooth adapter found", null, "MOBILE");
                return;
            }

            // A disabled adapter is switched on, and the code then goes straight on to the
            // bonded-device lookup.
            if (!bluetoothAdapter.IsEnabled)
            {
                bluetoothAdapter.Enable();
            }

            // The address must match exactly; a printer that is not paired causes an exception
            // whose message contains the address.
            var device = bluetoothAdapter.BondedDevices.Where(bd => bd.Address == macAddress).FirstOrDefault();

            if (device == null)
            {
                throw new Exception(string.Format(AppResources.BluetoothPrinter_DeviceNotFoundFormat, macAddress));
            }

           await Print(device, labelText).ConfigureAwait(false);
        }

        private Task Print(BluetoothDevice device, string labelText)
        {
            return Task.Run(async () =>
            {
                BluetoothSocket socket = null;
                try
                {
                    // Creates the socket for the fixed service UUID; the actual connection is made
                    // in the loop below.
                    socket = device.CreateRfcommSocketToServiceRecord(UUID.FromString("00001101-0000-1000-8000-00805f9b34fb"));
                    var tries = 0;
                    // Up to four attempts are made, 250 ms apart. If three fail and the fourth
                    // succeeds, tries is 3 and the break exits the loop. Four failures leave tries
                    // at 4 with the socket still unconnected.
                    do
                    {
                        try
                        {
                            if (!socket.IsConnected)
                            {
                                await socket.ConnectAsync();
                            }

                            break;
                        }
                        catch
                        {
                            tries++;
                            await Task.Delay(250);
                        }
                    } while (tries < 4 && !socket.IsConnected);

                    // If the socket is still unconnected after the retries, the print fails with a
                    // BluetoothConnectionException that names the device.
                    if (socket.IsConnected)
                    {
                        byte[] printBytes = labelText.GetBytesForPrinting();
                        // The bytes are split by the Split extension with 1024 as its argument;
                        // each piece is written and flushed, then followed by a 250 ms pause.
                        var chunks = printBytes.Split(1024);
                        var totalChunks = chunks.Count();
                        var currentChunk = 1;

                        foreach (var chunk in chunks)
                        {
                            await socket.OutputStream.WriteAsync(chunk, 0, chunk.Length).ConfigureAwait(false);
                            await socket.OutputStream.FlushAsync().ConfigureAwait(false);
                            await Task.Delay(250);
                            currentChunk++;
                        }

                        // This close ends the normal path; the finally block closes and disposes
                        // the socket only if it still reports being connected.
                        socket.Close();
                        await Task.Delay(250);
                    }
                    else
                    {
                        throw new BluetoothConnectionException(string.Format(AppResources.BluetoothPrinter_CouldNotOpenBluetooth, device.Name));
                    }
                }
                catch (Exception ex)
                {
                    instrumentation.Verbose("Bluetooth Printer error: " + ex.Message, "MOBILE");
                    throw;
                }
                finally
                {
                    if (socket?.IsConnected == true)
                    {
                        socket.Close();
                        socket.Dispose();
                    }
                }
            });
        }

        public async Task FormFeed(string macAddress)
        {
            // Each command line ends in CRLF, and the assembled text goes through the same lookup,
            // connect and chunked-write path as any label.
            var labelText = new System.Text.StringBuilder();
            
            // set the device mode to line print
            labelText.Append("! U1 setvar \"device.languages\" \"line_print\"\r\n");
            labelText.Append("! UTILITIES").Append("\r\n");
            labelText.Append("IN-MILLIMETERS").Append("\r\n");
            labelText.Append("SETFF 25 25").Append("\r\n");
            labelText.Append("FORM").Append("\r\n");
            labelText.Append("PRINT").Append("\r\n");

            await Print(macAddress, labelText.ToString());
        }
    }
}
