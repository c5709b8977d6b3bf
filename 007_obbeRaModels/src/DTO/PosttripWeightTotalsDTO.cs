/*
 * Post-trip totals: the delivered quantity as a float, and the heavy, light and difference weights
 * as decimals.
 */
using System;

namespace obbeRa.Models.DTO
{
    public class PosttripWeightTotalsDTO
    {
        public float TotalDelivered { get; set; }
        public decimal HeavyWeight { get; set; }
        public decimal LightWeight { get; set; }
        public decimal WeightDifference { get; set; }
    }
}
