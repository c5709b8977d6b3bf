/*
 * Immutable event payload pairing a scanned barcode value with its symbology.
 */
using System;
namespace BarcodeScanning.Components
{
    public class BarcodeEventArgs : EventArgs
    {
        /// <summary>
        /// Both values are stored as given, without null checks.
        /// </summary>
        public BarcodeEventArgs(string barcode, string symbology)
        {
            Barcode = barcode;
            Symbology = symbology;
        }

        public string Barcode { get; }

        public string Symbology { get; }
    }
}
