/*
 * Four signal-strength levels from Poor (0) to Excellent (3), so values compare by rank.
 */
namespace obbeRa.Models
{
    public enum WiFiSignalStrength
    {
        Poor,
        Fair,
        Good,
        Excellent
    }
}
