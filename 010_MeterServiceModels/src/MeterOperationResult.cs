/*
 * Reports an operation's outcome: message, byte return code, success flag and current Wi-Fi
 * status.
 */
using obbeRa.Models;

namespace MeterService.Models
{
    public class MeterOperationResult<T>
    {
        private T Data { get; set; }

        public string Message { get; set; }

        public byte ReturnCode { get; set; }

        public bool Success { get; set; }

        public WiFiStatus CurrentWiFiStatus { get; set; }
    }
}
