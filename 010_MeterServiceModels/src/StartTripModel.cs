/*
 * Parameters for starting a trip: code, id and truck number, plus an optional register count and
 * net and calibration flags that stay null when unset.
 */
using System;

namespace MeterService.Models
{
    public class StartTripModel
    {
        public string tripCode { get; set; }
        public Guid tripRefId { get; set; }
        public string truckNumber { get; set; }
        public int? registerCount { get; set; }
        public bool? useNet { get; set; }
        public bool? useAllCalibrations { get; set; }
    }
}
