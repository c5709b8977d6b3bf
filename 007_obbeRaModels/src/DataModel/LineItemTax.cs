/*
 * Holds one tax line for a detail row, with its type, amount, rate, calculation method, priority
 * and display order, and provides a comparer that sorts tax lines for display.
 */
using Newtonsoft.Json;
using SQLite.Net.Attributes;
using System;
using System.Collections.Generic;

namespace obbeRa.Models.DataModel
{
    public class LineItemTax
    {
        [PrimaryKey, AutoIncrement, JsonIgnore]
        public int? ID { get; set; }
        public Guid DetailRefId { get; set; }
        public string TaxType { get; set; }
        public double TaxAmount { get; set; }
        public double TaxRate { get; set; }

        /// <summary>
        /// The explicit numbers are the stored and serialized values, so reordering the members
        /// would not change them.
        /// </summary>
        public enum TaxCalculationMethods
        {
            ValueBased = 0, QuantityBased = 1, Flat = 2
        }

        public TaxCalculationMethods CalculationMethod { get; set; }

        public int Priority { get; set; }

        public int DisplayOrder { get; set; }

        public bool IsTaxable { get; set; }

        /// <summary>
        /// A new tax line defaults to quantity-based calculation, with priority and display order
        /// 0.
        /// </summary>
        public LineItemTax()
        {
            Priority = 0;
            DisplayOrder = 0;
            CalculationMethod = TaxCalculationMethods.QuantityBased;
        }
    }

    /// <summary>
    /// Sorts by DisplayOrder in ascending order. A null line counts as order 0, so it ties with any
    /// line whose order is 0.
    /// </summary>
    public class TaxLineComparer : IComparer<LineItemTax>
    {
        public int Compare(LineItemTax x, LineItemTax y)
        {
            return ((x?.DisplayOrder ?? 0).CompareTo(y?.DisplayOrder ?? 0));
        }
    }
}
