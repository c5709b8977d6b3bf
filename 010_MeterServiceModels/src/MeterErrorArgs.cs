/*
 * Holds an error message plus prompt-for-disconnection and retry flags.
 */
namespace MeterService.Models
{
    public class MeterErrorArgs
    {
        public string Msg { get; set; }
        public bool PromptUserForDisconnection { get; set; }
        public bool TryAgain { get; set; }
    }
}
