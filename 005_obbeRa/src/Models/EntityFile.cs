/*
 * Serializes to the lower-case JSON keys name, description, type and fileUrl through its
 * JsonProperty attributes; every property is a plain settable string.
 */
using Newtonsoft.Json;

namespace obbeRa.Models
{
    /// <summary>
    /// Represents file that can be attached to entity.
    /// </summary>
    public class EntityFile
    {
        public EntityFile()
        {
            
        }

        [JsonProperty("name")]
        public string FileName { get; set; }

        [JsonProperty("description")]
        public string FileDescription { get; set; }

        [JsonProperty("type")]
        public string FileType { get; set; }

        [JsonProperty("fileUrl")]
        public string FileUrl { get; set; }
    }
}
