/*
 * Records a quantity of one item moved from a source to a destination location, with its BOL
 * number, compartment and time, all as public fields.
 */
using System;

namespace obbeRa.Models.DTO
{
    public class TruckToTruckDTO
    {
        public Guid sourceLocationId;
        public Guid destinationLocationId;
        public double quantity;
        public Guid itemRefId;
        public DateTimeOffset transferTime;
        public Guid destinationAssetId;
        public string sourceTruckAssetId;
        public string bolNumber;
        public string compartment;

        public TruckToTruckDTO()
        {
            
        }
    }
}
