/*
 * Transfer shape of one product's quantity at a location under a bill of lading, with its last
 * delivery and BOL dates.
 */
using System;

namespace obbeRa.Models.DTO
{
    public class BolInventoryDTO
    {
        public Guid ItemRefId { get; set; }
        public string Location { get; set; }
        public decimal Quantity { get; set; }
        public DateTimeOffset LastDeliveredDate { get; set; }
        public DateTimeOffset BolDate { get; set; }
    }
}
