using System;
using SQLite.Net.Attributes;

namespace obbeRa.Models.DataModel
{
    /// <summary>
    /// A reading taken on an asset (meter, gauge, odometer) for an order, load or trip.
    /// </summary>
    public class AssetReading
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        [Indexed]
        public Guid AssociatedObjectRefId { get; set; }
        public Guid AssetRefId { get; set; }
        public string ReadingType { get; set; }
        public double ReadingValue { get; set; }
        public DateTimeOffset ReadingTime { get; set; }
        public string Comment { get; set; }
        public bool IsSynced { get; set; }
    }
}
