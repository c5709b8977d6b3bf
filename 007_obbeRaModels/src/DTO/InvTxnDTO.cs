using System;

namespace obbeRa.Models.DTO
{
    /// <summary>
    /// An inventory transaction as the server sends it (truck-to-truck transfers); JSON keys are
    /// the member names.
    /// </summary>
    public class InvTxnDTO
    {
        public Guid InventoryTxnRefID { get; set; }
        public Guid? fromlocrefid { get; set; }
        public Guid? tolocrefid { get; set; }
        public string transtype { get; set; }
        public Guid itemrefid { get; set; }
        public string itemid { get; set; }
        public string uom { get; set; }
        public double qty { get; set; }
        public string comment { get; set; }
        public DateTime transdatetime { get; set; }
        public Guid transuserrefid { get; set; }
        public string referenceno { get; set; }
        public string bolNumber { get; set; }
        public string compartment { get; set; }
    }
}
