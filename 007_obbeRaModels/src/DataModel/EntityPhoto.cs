/*
 * Links a photo to an entity, by both its string ID and its reference Guid, as a SQLite row.
 */
using System;
using SQLite.Net.Attributes;

namespace obbeRa.Models.DataModel
{
    public class EntityPhoto
    {
        public EntityPhoto()
        {
        }

        [PrimaryKey, AutoIncrement]
        public int? ID { get; set; }

        public string EntityId { get; set; }

        public Guid EntityRefId { get; set; }
    }
}
