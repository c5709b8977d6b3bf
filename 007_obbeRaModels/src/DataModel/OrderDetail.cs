/*
 * Holds one order line, storing the ordered and delivered amounts both as bulk quantity and as
 * pieces, linked by PcsToQtyMultiplier. IsBulk chooses which pair the Resolved properties read and
 * write. The ResolvedDeliveredQuantity setter writes both delivered fields through
 * CalculateResolvedDeliveredQuantity. Pricing builds a per-unit ExtendedItemPrice, then adds tax
 * on top of price and rounds the sum in CalculateItemTotal. The copy constructor clones a line
 * onto another order, and the attached readings, filling records and taxes travel with it in JSON.
 */
using System;
using System.Collections.Generic;
using obbeRa.Models.Interfaces;
using Newtonsoft.Json;
using SQLite.Net.Attributes;

namespace obbeRa.Models.DataModel
{
    public class OrderDetail : IFormsObjectContext
    {
        public const string EntityType = "OrderDetail";

        /// <summary>
        /// Starts every child list empty so callers can add readings, taxes or meter blocks without
        /// null checks.
        /// </summary>
        public OrderDetail()
        {
            StickReadings = new List<StickReading>();
            AssetFillingRecords = new List<AssetFillingRecord>();
            AssetReadings = new List<AssetReading>();
            Taxes = new List<LineItemTax>();

            MeterBlocks = new List<List<string>>();

            BackorderQuantity = 0;
        }

        /// <summary>
        /// Copies the item, pricing and descriptive fields of detail onto orderRefId under a new
        /// DetailRefId. The database ID, delivered amounts, BOL, barcode, delivery flags and
        /// reasons are not copied, and the readings and taxes start empty from this(). With
        /// zeroOrderedQuantity set, the three ordered amounts become 0 unless detail is
        /// NotToExceed.
        /// </summary>
        public OrderDetail(Guid orderRefId, OrderDetail detail, bool zeroOrderedQuantity = false,
            bool preserveActionId = true) : this()
        {
            DetailRefId = Guid.NewGuid();

            OrderRefId = orderRefId;
            ItemRefId = detail.ItemRefId;
            ItemDesc = detail.ItemDesc;
            ItemID = detail.ItemID;
            ItemGroupName = detail.ItemGroupName;
            ItemSubGroupName = detail.ItemSubGroupName;
            OriginalItemRefId = detail.OriginalItemRefId;
            OriginalItemID = detail.OriginalItemID;
            OriginalItemDesc = detail.OriginalItemDesc;
            OriginalItemGroupName = detail.OriginalItemGroupName;
            OriginalItemSubGroupName = detail.OriginalItemSubGroupName;
            ItemPrice = detail.ItemPrice;
            TaxPct = detail.TaxPct;
            Uom = detail.Uom;
            CustomerItemDescription = detail.CustomerItemDescription;
            CustomerItemNo = detail.CustomerItemNo;
            SalesOrderQuantity = zeroOrderedQuantity && !detail.NotToExceed ? 0 : detail.SalesOrderQuantity;
            OrderQty = zeroOrderedQuantity && !detail.NotToExceed ? 0 : detail.OrderQty;
            OrderPieces = zeroOrderedQuantity && !detail.NotToExceed ? 0 : detail.OrderPieces;
            PcsToQtyMultiplier = detail.PcsToQtyMultiplier;
            PkgDesc = detail.PkgDesc;
            CalibrationNumber = detail.CalibrationNumber;
            LineNum = detail.LineNum;
            ItemNotes = detail.ItemNotes;
            LineNotes = detail.LineNotes;
            DOTCode = detail.DOTCode;
            EPACode = detail.EPACode;
            // When preserveActionId is false, the copy gets the literal "0" rather than null, so
            // the JSON attribute on ActionID still writes it out.
            ActionID = preserveActionId ? detail.ActionID : "0";
            BackorderQuantity = 0;
            NotToExceed = detail.NotToExceed;
        }

        #region Database Fields

        [PrimaryKey]
        [AutoIncrement]
        public int ID { get; set; }

        [Indexed]
        public Guid OrderRefId { get; set; }

        public Guid DetailRefId { get; set; }

        [JsonIgnore]
        public Guid SplitFromDetailRefId { get; set; }

        [Indexed]
        public Guid ItemRefId { get; set; }

        public Guid? OriginalItemRefId { get; set; }

        [JsonIgnore]
        public string OriginalItemID { get; set; }

        [JsonIgnore]
        public string OriginalItemDesc { get; set; }

        public string ItemID { get; set; }

        public string ItemDesc { get; set; }

        public int LineNum { get; set; }

        public double SalesOrderQuantity { get; set; }

        public double OrderQty { get; set; }

        public double OrderPieces { get; set; }

        public double? Qty { get; set; }

        public double? NetQty { get; set; }

        public double? PcsQty { get; set; }

        public decimal ItemPrice { get; set; }

        public string Uom { get; set; }

        public double PcsToQtyMultiplier { get; set; }

        public double TaxPct { get; set; }

        public string PkgDesc { get; set; }

        public string CustomerItemDescription { get; set; }

        public string CustomerItemNo { get; set; }

        public bool IsDelivered { get; set; }

        public string BOL { get; set; }

        public string ItemGroupName { get; set; }

        public string ItemSubGroupName { get; set; }

        [JsonIgnore]
        public string OriginalItemGroupName { get; set; }

        [JsonIgnore]
        public string OriginalItemSubGroupName { get; set; }

        public string CalibrationNumber { get; set; }

        public string Barcode { get; set; }

        public double BackorderQuantity { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string ActionID { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)] 
        public string LineNotes { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)] 
        public string ItemNotes { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string DOTCode { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string EPACode{ get; set; }

        public bool NotToExceed { get; set; }

        [JsonIgnore]
        public double? ItemTotalTax { get; set; }

        [JsonIgnore]
        public double? ItemTotalPrice { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public double? ItemTotal { get; set;}

        public string NonDeliveryReason { get; set; }

        public string BackorderReason { get; set; }

        #endregion

        /// <summary>
        /// Marked both [Ignore] and [JsonIgnore], so it exists only in memory and is lost on any
        /// save or serialize round trip.
        /// </summary>
        [Ignore]
        [JsonIgnore]
        public List<List<string>> MeterBlocks { get; set; }
        
        #region Calculated Slugs
     
        /// <summary>
        /// Has no [Ignore], so SQLite.Net stores it as a column, but it is left out of JSON. Every
        /// Resolved and pricing property below branches on it.
        /// </summary>
        [JsonIgnore]
        public bool IsBulk { get; set; } = false;

        /// <summary>
        /// An original item name wins over the current one when it is set, including when it is an
        /// empty string, because ?? only skips null.
        /// </summary>
        [JsonIgnore]
        public string ResolvedItemSubGroup { get => this.OriginalItemSubGroupName ?? ItemSubGroupName; }

        [JsonIgnore]
        public string ResolvedItemId { get => this.OriginalItemID ?? ItemID; }

        /// <summary>
        /// Harmonizes on-bill and forwarded ordere detail Quantity/Pieces into Resolved Quantity.
        /// </summary>
        [Ignore]
        public double ResolvedOrderedQuanity
        {
            // Reads OrderQty for bulk lines and OrderPieces otherwise. Unlike the delivered side,
            // it does not convert between the two.
            get
            {
                if (IsBulk)
                {
                    return OrderQty;
                }

                return OrderPieces;
            }
        }

        /// <summary>
        /// Returns a displayable ordered quantity without sign indicator.
        /// </summary>
        [Ignore]
        [JsonIgnore]
        public double DisplayedOrderedQuantity => Math.Abs(ResolvedOrderedQuanity);

        /// <summary>
        /// Returns a displayable delivered quantity without sign indicator.
        /// </summary>
        [Ignore]
        [JsonIgnore]
        public double DisplayedDeliveredQuantity => Math.Abs((ResolvedDeliveredQuantity ?? 0));

        /// <summary>
        /// Falls back to ItemID when CustomerItemNo is null or empty. The description below follows
        /// the same rule.
        /// </summary>
        [Ignore]
        [JsonIgnore]
        public string HarmonizedProductCode => !string.IsNullOrEmpty(CustomerItemNo) ? CustomerItemNo : ItemID;

        [Ignore]
        [JsonIgnore]
        public string HarmonizedProductDescription => !string.IsNullOrEmpty(CustomerItemDescription) ? CustomerItemDescription : ItemDesc;

        /// <summary>
        /// Harmonizes on-bill and forwarded order detail Quantity/Pieces into Resolved Quantity.
        /// </summary>
        [Ignore]
        public double? ResolvedDeliveredQuantity
        {
            get
            {
                if (IsBulk)
                {
                    return Qty;
                }

                return PcsQty;
            }
            // Overwrites both Qty and PcsQty at once, so IsBulk and PcsToQtyMultiplier must
            // already hold their final values when this runs. A null value clears both fields, and
            // NetQty is never touched.
            set
            {
                if (value == null)
                {
                    PcsQty = null;
                    Qty = null;
                }
                else
                {
                    var resolvedQuantities = CalculateResolvedDeliveredQuantity(value.Value);

                    Qty = resolvedQuantities.Item2;
                    PcsQty = resolvedQuantities.Item1;
                }
            }
        }

        /// <summary>
        /// Item1 holds pieces and Item2 holds quantity. A multiplier of 0 is treated as 1, which
        /// avoids a division by zero. For example, with a multiplier of 55 and a non-bulk input of
        /// 4, the result is 4 pieces and 220 quantity. With the same multiplier and a bulk input of
        /// 110, it is 2 pieces and 110 quantity.
        /// </summary>
        private Tuple<double, double> CalculateResolvedDeliveredQuantity(double quantity)
        {
            var multiplier = PcsToQtyMultiplier.Equals(0) ? 1 : PcsToQtyMultiplier;
            double? trueQtyDelivered;
            double? truePcsDelivered;

            if (IsBulk)
            {
                trueQtyDelivered = quantity;
                truePcsDelivered = quantity / multiplier;
            }
            else
            {
                truePcsDelivered = quantity;
                trueQtyDelivered = quantity * multiplier;
            }

            return new Tuple<double, double>(truePcsDelivered.Value, trueQtyDelivered.Value);
        }


        [Ignore]
        [JsonIgnore]
        public double? ResolvedNetQtyDelivered
        {
            // Bulk lines report NetQty. Piece lines have no net figure, so PcsQty is returned for
            // them as well.
            get
            {
                if (IsBulk)
                {
                    return NetQty;
                }
                
                return PcsQty;
            }
        }

        [Ignore]
        [JsonIgnore]
        public double? ResolvedGrossQtyDelivered
        {
            get
            {
                if (IsBulk)
                {
                    return Qty;
                }

                return PcsQty;
            }
        }


        /// <summary>
        /// A stored ItemTotal wins; otherwise the total is computed from ResolvedDeliveredQuantity,
        /// with a null quantity counted as 0.
        /// </summary>
        [Ignore]
        [JsonIgnore]
        public double ResolvedItemTotal => ItemTotal ?? CalculateItemTotal(ResolvedDeliveredQuantity ?? 0);

        /// <summary>
        /// TaxPct is a percentage. For example, qty 3 at an extended price of 10 with TaxPct 8
        /// gives 3 × 10 × 0.08 = 2.4.
        /// </summary>
        public double CalculateTax(double qty) => qty * Convert.ToDouble(ExtendedItemPrice) * (TaxPct / 100);

        public double CalculateItemPrice(double qty) => qty * Convert.ToDouble(ExtendedItemPrice);

        /// <summary>
        /// Only the sum is rounded, to 2 places. Continuing the example above, 30 + 2.4 gives 32.4.
        /// </summary>
        public double CalculateItemTotal(double qty) => Math.Round(CalculateItemPrice(qty) + CalculateTax(qty), 2);

        /// <summary>
        /// A negative ordered amount marks a pickup. The Displayed properties strip that sign with
        /// Math.Abs.
        /// </summary>
        [Ignore]
        [JsonIgnore]
        public bool IsPickup => ResolvedOrderedQuanity < 0;

        /// <summary>
        /// Returns a complete 'unit' price for the detail.
        /// </summary>
        /// <remarks>
        /// Contextually, OLD mobile POD uses pieces quantities for delivery but uses order quantity for
        /// calculations. The returned ExtendedItemPrice compensates for these differences.
        /// </remarks>
        [Ignore]
        [JsonIgnore]
        public double ExtendedItemPrice
        {
            // Scales ItemPrice by the pieces-to-quantity multiplier, with 0 treated as 1. For
            // example, a price of 2.50 with a multiplier of 4 gives 10.0 per piece.
            get { 
            var multiplier = PcsToQtyMultiplier.Equals(0) ? 1 : PcsToQtyMultiplier;
            return Convert.ToDouble(ItemPrice) * multiplier;
            }
        }

        [JsonIgnore]
        public Guid ObjectRefId
        {
            get => DetailRefId;
        }

        #endregion

        #region Optimization and reporting additions

        /// <summary>
        /// These are public fields rather than properties, and Json.NET serializes public fields,
        /// so the readings, records and taxes are sent inside the detail's JSON.
        /// </summary>
        public List<StickReading> StickReadings;

        public List<AssetFillingRecord> AssetFillingRecords;

        public List<AssetReading> AssetReadings;

        public List<LineItemTax> Taxes;

        /// <summary>
        /// The explicit implementation reports the shared EntityType constant for the form context.
        /// </summary>
        [JsonIgnore]
        string IFormsObjectContext.AssociatedObjectType => OrderDetail.EntityType;

        /// <summary>
        /// Formats as line number and item, for example "3 - ABC".
        /// </summary>
        [JsonIgnore]   
        public string ObjectId => String.Format("{0} - {1}", LineNum, ItemID);
        #endregion
    }
}
