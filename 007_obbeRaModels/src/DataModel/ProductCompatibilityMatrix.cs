/*
 * Stores, per item subgroup, one compatible subgroup along with whether a tank wash or an empty
 * tank is required. Rows are looked up by ItemSubGroup.
 */
using System;
using SQLite.Net.Attributes;

namespace obbeRa.Models.DataModel
{
    public class ProductCompatibilityMatrix
    {
        [PrimaryKey]
        [AutoIncrement]
        public int? ID { get; set; }

        public Guid ProductCompatibilityRefId { get; set; }

        [Indexed]
        public string ItemSubGroup { get; set; }

        public string CompatibleSubGroup { get; set; }

        public bool RequiresTankWash { get; set; }

        public bool RequiresEmptyTank { get; set; }
    }
}
