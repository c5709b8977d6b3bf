/*
 * Extends sale info with a delivery time and coordinates that stay null unless set.
 */
using System;

namespace MeterService.Models
{
    public class DeviceSaleInfoAudit : DeviceSaleInfo
    {
        public DateTimeOffset DeliveryDate { get; set; }
        public decimal? Latitude { get; set; }
        public decimal? Longitude { get; set; }
    }
}
