/*
 * Records one asset filling against an order detail: the quantity, begin and end totalizer
 * readings with their times, the location and the fill flags. The record is stored in SQLite and
 * serialized to JSON. The constructor assigns a new ref id and defaults to a full, non-tank fill.
 * FixupFillingRecord may raise Quantity to the totalizer difference and reports what changed.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using SQLite.Net.Attributes;

namespace obbeRa.Models.DataModel
{
    public class AssetFillingRecord
    {
        public const string EntityType = "FuelOrderDetailInventoryEntity";

        /// <summary>
        /// New records start full at PctFull 1, marked as neither a drop sale nor a tank, with an
        /// empty reading list and a fresh Guid.
        /// </summary>
        public AssetFillingRecord()
        {
            AssetReadings = new List<Tuple<string, double>>();
            AssetFillingRecordRefId = Guid.NewGuid();
            IsDropSale = false;
            IsFull = true;
            IsTank = false;
            PctFull = 1;
        }

        /// <summary>
        /// Fixup the filling record using this logic
        /// * If the BeginTotalizer is > 0
        /// * And EndTotalizer - BeginTotalizer is > 0 but < 20,000
        ///     * And EndTotalizer - BeginTotalizer is greater than the original quantity
        /// * Set the quantity equal to (EndTotalizer - BeginTotalizer)
        /// </summary>
        public Tuple<bool,double,double> FixupFillingRecord()
        {
            // Rounding to one decimal uses Math.Round's default to-even midpoint rule. For
            // example, Begin 1000 and End 1150.04 give 150. With Quantity 120 the tuple is (true,
            // 120, 150) and Quantity becomes 150; with Quantity 160 it is (false, 160, 0) and
            // nothing changes.
            double totalizerDiff = Math.Round(EndTotalizer - BeginTotalizer, 1);
            // A zero BeginTotalizer never triggers the adjustment, even when the difference is in
            // range.
            if (totalizerDiff > 0 && totalizerDiff < 20000 && BeginTotalizer > 0 && (totalizerDiff > Quantity))
            {
                var origQuantity = Quantity;
                Quantity = totalizerDiff;
                return new Tuple<bool, double, double>(true, origQuantity, totalizerDiff);
            }
            else
            {
                return new Tuple<bool, double, double>(false, Quantity, 0);
            }
            
        }

        [JsonIgnore]
        [PrimaryKey]
        [AutoIncrement]
        public int? ID { get; set; }

        [Indexed]
        public Guid AssetFillingRecordRefId { get; set; }

        [Indexed]
        public Guid OrderDetailRefId { get; set; }
        public Guid ItemRefId { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        [Indexed]
        public Guid? AssetRefId { get; set; }
        public string AssetBarcode { get; set; }
        public string CustomerAssetId { get; set; }

        public string UnitNumber { get; set; }
        public string AssetDescription { get; set; }
        public double Quantity { get; set; }
        public double BeginTotalizer { get; set; }

        public DateTime StartTime { get; set; }
        public double EndTotalizer { get; set; }

        public DateTime EndTime { get; set; }

        public bool IsManual { get; set; }

        public bool IsFull { get; set; }

        public float PctFull { get; set; }

        [JsonIgnore]
        public bool IsDropSale { get; set; }

        public string Compartment { get; set; }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        /// <summary>
        /// Returns "(m)" when IsManual is set, otherwise "(a)".
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public string Mode
        {
            get
            {
                if (IsManual) return "(m)";
                else return "(a)";
            }
        }

        [JsonIgnore]
        [Ignore]
        public string FullString
        {
            get
            {
                if (IsFull) return "full"; else return "";
            }
        }

        /// <summary>
        /// Excluded from JSON but still stored as a SQLite column, as are Capacity and IsDropSale.
        /// </summary>
        [JsonIgnore]
        public string BolNumber { get; set; }
        public int? MeterSaleNumber { get; set; }
        public int MeterNumber { get; set; }
        [JsonIgnore]
        public decimal Capacity { get; set; }
        public bool IsTank { get; set; }
        public bool WasScanned { get; set; }
        public string Comments { get; set; }

        /// <summary>
        /// Neither persisted nor serialized, so the readings last only in memory.
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public List<Tuple<string, double>> AssetReadings { get; set; }
    }

}
