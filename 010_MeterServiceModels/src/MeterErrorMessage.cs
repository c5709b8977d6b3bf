/*
 * Wraps a single meter error message string.
 */
namespace MeterService.Models
{
    public class MeterErrorMessage
    {
        public string Message { get; set; }
    }
}
