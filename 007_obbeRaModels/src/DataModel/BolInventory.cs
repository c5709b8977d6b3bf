using System;
using SQLite.Net.Attributes;

namespace obbeRa.Models.DataModel
{
    /// <summary>
    /// Quantity of one product still on the truck under one bill of lading.
    /// </summary>
    public class BolInventory
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        [Indexed]
        public Guid ItemRefId { get; set; }
        public string BOLNumber { get; set; }
        public double Quantity { get; set; }
        public DateTimeOffset OpenDate { get; set; }
    }
}
