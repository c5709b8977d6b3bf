/*
 * Groups estimated arrival and departure times for a trip's stops, split into orders, loads and
 * activities, each stop keyed by refId, along with server and ETA version counters.
 */
using System;
using System.Collections.Generic;

namespace obbeRa.Models.DTO
{
    public class TripEtaUpdateDTO
    {
        public Guid tripRefId { get; set; }
        public int serverVersion { get; set; }
        public int etaVersion { get; set; }
        public List<TripStopEtaUpdateDTO> orders { get; set; }
        public List<TripStopEtaUpdateDTO> loads { get; set; }
        public List<TripStopEtaUpdateDTO> activities { get; set; }

        /// <summary>
        /// The lists start empty rather than null, so callers can add stops directly.
        /// </summary>
        public TripEtaUpdateDTO()
        {
            orders = new List<TripStopEtaUpdateDTO>();
            loads = new List<TripStopEtaUpdateDTO>();
            activities = new List<TripStopEtaUpdateDTO>();
        }
    }

    public class TripStopEtaUpdateDTO
    {
        public Guid refId { get; set; }
        public DateTime eta { get; set; }
        public DateTime etd { get; set; }
    }
}
