/*
 * Inserts GPS events under the shared lock. It returns the inserted row count, and a SQLite
 * exception is swallowed and reported as 0.
 */
using obbeRa.Models.DataModel;
using obbeRa.Models.DTO;

using Newtonsoft.Json;

namespace bulkDelivery.Data
{
    public partial class DeliveryDb
    {
        public int AddGpsEvent(GpsEventLog gps)
        {
            lock (locker)
            {
                try {
                    return db.InsertOrIgnore(gps, typeof(GpsEventLog));
                }
                catch (SQLite.Net.SQLiteException) {
                    return 0;
                }
            }
        }
    }
}
