using SQLite.Net.Attributes;
using Newtonsoft.Json;

namespace obbeRa.Models.DataModel
{
        /// <summary>
        /// Values carry no explicit numbers, so reordering changes any stored or serialized
        /// integer.
        /// </summary>
        public enum OrderStatuses
        {
            NotStarted,
            Started,
            Delivered,
            Rejected
        }
}
