/*
 * Holds an order's and customer's reference IDs and numbers together with its line items, each
 * carrying a line reference, line number, item ID and quantity.
 */
using System;
using System.Collections.Generic;

namespace obbeRa.Models.DTO
{
    public class TaxRequestDTO
    {
        public TaxRequestDTO()
        {
            // Starts details empty, so lines can be added without a null check.
            details = new List<TaxRequestLineItemDTO>();
        }
        public Guid order_ref_id { get; set; }
        public Guid customer_ref_id { get; set; }
        public string order_num { get; set; }
        public string acct_num { get; set; }
        public List<TaxRequestLineItemDTO> details { get; set; }
    }

    public class TaxRequestLineItemDTO
    {
        public Guid line_ref_id { get; set; }
        public int line_num { get; set; }
        public string itemID { get; set; }
        public double qty { get; set; }
    }
}
