/*
 * Links a depot to a terminal by their reference Guids as one SQLite row per pair.
 */
using SQLite.Net.Attributes;
using System;

namespace obbeRa.Models.DataModel
{
    public class DepotTerminal
    {
        [PrimaryKey, AutoIncrement]
        public int? ID { get; set; }

        /// <summary>
        /// Indexed so that all terminals of one depot can be looked up quickly.
        /// </summary>
        [Indexed]
        public Guid DepotRefId { get; set; }

        public Guid TerminalRefId { get; set; }
    }
}
