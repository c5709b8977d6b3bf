/*
 * Describes a terminal location. It provides a display name and an address line for geocoding.
 */
using System;
using Newtonsoft.Json;
using SQLite.Net.Attributes;

namespace obbeRa.Models.DataModel
{
    public class Terminal
    {
        public Terminal()
        {
            // False is also the JSON default, so Json.NET omits DepotTerminal entirely unless it
            // is true.
            DepotTerminal = false;
        }

        public int ID { get; set; }

        public Guid TerminalRefId { get; set; }

        public string Name { get; set; }

        public string TerminalId { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string Address { get; set; }

        public string City { get; set; }

        public string State { get; set; }

        public string Zip { get; set; }

        public double? Latitude { get; set; }

        public double? Longitude { get; set; }

        public string Phone { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]//default is false
        public bool DepotTerminal { get; set; }

        public DateTime ChangeStamp { get; set; }

        /// <summary>
        /// Falls back to TerminalId when Name is null or empty.
        /// </summary>
        public override string ToString()
        {
            if (string.IsNullOrEmpty(Name))
            {
                return TerminalId;
            }

            return Name;
        }

        /// <summary>
        /// Null parts become empty text but their separators remain. For example, a null Address
        /// with Springfield, IL and 62701 gives ", Springfield, IL, 62701".
        /// </summary>
        [JsonIgnore]
        public string AddressForGeocoding => Address + ", " + City + ", " + State + ", " + Zip;
    }
}
