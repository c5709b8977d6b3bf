/*
 * Describes one sale on a register: register number, name, sale number, quantity and the ticket as
 * a list of text lines, with a one-line text form for display.
 */
using System.Collections.Generic;

namespace MeterService.Models
{
    public class DeviceSaleInfo
    {
        public DeviceSaleInfo()
        {
            // Starts with an empty list so callers can add ticket lines without a null check.
            TicketString = new List<string>();
        }

        public byte RegisterNumber { get; set; }
        public string Name { get; set; }
        public string SaleNumber { get; set; }
        public decimal SaleQuantity { get; set; }
        public List<string> TicketString { get; set; }

        public override string ToString()
        {
            // Ticket lines are left out; e.g. register 2 gives text starting "[RegisterNumber=2,
            // Name=".
            return string.Format("[RegisterNumber={0}, Name={1}, SaleNumber={2}, SaleQuantity={3}]", RegisterNumber, Name, SaleNumber, SaleQuantity);
        }
    }
}
