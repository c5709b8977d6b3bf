/*
 * Records one GPS event for syncing: position, heading, speed and an optional associated object.
 * It is stored in SQLite under a Guid key and sent as JSON with short property names.
 */
using System;
using Newtonsoft.Json;
using SQLite.Net.Attributes;

namespace obbeRa.Models.DataModel
{
    public class GpsEventLog
    {
        /// <summary>
        /// The short JSON names keep each serialized event small, and the Guid itself is the SQLite
        /// primary key, so no auto-increment ID is used.
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        [PrimaryKey]
        public Guid GpsEventLogRefId { get; set; }

        [JsonProperty(PropertyName = "ed")]
        public DateTime EventDate { get; set; }

        [JsonProperty(PropertyName = "uid")]
        public Guid UserRefId { get; set; }

        [JsonProperty(PropertyName = "did")]
        public Guid DeviceRefId { get; set; }

        [JsonProperty(PropertyName = "ec")]
        public string EventCode { get; set; }

        [JsonProperty(PropertyName = "et")]
        public string EventType { get; set; }

        [JsonProperty(PropertyName = "lat")]
        public double Latitude { get; set; }

        [JsonProperty(PropertyName = "lon")]
        public double Longitude { get; set; }

        [JsonProperty(PropertyName = "h")]
        public double Heading { get; set; }

        [JsonProperty(PropertyName = "s")]
        public double Speed { get; set; }

        [JsonProperty(PropertyName = "c")]
        public string Comment { get; set; }

        [JsonProperty(PropertyName = "aot")]
        public string AssociatedObjectType { get; set; }
        
        [JsonProperty(PropertyName = "aoid")]
        public Guid AssociatedObjectRefId { get; set; }

        /// <summary>
        /// A local-only flag that is never serialized. It marks whether the event has already been
        /// sent.
        /// </summary>
        [JsonIgnore]
        public bool IsSynced { get; set; }

        /// <summary>
        /// Each new instance gets a fresh Guid and starts unsynced. Property values set after
        /// construction, such as those from deserialization, replace them.
        /// </summary>
        public GpsEventLog()
        {
            GpsEventLogRefId = Guid.NewGuid();
            IsSynced = false;
        }
    }
}
