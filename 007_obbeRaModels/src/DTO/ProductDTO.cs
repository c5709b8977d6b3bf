using Newtonsoft.Json;
using System;

namespace obbeRa.Models.DTO
{
    /// <summary>
    /// Product details with optional customer-specific overrides; the Resolved properties pick the
    /// customer value when it has text.
    /// </summary>
    public class ProductDTO
    {
        /// <summary>
        /// Parameterless constructor so the JSON serializer can create the object before filling
        /// its properties.
        /// </summary>
        public ProductDTO()
        {

        }

        /// <summary>
        /// ItemRefID
        /// </summary>
        public Guid ItemRefId { get; set; }

        /// <summary>
        /// The ItemID of the product
        /// </summary>
        public string ItemId { get; set; }

        /// <summary>
        /// Description of the product
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// The Unit of Measure
        /// </summary>
        public string Uom { get; set; }

        /// <summary>
        /// The barcode for the product
        /// </summary>
        public string Barcode { get; set; }

        /// <summary>
        /// The manufacturer of the product
        /// </summary>
        public string Mfg { get; set; }

        /// <summary>
        /// The model of the product
        /// </summary>
        public string Model { get; set; }

        /// <summary>
        /// The Manufacture Suggested Retail Product Price
        /// </summary>
        public decimal Msrp { get; set; }

        /// <summary>
        /// The general notes for the item
        /// </summary>
        public string ItemNotes { get; set; }

        /// <summary>
        /// The product description based on customer language
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string CustomerItemDescription { get; set; }

        /// <summary>
        /// The unit price based on customer pricing
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string CustomerItemPrice { get; set; }

        /// <summary>
        /// The quantity multiplier from pieces to the quantity
        /// </summary>
        public decimal PcsToQtyMultiplier
        {
            get; set;
        }

        /// <summary>
        /// The description of the packaging
        /// </summary>
        public string PkgDesc { get; set; }

        /// <summary>
        /// The Customers Item Number
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string CustomerItemNo { get; set; }

        public string CalibrationNumber { get; set; }

        public string ItemGroupName { get; set; }

        public string ItemSubGroupName { get; set; }
        /// <summary>
        /// Left out of the serialized JSON when null, like the other customer-specific fields
        /// marked this way.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string DOTCode { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string EPACode { get; set; }

        /// <summary>
        /// Code shown for the product: the customer's own item number, falling back to ItemId when
        /// CustomerItemNo is null, empty or only whitespace.
        /// </summary>
        public string ResolvedProductCode
        {
            get
            {
                if (string.IsNullOrWhiteSpace(CustomerItemNo))
                    return ItemId;

                return CustomerItemNo;
            }
        }

        /// <summary>
        /// Name shown for the product: the customer-language description, falling back to
        /// Description when CustomerItemDescription is null, empty or only whitespace.
        /// </summary>
        public string ResolvedProductName
        {
            get
            {
                if (string.IsNullOrWhiteSpace(CustomerItemDescription))
                    return Description;

                return CustomerItemDescription;
            }
        }
    }
}
