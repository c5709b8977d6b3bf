/*
 * Holds one customer contact, linked to its customer through CustomerRefId, with phone, email and
 * WhatsApp details and per-channel flags for the ASN, POD and OTW messages; the record is a SQLite
 * row and is also serialized to JSON.
 */
using Newtonsoft.Json;
using SQLite.Net.Attributes;
using System;

namespace obbeRa.Models.DataModel
{
    public class CustomerContact
    {
        [PrimaryKey, AutoIncrement]
        public int? ID { get; set; }

        public Guid ContactRefId { get; set; }
        public Guid CustomerRefId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }

        [JsonIgnore]
        public string ContactName
        {
            get
            {
                // Null name parts become empty strings, so a missing FirstName with LastName "Ray"
                // gives " Ray".
                var contactName = FirstName + " " + LastName;
                // A contact with no ID has not been stored in the local table yet, so its email is
                // shown as its name.
                if (ID == null)
                    contactName = Email;

                return contactName;
            }
        }

        public string WorkPhone { get; set; }
        public string MobilePhone { get; set; }
        public string Email { get; set; }
        public string WhatsAppNumber { get; set; }
        public bool EmailASN { get; set; }
        public bool EmailPOD { get; set; }
        public bool EmailOTW { get; set; }
        public bool TextASN { get; set; }
        public bool TextPOD { get; set; }
        public bool TextOTW { get; set; }
        public bool WhatsAppASN { get; set; }
        public bool WhatsAppPOD { get; set; }
        public bool WhatsAppOTW { get; set; }
        /// <summary>
        /// Left out of JSON only; it is still stored as a SQLite column.
        /// </summary>
        [JsonIgnore]
        public bool CreatedOnMobile { get; set; }
    }
}
