using System;

namespace obbeRa.Models.DTO
{
    /// <summary>
    /// The server's answer to a posted odometer reading: the vehicle's last reading.
    /// </summary>
    public class OdometerCheckpointDTO
    {
        public OdometerReadingDTO Last_Odometer_Reading { get; set; }
    }

    public class OdometerReadingDTO
    {
        public System.DateTime? DateTime { get; set; }
        public double Odometer { get; set; }
    }
}
