/*
 * Stores a fuel vendor as a SQLite row, along with the time of its last change.
 */
using SQLite.Net.Attributes;
using System;

namespace obbeRa.Models.DataModel
{
    public class FuelVendor
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }

        public Guid VendorRefId { get; set; }
        public string VendorName { get; set; }
        public DateTime ChangeStamp { get; set; }

        /// <summary>
        /// Lets list controls and string formatting show the vendor's name.
        /// </summary>
        public override string ToString()
        {
            return VendorName;
        }
    }
}
