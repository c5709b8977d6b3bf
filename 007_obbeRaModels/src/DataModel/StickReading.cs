/*
 * Records a tank stick reading taken before and after delivery for one order detail. It turns the
 * numeric readings into fraction text for display.
 */
using System;
using Fractions;
using Newtonsoft.Json;
using SQLite.Net.Attributes;

namespace obbeRa.Models.DataModel
{
    public class StickReading
    {
        /// <summary>
        /// Both timestamps start at the same creation instant, so ReadingDate is never null-driven
        /// on a new reading.
        /// </summary>
        public StickReading()
        {
            StickReadingRefId = Guid.NewGuid();
            AfterReadingDateTime = BeforeReadingDateTime = DateTime.Now;
        }

        public StickReading(Guid detailRefId) : this()
        {
            DetailRefId = detailRefId;
        }

        [PrimaryKey]
        [AutoIncrement]
        public int ID { get; set; }

        public Guid StickReadingRefId { get; set; }

        [Indexed]
        public Guid DetailRefId { get; set; }

        [MaxLength(50)]
        public string TankID { get; set; }

        public bool IsBelowGround { get; set; }

        public double BeforeReading { get; set; }

        public double AfterReading { get; set; }

        public double MaxReading { get; set; }

        public DateTime? AfterReadingDateTime { get; set; }

        public DateTime? BeforeReadingDateTime { get; set; }

        public bool Water { get; set; }

        public decimal WaterReading { get; set; }

        [MaxLength(250)]
        public string TankDescription { get; set; }

        [MaxLength(250)]
        public string Comment { get; set; }

        public DateTime ChangeStamp { get; set; }

        [MaxLength(10)]
        public string TankShape { get; set; }

        [JsonIgnore]
        public string TankAttributes
        {
            get
            {
                // For example, a round tank below ground with a maximum of 96 gives "round
                // (below); Max Reading=96".
                var loc = IsBelowGround == true ? "below" : "above ground";
                return $"{this.TankShape} ({loc}); " +
                        $"Max Reading={MaxReading}";
            }
        }

        [JsonIgnore]
        public string BeforeReadingDisplay
        {
            get
            {
                // Converts the reading to a rounded fraction and formats it as a mixed number. If
                // formatting throws DivideByZeroException, the plain double is shown instead. The
                // After and Water displays work the same way, and Water starts from the decimal
                // value.
                var fraction = Fraction.FromDoubleRounded(BeforeReading);
                try
                {
                    return fraction.ToString("m");
                }
                catch (DivideByZeroException)
                {
                    return BeforeReading.ToString();
                }
            }
        }

        [JsonIgnore]
        public string AfterReadingDisplay
        {
            get
            {
                var fraction = Fraction.FromDoubleRounded(AfterReading);
                try
                {
                    return fraction.ToString("m");
                }
                catch (DivideByZeroException)
                {
                    return AfterReading.ToString();
                }
            }
        }

        [JsonIgnore]
        public string WaterReadingDisplay
        {
            get
            {
                var fraction = Fraction.FromDecimal(WaterReading);
                try
                {
                    return fraction.ToString("m");
                }
                catch (DivideByZeroException)
                {
                    return WaterReading.ToString();
                }
            }
        }

        [JsonIgnore]
        public DateTime ReadingDate
        {
            // Prefers the after time, then the before time, then the current time.
            get { return AfterReadingDateTime ?? BeforeReadingDateTime ?? DateTime.Now; }
        }
    }
}
