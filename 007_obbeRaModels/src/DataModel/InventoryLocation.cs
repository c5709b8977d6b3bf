/*
 * Stores a named inventory location as a SQLite row, with an optional link to an owning object and
 * to a category; its display text is its name.
 */
using System;
using SQLite.Net.Attributes;

namespace obbeRa.Models.DataModel
{
    public class InventoryLocation
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }

        public Guid InventoryLocationRefId { get; set; }
        public string Name { get; set; }

        /// <summary>
        /// Nullable and indexed, so locations can be looked up by the object they belong to, and a
        /// location may belong to none.
        /// </summary>
        [Indexed]
        public Guid? AssociatedObjectRefId { get; set; }

        public Guid? CategoryLookupRefId { get; set; }
        public DateTime ChangeStamp { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
