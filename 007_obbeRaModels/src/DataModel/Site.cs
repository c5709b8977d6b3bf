/*
 * Describes a customer site with its address and coordinates.
 */
using System;
using SQLite.Net.Attributes;

namespace obbeRa.Models.DataModel
{
    public class Site
    {
        public Site()
        {
        }

        public int ID { get; set; }

        public Guid SiteRefId { get; set; }
    
        public string Name { get; set; }

        public string SiteID { get; set; }

        public string Address1 { get; set; }

        public string Address2 { get; set; }

        public string City { get; set; }

        public string State { get; set; }

        public string Zip { get; set; }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public DateTime ChangeStamp { get; set; }

        /// <summary>
        /// Returns Name as it is, so a site without a name shows as null in a list.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
