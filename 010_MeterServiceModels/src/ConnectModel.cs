/*
 * Holds an optional register count and a force-refresh flag.
 */
namespace MeterService.Models
{
    public class ConnectModel
    {
        public byte? registerCount { get; set; }
        public bool forceRefresh { get; set; }
    }
}
