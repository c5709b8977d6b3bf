/*
 * Stored order row of a trip, keyed by OrderRefId and linked to its trip by TripRefId, with
 * customer, billing, location, pricing and payment fields. Its lines live in OrderDetail rows, so
 * OrderDetails starts empty and the caller must fill it. Status is derived from the base class's
 * Rta and Rtd together with IsRejected, and both IsStarted and IsComplete read it. The copy
 * constructor makes a new device-created order with copied lines, and GetFullAddress formats the
 * address over two lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using SQLite.Net.Attributes;
using Xamarin.Essentials;

namespace obbeRa.Models.DataModel
{
    /// <summary>
    /// Customer order (a delivery stop) of a trip. Its lines are stored in OrderDetail.
    /// </summary>
    public class Order : ArriveDepartBase, Interfaces.ICompletable, Interfaces.IFormsObjectContext
    {
        public const string EntityType = "Order";

        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        [Indexed]
        public Guid TripRefId { get; set; }
        [Indexed]
        public Guid OrderRefId { get; set; }
        public string OrderNo { get; set; }
        public string AlternateOrderNo { get; set; }
        public string OrderType { get; set; }
        public string OrderStatus { get; set; }
        public DateTime OrderDate { get; set; }
        public DateTime? DeliveryScheduledDatetime { get; set; }
        public string Instructions { get; set; }
        public string OrderNotes { get; set; }
        public string SalesmanName { get; set; }
        public string ShipmentNumber { get; set; }
        public string ShipperTerminal { get; set; }
        public string ExternalID { get; set; }

        public Guid CustomerRefId { get; set; }
        public string CustName { get; set; }
        public string CustAccountNo { get; set; }
        public string ParentAccountNumber { get; set; }
        public string CustomerEmail { get; set; }
        public bool SendEmailReceipts { get; set; }
        public string PreferredCulture { get; set; }
        public string Phone { get; set; }
        public string Addr1 { get; set; }
        public string Addr2 { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }
        public string BillName { get; set; }
        public string BillAddr1 { get; set; }
        public string BillAddr2 { get; set; }
        public string BillCity { get; set; }
        public string BillState { get; set; }
        public string BillZip { get; set; }
        public double? CustomerLatitude { get; set; }
        public double? CustomerLongitude { get; set; }
        public int? Radius { get; set; }
        public double? Latitude { get; set; }
        public double? Longitude { get; set; }

        public bool IsRequiredCod { get; set; }
        public bool ShowPrice { get; set; }
        public bool GetItemPricing { get; set; }
        public bool AllowBackOrder { get; set; }
        public bool PricingError { get; set; }
        public decimal? AmountPaid { get; set; }
        public string PaymentId { get; set; }
        public string SignedBy { get; set; }
        public byte[] b64Signature { get; set; }
        public int GeofenceWarnings { get; set; }

        public DateTime ChangeStamp { get; set; }
        public DateTime ServerChangeStamp { get; set; }
        public bool IsSynced { get; set; }
        public bool CreatedOnDevice { get; set; }
        public bool IsRejected { get; set; }

        /// <summary>
        /// Details are not stored in this table and must be loaded separately.
        /// </summary>
        [Ignore]
        public List<OrderDetail> OrderDetails { get; set; }

        /// <summary>
        /// This is neither stored nor serialized, unlike OrderDetails, which is kept out of the
        /// table but still written to JSON; it stays null until assigned.
        /// </summary>
        [Ignore, JsonIgnore]
        public List<OrderDetail> Products { get; set; }

        [Ignore, JsonIgnore]
        public List<OrderDetail> ServiceCharges { get; set; }

        [Ignore, JsonIgnore]
        public OrderStatuses Status
        {
            get
            {
                // Times at or before one day past DateTime.MinValue count as unset.
                var defaultDateTime = DateTime.MinValue.AddDays(1);
                // Checks run in rising precedence and each later match overwrites the earlier one,
                // so Rejected beats Delivered, which beats Started. For example, Rta set to today
                // with Rtd equal to DateTime.MinValue gives Started, because MinValue is not after
                // MinValue plus one day.
                var status = OrderStatuses.NotStarted;
                if (Rta.HasValue && Rta.Value > defaultDateTime) status = OrderStatuses.Started;
                if (Rtd.HasValue && Rtd.Value > defaultDateTime) status = OrderStatuses.Delivered;
                if (IsRejected) status = OrderStatuses.Rejected;
                return status;
            }
        }

        [JsonIgnore]
        public bool IsStarted => Status != OrderStatuses.NotStarted;

        /// <summary>
        /// Delivered and Rejected orders both count as complete;
        /// DeliveryDb.GetUndeliveredOrderDetails keeps only lines of orders where this is false.
        /// </summary>
        [JsonIgnore]
        public bool IsComplete => Status == OrderStatuses.Delivered || Status == OrderStatuses.Rejected;

        /// <summary>
        /// An alternate number that is null, empty or whitespace-only falls back to OrderNo.
        /// </summary>
        [JsonIgnore]
        public string OrderNumberDisplay => string.IsNullOrWhiteSpace(AlternateOrderNo) ? OrderNo : AlternateOrderNo;

        /// <summary>
        /// Addr2 is left out and blank parts are dropped, so Addr1 A, an empty City, State C and
        /// Zip D give A,C,D.
        /// </summary>
        [JsonIgnore]
        public string AddressForGeocoding => string.Join(",", new[] { Addr1, City, State, Zip }.Where(p => !string.IsNullOrWhiteSpace(p)));

        /// <summary>
        /// This uses the customer coordinates, not Latitude and Longitude; a missing one becomes 0,
        /// which still yields a Location.
        /// </summary>
        [JsonIgnore]
        public Placemark DestinationForNavigation => new Placemark()
        {
            Location = new Location(CustomerLatitude ?? 0, CustomerLongitude ?? 0),
            FeatureName = CustName,
            Thoroughfare = Addr1,
            Locality = City,
            AdminArea = State,
            PostalCode = Zip
        };

        /// <summary>
        /// RefId and ObjectRefId both return OrderRefId.
        /// </summary>
        [JsonIgnore]
        public Guid RefId => OrderRefId;

        [JsonIgnore]
        public Guid ObjectRefId => OrderRefId;

        [JsonIgnore]
        string Interfaces.IFormsObjectContext.AssociatedObjectType => EntityType;

        /// <summary>
        /// ObjectId is the raw OrderNo, not OrderNumberDisplay.
        /// </summary>
        [JsonIgnore]
        public string ObjectId => OrderNo;

        /// <summary>
        /// Empty unless both coordinates are set; otherwise each is written with five decimals in
        /// the current culture. For example, 1.5 and -2 give 1.50000,-2.00000 where the decimal
        /// separator is a dot.
        /// </summary>
        [JsonIgnore]
        public string PositionString => Latitude == null || Longitude == null ? string.Empty : $"{Latitude:F5},{Longitude:F5}";

        public Order()
        {
            // Only OrderDetails is created here; Products and ServiceCharges stay null.
            OrderDetails = new List<OrderDetail>();
        }

        /// <summary>
        /// A new, not started order for the same customer and lines as the given one.
        /// </summary>
        public Order(Order order) : this()
        {
            // The new OrderRefId must be set before the detail copying at the end, which parents
            // each copied line to it.
            OrderRefId = Guid.NewGuid();
            TripRefId = order.TripRefId;
            OrderNo = order.OrderNo;
            AlternateOrderNo = order.AlternateOrderNo;
            OrderType = order.OrderType;
            // OrderDate is local time, while ChangeStamp below is UTC.
            OrderDate = DateTime.Now;
            Eta = order.Eta;
            Etd = order.Etd;
            Instructions = order.Instructions;
            SalesmanName = order.SalesmanName;
            CustomerRefId = order.CustomerRefId;
            CustName = order.CustName;
            CustAccountNo = order.CustAccountNo;
            ParentAccountNumber = order.ParentAccountNumber;
            CustomerEmail = order.CustomerEmail;
            SendEmailReceipts = order.SendEmailReceipts;
            PreferredCulture = order.PreferredCulture;
            Phone = order.Phone;
            Addr1 = order.Addr1;
            Addr2 = order.Addr2;
            City = order.City;
            State = order.State;
            Zip = order.Zip;
            BillName = order.BillName;
            BillAddr1 = order.BillAddr1;
            BillAddr2 = order.BillAddr2;
            BillCity = order.BillCity;
            BillState = order.BillState;
            BillZip = order.BillZip;
            CustomerLatitude = order.CustomerLatitude;
            CustomerLongitude = order.CustomerLongitude;
            Radius = order.Radius;
            IsRequiredCod = order.IsRequiredCod;
            ShowPrice = order.ShowPrice;
            GetItemPricing = order.GetItemPricing;
            AllowBackOrder = order.AllowBackOrder;
            // Rta, Rtd, IsRejected, OrderStatus, payment, signature, Latitude and Longitude are
            // not copied, so the copy's Status is NotStarted and its PositionString is empty.
            CreatedOnDevice = true;
            ChangeStamp = DateTime.UtcNow;
            // Each line is rebuilt through the OrderDetail copy constructor with the new
            // OrderRefId; if the source's OrderDetails is null, Select throws
            // ArgumentNullException.
            OrderDetails = order.OrderDetails.Select(d => new OrderDetail(OrderRefId, d)).ToList();
        }

        public string GetFullAddress()
        {
            // Same layout as Load and Activity: street, then city, state and zip on a new line.
            var fullAddress = Addr1?.Trim();
            // Addr1 A, City B, State C and Zip D give A, a newline, then B C D. A null Addr1
            // leaves the text starting with the newline, and a null City or State leaves only its
            // separating space.
            fullAddress += "\n" + City?.Trim() + " " + State?.Trim() + " " + Zip;
            // Only the two-character text backslash-n, such as one stored inside Addr1, is
            // replaced; the real newline added above stays a bare line feed.
            return fullAddress.Replace("\\n", Environment.NewLine);
        }
    }
}
