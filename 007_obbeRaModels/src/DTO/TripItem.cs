/*
 * Describes one item line on a trip: identity, name, product code, group, uom, and the mult, qty
 * and pcs values as doubles.
 */
using System;

namespace obbeRa.Models.DTO
{
    public class TripItem
    {
        public Guid refId { get; set; }
        public string name { get; set; }
        public string productCode { get; set; }
        public string itemGroup { get; set; }
        public string uom { get; set; }
        public double mult { get; set; }
        public double qty { get; set; }
        public double pcs { get; set; }

        public TripItem()
        {
            
        }
    }
}
