/*
 * Stores an organization's contact details and logo bytes, and offers the logo as base64 for
 * display.
 */
using System;
using Newtonsoft.Json;
using SQLite.Net.Attributes;

namespace obbeRa.Models.DataModel
{
    public class Organization
    {
        [PrimaryKey]
        [AutoIncrement]
        public int ID { get; set; }

        public Guid OrgRefid { get; set; }

        public string Name { get; set; }

        public string Website { get; set; }

        public string Phone { get; set; }

        public string Addr1 { get; set; }

        public string Addr2 { get; set; }

        public string City { get; set; }

        public string State { get; set; }

        public string Zip { get; set; }

        public Byte[] Logo { get; set; }

        [JsonIgnore]
        public string Base64LogoString
        {
            get {
                // Both a null and a zero-length logo give string.Empty. Json.NET already writes
                // the Logo byte array as base64, so this copy is excluded from JSON.
                if ((Logo?.Length ?? 0) > 0)
                {
                    return Convert.ToBase64String(Logo);
                }
                else
                {
                    return string.Empty;
                }
            }
        }
    }
}
