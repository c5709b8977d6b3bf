using System;
using SQLite.Net.Attributes;

namespace obbeRa.Models.DataModel
{
    /// <summary>
    /// Quantity of one product in one compartment of the truck.
    /// </summary>
    public class CompartmentInventory
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        [Indexed]
        public Guid ItemRefId { get; set; }
        public string Compartment { get; set; }
        public double Quantity { get; set; }
        public DateTimeOffset ChangeStamp { get; set; }
    }
}
