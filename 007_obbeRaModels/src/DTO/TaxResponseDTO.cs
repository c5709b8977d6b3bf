using System;
using System.Collections.Generic;
using System.Linq;

namespace obbeRa.Models.DTO
{
    /// <summary>
    /// Tax result for one order line, matched to the request by line_ref_id and line_num.
    /// </summary>
    public class TaxResponseDTO
    {
        public TaxResponseDTO()
        {
            // Starts empty so a line with no tax parts gives an empty list rather than null.
            tax_parts = new List<TaxResponsePartDTO>();
        }
        public Guid line_ref_id { get; set; }

        /// <summary>
        /// The line number, so the client can sync and display calculated responses
        /// </summary>
        public int line_num { get; set; }

        public string itemID { get; set; }

        public double qty { get; set; }

        /// <summary>
        /// Calculated by the server from (SUM(tax_parts.tax_pct))
        /// </summary>
        public double tax_pct { get; set; }

        /// <summary>
        /// Calculated by the server from (SUM(tax_parts.tax_pct) * qty)
        /// </summary>
        public double tax_amount { get; set; }
        /// <summary>
        /// Not covered by the tax_pct or tax_amount summaries; comes from the response as sent.
        /// </summary>
        public double unit_price { get; set; }
        public double total_price { get; set; }

        /// <summary>
        /// List of the tax parts
        /// </summary>
        public List<TaxResponsePartDTO> tax_parts { get; set; }

    }

    /// <summary>
    /// For enable the calculation/display of tax parts 
    /// </summary>
    public class TaxResponsePartDTO
    {
        public string description { get; set; }
        /// <summary>
        /// Summed over all parts to give the line's tax_pct; for example, parts of 2.5 and 1.5 give
        /// 4.
        /// </summary>
        public double tax_pct { get; set; }
        public double tax_amt { get; set; }

        /// <summary>
        /// 1=Order Qty1, 2=Order Must Qty2, 3=Always Qty3, 4=Order Pcs
        /// </summary>
        public int calculation_method { get; set; }

        /// <summary>
        /// If present, the priority relative to other tax parts in the structure (how they are to be sorted and stacked on the ion invoice
        /// </summary>
        public int tax_priority { get; set; }

        /// <summary>
        /// If present, the priority relative to other tax parts in the structure (how they are to be sorted and stacked on the erp invoice
        /// </summary>
        public int display_order { get; set; }

        /// <summary>
        /// Per-part flag carried as received; nothing in this class applies it to the sums.
        /// </summary>
        public bool is_taxable { get; set; }
    }
}
