using System;

namespace obbeRa.Models.DTO
{
    /// <summary>
    /// A driver event posted to the server; JSON keys are the member names.
    /// </summary>
    public class EventDTO
    {
        public Guid associatedObjectRefId { get; set; }
        public Guid? secondaryAssociatedObjectRefId { get; set; }
        public string eventCode { get; set; }
        public string description { get; set; }
        public DateTime startTime { get; set; }
        public DateTime endTime { get; set; }
        public double? latitude { get; set; }
        public double? longitude { get; set; }
    }
}
