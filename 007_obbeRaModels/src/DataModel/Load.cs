/*
 * Represents one load on a trip at a terminal: a SQLite row plus JSON data with cached terminal
 * details. It works out its status from the arrival and departure times inherited from
 * ArriveDepartBase and from the rejection flag, and exposes completion and form-context identity
 * through the two interfaces. It also builds address text for geocoding and display, and a
 * Placemark for navigation.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using SQLite.Net.Attributes;
using Xamarin.Essentials;

namespace obbeRa.Models.DataModel
{
    public class Load : ArriveDepartBase, Interfaces.ICompletable, Interfaces.IFormsObjectContext
    {
        public const string EntityType = "Load";

        [PrimaryKey, AutoIncrement]
        public int? ID { get; set; }
        [Indexed]
        public Guid TripRefId { get; set; }
        public Guid LoadRefId { get; set; }
        public string TicketId { get; set; }
        public DateTime? LoadDateTime { get; set; }
        public string Comments { get; set; }
        public string Instructions { get; set; }
        public Guid? TerminalRefId { get; set; }
        public Guid? InventoryLocationRefId { get; set; }

        /// <summary>
        /// The terminal fields are left out of JSON but are still stored as SQLite columns.
        /// </summary>
        [JsonIgnore]
        public string TerminalName { get; set; }

        [JsonIgnore]
        public string TerminalId { get; set; }

        [JsonIgnore]
        public string TerminalAddress { get; set; }

        [JsonIgnore]
        public string TerminalCity { get; set; }

        [JsonIgnore]
        public string TerminalState { get; set; }

        [JsonIgnore]
        public string TerminalZip { get; set; }
        
        [JsonIgnore]
        public string TerminalPhone { get; set; }

        [JsonIgnore]
        public double? TerminalLatitude { get; set; }

        [JsonIgnore]
        public double? TerminalLongitude { get; set; }

        public DateTime ChangeStamp { get; set; }
        public DateTime ServerChangeStamp { get; set; }
        public bool IsSynced { get; set; }
        public bool CreatedOnDevice { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string ExternalID { get; set; }

        public bool IsRejected { get; set; }

        /// <summary>
        /// Not a SQLite column, so the details must be stored and loaded on their own; it is still
        /// included in the JSON.
        /// </summary>
        [Ignore]
        public List<LoadDetail> LoadDetails { get; set; }

        [Ignore, JsonIgnore]
        public LoadStatuses LoadStatus
        {
            get
            {
                // Times at or below one day past DateTime.MinValue count as not set, which covers
                // default DateTime values.
                var defaultDateTime = DateTime.MinValue.AddDays(1);
                var retState = LoadStatuses.NotStarted;

                if (Rta.HasValue && Rta.Value > defaultDateTime) retState = LoadStatuses.Started;
                // Checked after Rta, so a set departure time wins: with both set, the status is
                // Loaded.
                if (Rtd.HasValue && Rtd.Value > defaultDateTime) retState = LoadStatuses.Loaded;

                // Rejection overrides any status worked out from the times.
                if (IsRejected) retState = LoadStatuses.Rejected;

                return retState;
            }
        }

        [JsonIgnore]
        public string AddressForGeocoding
        {
            get
            {
                // Only non-blank parts are added, each with a leading comma, so "1 Main St" with
                // city "Town" and zip "12345" but no state gives "1 Main St,Town,12345".
                var city = (string.IsNullOrWhiteSpace(TerminalCity) ? "" : "," + TerminalCity);
                var state = (string.IsNullOrWhiteSpace(TerminalState) ? "" : "," + TerminalState);
                var zip = (string.IsNullOrWhiteSpace(TerminalZip) ? "" : "," + TerminalZip);
                var addressForGeocoding = TerminalAddress + city + state + zip;
                return addressForGeocoding;
            }
        }

        [JsonIgnore]
        public Placemark DestinationForNavigation
        {
            get
            {
                // Missing coordinates become 0, so a terminal with no location yields a placemark
                // at latitude 0, longitude 0.
                return new Placemark()
                {
                    Location = new Location(TerminalLatitude ?? 0, TerminalLongitude ?? 0),
                    FeatureName = TerminalId,
                    Thoroughfare = TerminalAddress,
                    Locality = TerminalCity,
                    AdminArea = TerminalState,
                    PostalCode = TerminalZip
                };
            }
        }

        [JsonIgnore]
        public bool IsStarted { get { return LoadStatus != LoadStatuses.NotStarted; } }

        [JsonIgnore]
        public bool IsComplete { get { return LoadStatus == LoadStatuses.Loaded || LoadStatus == LoadStatuses.Rejected; } }

        [JsonIgnore]
        public Guid RefId => LoadRefId;

        [JsonIgnore]
        public Guid ObjectRefId => LoadRefId;

        [JsonIgnore]
        string Interfaces.IFormsObjectContext.AssociatedObjectType => EntityType;

        [JsonIgnore]
        public string ObjectId => TicketId;

        public Load()
        {
            // Starts with an empty list, so code can add details to a new load without checking
            // for null.
            LoadDetails = new List<LoadDetail>();
        }

        public string GetFullAddress()
        {
            var returnAddress = TerminalAddress?.Trim();
            // The zip code is not trimmed, unlike the other parts, and null parts become empty
            // strings.
            returnAddress += "\n" + TerminalCity?.Trim() + " " + TerminalState?.Trim() + " " + TerminalZip;

            // This replaces the two-character text backslash-n found in stored values with the
            // platform newline; the "\n" added above is already a real newline and is left
            // unchanged.
            returnAddress = returnAddress.Replace("\\n", Environment.NewLine);

            return returnAddress;
        }
    }
}
