using System;

namespace obbeRa.Models.DTO
{
    /// <summary>
    /// The server's record of this device.
    /// </summary>
    public class MobileDeviceDTO
    {
        public Guid AssetRefID { get; set; }
        public string DeviceName { get; set; }
    }
}
