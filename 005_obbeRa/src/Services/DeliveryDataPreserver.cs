/*
 * Keeps a delivery's in-progress state in the app settings' DeliveryData string as one JSON
 * dictionary: the order item ID, register name and number, and two lists of wet hosing and stick
 * reading entries. Store serializes the current fields, Retrieve parses them back into the same
 * fields, and Clear empties the string so a later Retrieve returns false. OrderItemRefID must be
 * set before Store runs. The two update methods refill the in-memory lists with only new entries,
 * and UpdateWetHosingData then calls Store.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using obbeRa.Models.ViewModels.DataPreservation;
using obbeRa.Services.Interfaces;

namespace obbeRa.Services
{
    public class DeliveryDataPreserver : IDeliveryDataPreserver
    {
        private IAppSettings _settings;
        private Guid? _orderItemRefID = null;
        /// <summary>
        /// Retrieve replaces this list object rather than refilling it, so a reference taken
        /// earlier from WetHosingData keeps pointing at the old list.
        /// </summary>
        private IList<WetHosingDataPreserver> _wetHosingData;
        private IList<StickReadingDataPreserver> _stickReadingData;

        /// <summary>
        /// These key names are shared by Store and Retrieve, so renaming one means previously saved
        /// JSON will no longer match.
        /// </summary>
        private readonly string ORDER_ITEM_REF_ID = "orderItemRefID";
        private readonly string WET_HOSING_DATA = "wetHosingData";
        private readonly string STICK_READING_DATA = "stickReadingData";
        private readonly string REGISTER_NAME = "registerName";
        private readonly string REGISTER_NUMBER = "registerNumber";

        public DeliveryDataPreserver(IAppSettings settings)
        {
            _settings = settings;
            _wetHosingData = new List<WetHosingDataPreserver>();
            _stickReadingData = new List<StickReadingDataPreserver>();
        }

        public Guid? OrderItemRefID
        {
            get => _orderItemRefID;
            set => _orderItemRefID = value;
        }
        public string RegisterName { get; set; }
        public string OperationToken { get; set; }
        public byte RegisterNumber { get; set;  }
        public IList<StickReadingDataPreserver> StickReadingData { get => _stickReadingData; }
        public IList<WetHosingDataPreserver> WetHosingData { get => _wetHosingData; }
        /// <summary>
        /// Returns false when nothing is saved; otherwise overwrites every field, and leaves a list
        /// as it was when its saved value is null.
        /// </summary>
        public bool Retrieve()
        {
            var json = _settings.DeliveryData;

            if (String.IsNullOrEmpty(json)) { return false; }

            var data = JsonConvert.DeserializeObject<Dictionary<string, object>>(json);

            // Newtonsoft writes the Guid as a JSON string, so it comes back as a string and is
            // parsed again here.
            OrderItemRefID = new Guid(data[ORDER_ITEM_REF_ID].ToString());

            if (data[REGISTER_NAME] != null)
            {
                RegisterName = data[REGISTER_NAME].ToString();
            }
            else
            {
                RegisterName = "Unknown";
            }

            RegisterNumber = 0;
            if (data.TryGetValue (REGISTER_NUMBER, out object registerNo))
            {
                // Newtonsoft reads JSON integers into object as Int64, so the value is narrowed
                // here: 3L becomes 3, and anything above 255 throws OverflowException.
                RegisterNumber = Convert.ToByte(registerNo);
            }

            if (data[WET_HOSING_DATA] != null)
            {
                // Because the dictionary's value type is object, nested arrays arrive as JArray
                // and need converting to the typed list.
                var whData = (data[WET_HOSING_DATA] as JArray);
                _wetHosingData = (whData).ToObject<IList<WetHosingDataPreserver>>();
            }

            if (data[STICK_READING_DATA] != null)
            {
                var srData = (data[STICK_READING_DATA] as JArray);
                _stickReadingData = (srData).ToObject<IList<StickReadingDataPreserver>>();
            }

            return true;
        }

        public void Store()
        {
            if (!_orderItemRefID.HasValue) { throw new InvalidOperationException("The OrderItemRefID has not been set."); }

            // The values are written under the same keys that Retrieve reads.
            var json = JsonConvert.SerializeObject (
                new Dictionary<string, object> {
                { ORDER_ITEM_REF_ID, _orderItemRefID.Value },
                { REGISTER_NAME, RegisterName },
                { REGISTER_NUMBER, RegisterNumber },
                { WET_HOSING_DATA, _wetHosingData },
                { STICK_READING_DATA, _stickReadingData }
            });
            _settings.DeliveryData = json;
        }

        public void Clear()
        {
            // An empty string makes the next Retrieve return false.
            _settings.DeliveryData = string.Empty;
        }

        /// <summary>
        /// A null argument leaves the list unchanged and skips Store. Otherwise only entries
        /// flagged IsNew are kept, and they are saved at once.
        /// </summary>
        public void UpdateWetHosingData(IEnumerable<WetHosingDataPreserver> wetHosingData)
        {
            if (wetHosingData == null) { return; }

            _wetHosingData.Clear();

            foreach (var reading in wetHosingData)
            {
                if (reading.IsNew)
                {
                    _wetHosingData.Add(reading);
                }
            }

            Store();
        }

        public void UpdateStickReadings(IEnumerable<StickReadingDataPreserver> stickReadings)
        {
            if (stickReadings == null) { return; }
                
            _stickReadingData.Clear();

            foreach (var sr in stickReadings)
            {
                // Only readings whose ID is below 1 are kept. For example, an ID of 0 is kept and
                // an ID of 5 is dropped.
                if (sr.Reading.ID < 1)
                {
                    _stickReadingData.Add(sr);
                }
            }
        }
    }
}
