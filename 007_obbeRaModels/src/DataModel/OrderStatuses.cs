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
            Rejected,
            Deleted,
            // The names the code also uses for these states.
            Complete = Delivered,
            Completed = Delivered,
            NotDelivered = NotStarted
        }
}
