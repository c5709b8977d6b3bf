/*
 * Order header with the order number, customer name and account, address, instructions and map
 * position.
 */
using System;

namespace obbeRa.Models.DTO
{
    /// <summary>
    /// An order found by the server's order search.
    /// </summary>
    public class OrderDTO
    {
        public Guid OrderRefId { get; set; }
        public string OrderNo { get; set; }
        public string Name { get; set; }
        public string AccountNumber { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }
        public string Instructions { get; set; }
        public PositionDTO GeoLocation { get; set; }
    }
}
