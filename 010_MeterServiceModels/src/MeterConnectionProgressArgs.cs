/*
 * Holds a connection progress number and a status text.
 */
using obbeRa.Models;

namespace MeterService.Models
{
    public class MeterConnectionProgressArgs
    {
        public int Progress { get; set; }
        public string Status { get; set; }
    }
}
