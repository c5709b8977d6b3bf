/*
 * Attaches a named tag to any object by its reference ID, which is indexed.
 */
using System;
using SQLite.Net.Attributes;

namespace obbeRa.Models.DataModel
{
    public class Tag
    {
        public Tag()
        {
        }

        public int ID { get; set; }

        public Guid TagRefId { get; set; }

        public string Name { get; set; }

        [Indexed]
        public Guid AssociatedObjectRefId { get; set; }

        public DateTime ChangeStamp { get; set; }
    }
}
