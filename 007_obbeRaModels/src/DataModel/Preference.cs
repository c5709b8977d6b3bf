/*
 * Stores one key/value preference row scoped to a parent record. Key is indexed for lookups.
 */
using System;
using SQLite.Net.Attributes;

namespace obbeRa.Models.DataModel
{
    public class Preference
    {
        [PrimaryKey]
        [AutoIncrement]
        public int ID { get; set; }

        public Guid PreferenceRefId { get; set; }

        public Guid ParentRefId { get; set; }

        [Indexed]
        public string Key { get; set; }

        public string Value { get; set; }

        public DateTime ChangeStamp { get; set; }
    }
}
