/*
 * Stores a customer record in the local SQLite database, keyed by an auto-increment ID and indexed
 * by its reference Guid, and builds a geofence from the optional location and radius values.
 */
using SQLite.Net.Attributes;
using System;

namespace obbeRa.Models.DataModel
{
    public class Customer
    {
        public static string EntityType = "Customer";

        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }

        [Indexed]
        public Guid CustomerRefId { get; set; }
        public string AccountNumber { get; set; }
        public string ParentAccountNumber { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public bool SendEmailReceipts { get; set; }
        public double? Latitude { get; set; }
        public double? Longitude { get; set; }
        public int? GeofenceRadius { get; set; }

        /// <summary>
        /// Returns null when either coordinate is missing or the radius is null, zero or negative
        /// (for example a radius of 0 gives null); otherwise it builds a new GeoFence on each read.
        /// </summary>
        public GeoFence GeoFence => (Latitude == null || Longitude == null || (GeofenceRadius ?? 0) <= 0) ? null : new GeoFence { Latitude = Latitude.Value, Longitude = Longitude.Value, Radius = GeofenceRadius.Value };
    }
}
