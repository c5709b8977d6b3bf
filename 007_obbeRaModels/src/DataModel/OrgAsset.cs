/*
 * Describes an asset at a site. Its compartments are kept as a JSON string column,
 * CompartmentsString, whose setter parses them into the in-memory Compartments list. Nullable
 * flags are left out of JSON when unset.
 */
using System;
using System.Collections.Generic;
using obbeRa.Models.DTO;
using Newtonsoft.Json;
using SQLite.Net.Attributes;

namespace obbeRa.Models.DataModel
{
    public class OrgAsset
    {
        private string _compartmentString;

        [AutoIncrement]
        [PrimaryKey]
        public int ID { get; set; }

        [Indexed]
        public Guid AssetRefId { get; set; }

        public Guid SiteRefId { get; set; }

        [Indexed]
        public string AssetID { get; set; }

        public string AssetBarcode { get; set; }

        public string Description { get; set; }

        public string Type { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public int? RegisterCount { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public bool? IsMetered { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public bool? HasObc { get; set; }

        public string Obc { get; set; }

        public string ObcSsid { get; set; }

        public string ObcPassword { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public bool? UseNet { get; set; }

        /// <summary>
        /// This is the stored and serialized form of the compartments. Each assignment reparses it
        /// into Compartments, and assigning Compartments directly does not update this string.
        /// </summary>
        public string CompartmentsString
        {
            get => _compartmentString;
            set
            {
                _compartmentString = value;
                // A null or empty string yields an empty list rather than null.
                if (string.IsNullOrEmpty(_compartmentString))
                {
                    Compartments = new List<OrgAssetCompartmentDto>();
                    return;
                }

                try
                {
                    Compartments = JsonConvert.DeserializeObject<List<OrgAssetCompartmentDto>>(_compartmentString);
                }
                catch
                {
                    Compartments = new List<OrgAssetCompartmentDto>();
                }
            }
        }

        [Ignore] [JsonIgnore]
        public List<OrgAssetCompartmentDto> Compartments { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public bool? UseAllCalibrations { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public bool? IsTransport { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public bool? HasMixedMeters { get; set; }
    }
}
