/*
 * Caches a product from the catalog as a SQLite row with a nullable auto-increment ID and an
 * indexed reference Guid. It can be built from a ProductDTO.
 */
using SQLite.Net.Attributes;
using System;
using obbeRa.Models.DTO;

namespace obbeRa.Models.DataModel
{
    public class Item
    {
        [PrimaryKey, AutoIncrement]
        public int? ID { get; set; }

        [Indexed]
        public Guid ItemRefId { get; set; }

        public string ItemId { get; set; }
        public string Description { get; set; }
        public string Uom { get; set; }
        public string Barcode { get; set; }
        public string ItemNotes { get; set; }
        public float Msrp { get; set; }
        public float Cost { get; set; }
        public string ItemGroupName { get; set; }
        public string ItemSubGroupName { get; set; }
        public string CalibrationNumber { get; set; }
        public string DOTCode { get; set; }
        public string EPACode { get; set; }
        public decimal PcsToQtyMultiplier { get; set; }
        public string PkgDesc { get; set; }
        public DateTime ChangeStamp { get; set; }

        /// <summary>
        /// A null ID marks an item that has not been stored yet.
        /// </summary>
        public Item()
        {
            ID = null;
        }

        /// <summary>
        /// Chains to the parameterless constructor so ID starts null, then copies the DTO fields.
        /// </summary>
        public Item(ProductDTO dto) :this()
        {
            ItemRefId = dto.ItemRefId;
            ItemId = dto.ItemId;
            Description = dto.Description;
            Uom = dto.Uom;
            Barcode = dto.Barcode;
            // The Msrp value is cast to float, which can round it.
            Msrp = (float)dto.Msrp;
            ItemGroupName = dto.ItemGroupName;
            ItemSubGroupName = dto.ItemSubGroupName;
            // ChangeStamp records when this conversion ran, in UTC, not a value taken from the
            // DTO. Cost is not copied and stays 0.
            ChangeStamp = DateTime.UtcNow;
            CalibrationNumber = dto.CalibrationNumber;
            PcsToQtyMultiplier = dto.PcsToQtyMultiplier;
            PkgDesc = dto.PkgDesc;
            ItemNotes = dto.ItemNotes;
            EPACode = dto.EPACode;
            DOTCode = dto.DOTCode;
        }
    }
}
