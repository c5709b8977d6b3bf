/*
 * Holds a version string and a MAC address, both as text.
 */
using System;

namespace MeterService.Models
{
    public class PingReturnModel
    {
        public string Version { get; set; }
        public string MacAddress { get; set; }
    }
}
