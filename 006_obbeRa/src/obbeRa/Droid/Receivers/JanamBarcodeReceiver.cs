/*
 * Turns Janam scanner broadcasts into BarcodeEvent publications. OnReceive gets the decoded text
 * in one of two ways, depending on the action: from the shared static ScanManager and
 * DecodeResult, or from the intent's extras. It then drops failed reads, empty text and any scan
 * within two seconds of the last published one. Each remaining barcode is published through the
 * Prism event aggregator with its symbology name.
 */
using System;

using Android.Content;
using Device.Common;
using Device.Sdk;
using Prism.Events;
using BarcodeScanning.Components;

namespace obbeRa.Droid.Receivers
{
    public class JanamBarcodeReceiver : BroadcastReceiver, IBarcodeScanner
    {
        /// <summary>
        /// Static and shared by every instance; while mScanner is null, OnReceive ignores every
        /// broadcast.
        /// </summary>
        public static ScanManager mScanner;
        public static DecodeResult mDecodeResult;
        public static int mBackupResultType = 2;
        private readonly IEventAggregator eventAggregator;
        /// <summary>
        /// Time of the last published scan, shared by all instances. It is set when the type is
        /// initialised, so a scan within two seconds of that moment is also dropped.
        /// </summary>
        private static DateTime lastScanTime = DateTime.Now;

        public JanamBarcodeReceiver(IEventAggregator eventAggregator)
        {
            this.eventAggregator = eventAggregator;
        }

        public override void OnReceive(Context context, Intent intent)
        {
            try
            {
                if (mScanner != null)
                {
                    string barcode = "";
                    string symname = "";
                    if ("device.common.USERMSG".Equals(intent.Action, StringComparison.OrdinalIgnoreCase))
                    {
                        // Refills the recycled DecodeResult from the scanner before it is read; a
                        // null mDecodeResult throws here and lands in the catch below.
                        mScanner.ADecodeGetResult(mDecodeResult.Recycle());
                        barcode = (mDecodeResult).ToString().TrimEnd('\r', '\n').Trim();
                        symname = mDecodeResult.SymName;
                    }
                    else if ("device.scanner.EVENT".Equals(intent.Action, StringComparison.OrdinalIgnoreCase))
                    {
                        bool bDecoderResult = intent.GetBooleanExtra("EXTRA_EVENT_DECODE_RESULT", false);
                        int nLength = intent.GetIntExtra("EXTRA_EVENT_DECODE_LENGTH", 0);
                        byte[] bytesBarcode = intent.GetByteArrayExtra("EXTRA_EVENT_DECODE_VALUE");
                        // Missing value bytes give an empty barcode, which the empty check below
                        // logs and drops.
                        barcode = bytesBarcode != null ? System.Text.Encoding.UTF8.GetString(bytesBarcode).TrimEnd('\r', '\n').Trim() : "";
                        int nBytesBarcodeLength = barcode.Length;
                        symname = intent.GetStringExtra("EXTRA_EVENT_SYMBOL_NAME");
                        sbyte nSymId = intent.GetByteExtra("EXTRA_EVENT_SYMBOL_ID", 0);
                        int nSymType = intent.GetIntExtra("EXTRA_EVENT_SYMBOL_TYPE", 0);
                        sbyte nDecodeLetter = intent.GetByteExtra("EXTRA_EVENT_DECODE_LETTER", 0);
                        sbyte nDecodeModifier = intent.GetByteExtra("EXTRA_EVENT_DECODE_MODIFIER", 0);
                        int nDecodeTime = intent.GetIntExtra("EXTRA_EVENT_DECODE_TIME", 0);
                    }

                    if (barcode == "READ_FAIL")
                    {
                        return;
                    }

                    if (string.IsNullOrEmpty(barcode))
                    {
                        Android.Util.Log.Verbose("GO_ROAM", $"Scanned empty barcode from Janam with symbology '{symname}'");
                        return;
                    }
                    else
                    {
                        Android.Util.Log.Verbose("GO_ROAM", $"Scanned Barcode '{barcode}' from Janam with symbology '{symname}'");
                    }

                    var now = DateTime.Now;
                    // Debounce example: with a published scan at 10.0 s, a scan at 11.5 s is
                    // dropped and lastScanTime stays at 10.0 s, so a scan at 12.1 s is published.
                    if ((now - lastScanTime) < TimeSpan.FromSeconds(2))
                    {
                        return;
                    }
                    lastScanTime = now;

                    eventAggregator.GetEvent<BarcodeEvent>().Publish(new BarcodeEventArgs(barcode, symname));
                }
            }
            catch (NullReferenceException ex)
            {
                Android.Util.Log.Error("GO_ROAM", $"Error getting barcode from scanner: {ex.Message}");
            }
        }
    }
}
