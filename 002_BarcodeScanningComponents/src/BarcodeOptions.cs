using System.Linq;
using ZXing;
using ZXing.Mobile;

namespace BarcodeScanning.Components
{
    public static class BarcodeOptions
    {
        /// <summary>
        /// Scanner options for the given formats; none given means every format the scanner reads.
        /// </summary>
        public static MobileBarcodeScanningOptions Create(params BarcodeFormat[] formats)
        {
            var options = new MobileBarcodeScanningOptions { TryHarder = true };
            if (formats != null && formats.Length > 0)
                options.PossibleFormats = formats.ToList();
            return options;
        }
    }
}
