using System;
using System.Collections.Generic;
using obbeRa.Models.DataModel;
using obbeRa.Models.Interfaces;

namespace obbeRa.Models.DTO
{
    /// <summary>
    /// A trip as the server lists and creates it; JSON keys are the member names.
    /// </summary>
    public class TripDTO : IFormsObjectContext
    {
        public Guid tripRefId { get; set; }
        public string tripCode { get; set; }
        public Guid? orgRefId { get; set; }
        public Guid? depotRefId { get; set; }
        public double depotLatitude { get; set; }
        public double depotLongitude { get; set; }
        public string vehicleCode { get; set; }
        public string originalVehicleCode { get; set; }
        public string trailerId { get; set; }
        public DateTime? scheduledStartDate { get; set; }
        public bool isPreloaded { get; set; }
        public List<StopInstructionDTO> stopInstructions { get; set; } = new List<StopInstructionDTO>();
        public string truckTrailerDisplay { get; set; }
        public string assignedTo { get; set; }
        public string depotName { get; set; }
        public int stopCount { get; set; }

        public DateTime localScheduledStartDate => scheduledStartDate?.ToLocalTime() ?? DateTime.MinValue;

        // Explicit, so that the JSON sent to the server keeps only the keys above.
        Guid IFormsObjectContext.ObjectRefId => tripRefId;
        string IFormsObjectContext.AssociatedObjectType => Trip.EntityType;
        string IFormsObjectContext.ObjectId => tripCode;
    }
}
