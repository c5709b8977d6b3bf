/*
 * Records a photo attached to a parent record, which is named by ParentRefId plus a type string.
 * Each new photo gets its own FileRefId.
 */
using System;
using Newtonsoft.Json;
using SQLite.Net.Attributes;

namespace obbeRa.Models.DataModel
{
    public class Photo
    {
        /// <summary>
        /// These are string constants naming the parent kinds. ParentType is a plain string and is
        /// not checked against them.
        /// </summary>
        public static readonly string PARENT_TYPE_TRIP = "trip";
        public static readonly string PARENT_TYPE_ORDER = "order";
        public static readonly string PARENT_TYPE_LOAD = "load";
        public static readonly string PARENT_TYPE_ASSET = "asset";
        public static readonly string PARENT_TYPE_ACTIVITY = "activity";

        public Photo()
        {
            FileRefId = Guid.NewGuid();
        }

        [PrimaryKey]
        [AutoIncrement]
        public int ID { get; set; }

        /// <summary>
        /// FileData is not stored in the table but is included in JSON, while FilePath is stored
        /// locally but excluded from JSON.
        /// </summary>
        [Ignore]
        public string FileData { get; set; }

        [JsonIgnore]
        public string FilePath { get; set; }

        public Guid FileRefId { get; set; }

        public Guid ParentRefId { get; set; }

        public string FileName { get; set; }

        public string Description { get; set; }

        public string ParentType { get; set; }

        /// <summary>
        /// Serialized under the JSON name "category".
        /// </summary>
        [JsonProperty("category")]
        public string PhotoType { get; set; }

        public bool Synced { get; set; }
    }
}
