/*
 * Latitude and longitude pair used for customer, order and search positions.
 */
using System;

namespace obbeRa.Models.DTO
{
    public class PositionDTO
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }
}
