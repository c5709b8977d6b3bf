/*
 * Holds a work item's reference ID, start time and latitude/longitude position.
 */
using System;

namespace obbeRa.Models.DTO
{
    public class StartWorkItemDTO
        {
            public Guid refID;
            public DateTime startTime;
            public double latitude;
            public double longitude;
        }
}
