using System;
using System.Collections.Generic;

namespace obbeRa.Models.DTO
{
    /// <summary>
    /// Request of the points-of-interest search: a radius around one or more starting points.
    /// </summary>
    public class PointOfInterestSearchDTO
    {
        public int radius { get; set; }
        public List<PositionDTO> startingPoints { get; set; } = new List<PositionDTO>();
    }
}
