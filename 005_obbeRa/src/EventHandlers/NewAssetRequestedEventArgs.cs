/*
 * Event data describing a requested new asset: its barcode, asset class, last delivered product,
 * customer reference and parent account number.
 */
using System;

namespace obbeRa.EventHandlers
{
    public class NewAssetRequestedEventArgs : EventArgs
    {
        public string Barcode { get; set; }

        public string AssetClass { get; set; }

        public string LastDeliveredProductId { get; set; }

        public Guid CustomerRefId { get; set; }

        public string ParentAccountNumber { get; set; }
    }
}
