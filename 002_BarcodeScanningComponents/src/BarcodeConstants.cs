/*
 * Holds the shared message name for barcode scans as a static readonly string.
 */
namespace BarcodeScanning.Components
{
    public static class BarcodeConstants
    {
        public static readonly string BARCODE_SCANNED_MESSAGE = "barcodeScanned";
    }
}
