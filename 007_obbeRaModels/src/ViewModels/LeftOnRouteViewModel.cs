/*
 * Flat record of an item's quantity still on the route, with its group, subgroup, unit and EPA
 * code.
 */
using System;

namespace obbeRa.Models.ViewModels
{
    public class LeftOnRouteViewModel
    {
        public Guid ItemRefId { get; set; }
        public string ItemID { get; set; }
        public string ItemDescription { get; set; }
        public string Group { get; set; }
        public string SubGroup { get; set; }
        public string UOM { get; set; }
        public double QtyOnRoute { get; set; }
        public string EpaCode { get; set; }
    }
}
