/*
 * Links a terminal to one supplier. TerminalRefId is indexed, so lookups go by terminal.
 */
using System;
using SQLite.Net.Attributes;

namespace obbeRa.Models.DataModel
{
    public class TerminalSupplier
    {
        [PrimaryKey]
        [AutoIncrement]
        public int? ID { get; set; }

        [Indexed]
        public Guid TerminalRefId { get; set; }

        public Guid SupplierRefId { get; set; }
    }
}
