/*
 * One product's on-hand record at an inventory location, as exchanged with the server. It holds
 * item identity and grouping, uom, quantity on hand, codes, multiplier, msrp, package text, notes
 * and barcode.
 */
using System;

namespace obbeRa.Models.DTO
{
    /// <summary>
    /// Quantity on hand of one product; JSON keys are the member names.
    /// </summary>
    public class InventoryDTO
    {
        public Guid inventoryRefId { get; set; }
        public Guid inventoryLocationRefId { get; set; }
        public Guid itemRefId { get; set; }
        public string itemId { get; set; }
        public string itemDescription { get; set; }
        public string itemGroup { get; set; }
        public string itemSubGroup { get; set; }
        public string uom { get; set; }
        /// <summary>
        /// qtyoh is a float, while multiplier and msrp are decimals, so any arithmetic that mixes
        /// them needs an explicit cast.
        /// </summary>
        public float qtyoh { get; set; }
        public string epaCode { get; set; }
        public string dotCode { get; set; }
        public decimal multiplier { get; set; }
        public decimal msrp { get; set; }
        public string pkgDesc { get; set; }
        public string calibrationNumber { get; set; }
        public string itemNotes { get; set; }
        public string barcode { get; set; }
    }
}
