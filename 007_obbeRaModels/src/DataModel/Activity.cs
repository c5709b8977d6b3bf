/*
 * Stores a trip activity stop in SQLite and JSON, combining its address, planned and actual
 * coordinates and sync flags with arrival and departure times inherited from ArriveDepartBaseUtc.
 * Completion and status are derived from RtaUTC and RtdUTC, and the rejected flag takes priority
 * over both. The address fields are combined for geocoding, navigation and display.
 */
using System;
using Newtonsoft.Json;
using Prism.Mvvm;
using SQLite.Net.Attributes;
using Xamarin.Essentials;
using obbeRa.Models.Interfaces;

namespace obbeRa.Models.DataModel
{
    public class Activity : ArriveDepartBaseUtc, ICompletable
    {
        public Activity()
        {

        }
        public const string EntityType = "Activity";
        /// <summary>
        /// This is the local SQLite key, and it is excluded from JSON serialization.
        /// </summary>
        [JsonIgnore]
        [PrimaryKey]
        [AutoIncrement]
        public int? ID { get; set; }
        [Indexed]
        public Guid TripRefId { get; set; }
        public Guid ActivityRefId { get; set; }
        public string ActivityID { get; set; }
        public string Description { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Zipcode { get; set; }
        public string DriverNotes { get; set; }
        public string ActivityType { get; set; }

        /// <summary>
        /// Omitted from JSON when null, unlike the actual coordinates below.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public double? Latitude { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public double? Longitude { get; set; }
        public double? ActualLatitude { get; set; }
        public double? ActualLongitude { get; set; }

        public string ExternalID { get; set; }
        [JsonIgnore]
        public bool IsSynced { get; set; }

        [JsonIgnore]
        public bool IsRejected { get; set; }

        [JsonIgnore]
        public Guid RefId { get => ActivityRefId; }

        /// <summary>
        /// Checks only that both times are non-null, whereas ActivityStatus also requires them to
        /// be later than one day after DateTime.MinValue.
        /// </summary>
        [JsonIgnore]
        public bool IsComplete { get => RtaUTC != null && RtdUTC != null; }

        [JsonIgnore]
        public bool IsStarted { get => RtaUTC != null; }

        /// <summary>
        /// Null parts concatenate as empty, so the comma separators stay in place.
        /// </summary>
        [JsonIgnore]
        public string AddressForGeocoding => Address + ", " + City + ", " + State + ", " + Zipcode;

        /// <summary>
        /// Missing coordinates become 0,0 in the placemark.
        /// </summary>
        [JsonIgnore]
        public Placemark DestinationForNavigation =>
            new Placemark()
            {
                Location = new Location(Latitude ?? 0, Longitude ?? 0),
                FeatureName = ActivityType,
                Thoroughfare = Address,
                Locality = City,
                AdminArea = State,
                PostalCode = Zipcode
            };

        [Ignore]
        [JsonIgnore]
        public ActivityStatuses ActivityStatus
        {
            get
            {
                // Times at or before this threshold count as unset, so a placeholder minimum date
                // does not mark the activity started or complete.
                var date = DateTime.MinValue.AddDays(1);
                var status = ActivityStatuses.NotStarted;

                if (RtaUTC != null)
                {
                    if (RtaUTC.Value > date)
                    {
                        status = ActivityStatuses.Started;
                    }
                };

                if (RtdUTC != null)
                {
                    if (RtdUTC.Value > date)
                    {
                        status = ActivityStatuses.Complete;
                    }
                };

                // Rejected overrides any arrival or departure status.
                if (IsRejected)
                {
                    status = ActivityStatuses.Rejected;
                }

                return status;
            }

        }

        public string GetFullAddress()
        {
            // Null address parts add nothing. The literal two-character sequence backslash-n is
            // then turned into Environment.NewLine, while the real newline added here is left
            // untouched.
            string fullAddress = Address?.Trim();
            fullAddress += "\n" + City?.Trim() + " " + State?.Trim() + " " + Zipcode;
            fullAddress = fullAddress.Replace("\\n", Environment.NewLine);
            return fullAddress.ToString();
        }
    }
}
