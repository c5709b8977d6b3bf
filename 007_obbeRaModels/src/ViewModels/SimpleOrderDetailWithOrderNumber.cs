/*
 * Flat order line joined with its order number and optional ETA, holding item identity,
 * description, unit, ordered quantity, group names and EPA code.
 */
using System;
using obbeRa.Models.DataModel;
using Humanizer;

namespace obbeRa.Models.ViewModels
{
    public class SimpleOrderDetailWithOrderNumber
    {
        public string OrderNumber { get; set; }
        public DateTimeOffset? Eta { get; set; }
        public Guid ItemRefId { get; set; }
        public string ItemID { get; set; }
        public string ItemDescription { get; set; }
        public string UOM { get; set; }
        public double OrderQty { get; set; }
        public string ItemGroupName { get; set; }
        public string ItemSubGroupName { get; set; }
        public string EpaCode { get; set; }
    }
}
