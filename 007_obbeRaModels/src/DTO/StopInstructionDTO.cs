using System;

namespace obbeRa.Models.DTO
{
    /// <summary>
    /// Driver instructions of one stop.
    /// </summary>
    public class StopInstructionDTO
    {
        public string StopNumber { get; set; }
        public string StopName { get; set; }
        public string StopInstructions { get; set; }
    }
}
