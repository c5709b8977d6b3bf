using System;

namespace obbeRa.Models.DTO
{
    /// <summary>
    /// One entry of the server's trip list.
    /// </summary>
    public class TripListDTO
    {
        public TripDTO trip { get; set; }
    }
}
