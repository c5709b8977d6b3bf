using System;
using SQLite.Net.Attributes;

namespace obbeRa.Models.DataModel
{
    /// <summary>
    /// Server lookup value (reasons, categories, sub-types, UOM expansions) of one lookup type.
    /// </summary>
    public class Lookup
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public Guid? LookupRefId { get; set; }
        [Indexed]
        public string LookupType { get; set; }
        public string DataValue { get; set; }
        public string Description { get; set; }
        public int DisplaySequence { get; set; }
        public bool Default { get; set; }

        /// <summary>
        /// Pickers show the description.
        /// </summary>
        public override string ToString()
        {
            return Description;
        }
    }
}
