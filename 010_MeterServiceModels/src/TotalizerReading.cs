/*
 * Records one meter's totalizer value as a double, linked to an order detail id and a register
 * name.
 */
using System;

namespace MeterService.Models
{
    public class TotalizerReading
    {
        public Guid OrderDetailRefId { get; set; }
        public string RegisterName { get; set; }
        public int MeterNumber { get; set; }
        public double TotalizerValue { get; set; }
    }
}
