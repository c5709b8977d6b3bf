/*
 * Stores blend rules, each stating that adding one item to another yields a third. All three item
 * columns are indexed for lookup from any side.
 */
using System;
using SQLite.Net.Attributes;

namespace obbeRa.Models.DataModel
{
    public class ProductBlendingMatrix
    {
        [PrimaryKey]
        [AutoIncrement]
        public int? ID { get; set; }

        public Guid ProductBlendingRefId { get; set; }

        [Indexed]
        public Guid FromItemRefId { get; set; }

        [Indexed]
        public Guid AddItemRefId { get; set; }

        [Indexed]
        public Guid BecomesItemRefId { get; set; }
    }
}
