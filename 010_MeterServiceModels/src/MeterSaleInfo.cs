/*
 * Records one meter sale tied to an order detail id, with register name, numbers, amount and
 * ticket text as one string.
 */
using System;

namespace MeterService.Models
{
    public class MeterSaleInfo
    {
        public Guid OrderDetailRefId { get; set; }
        public string RegisterName { get; set; }
        public int MeterNumber { get; set; }
        public int SaleNumber { get; set; }
        public decimal SaleAmount { get; set; }
        public string TicketString { get; set; }
    }
}
