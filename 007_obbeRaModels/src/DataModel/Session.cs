/*
 * Stores the user's login and organization details along with the last sync time. A new session
 * starts logged out.
 */
using System;
using SQLite.Net.Attributes;

namespace obbeRa.Models.DataModel
{
    public class Session
    {
        public Session()
        {
            IsLoggedIn = false;
        }

        [PrimaryKey]
        [AutoIncrement]
        public int ID { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        public string CompanyCode { get; set; }

        public string OrgRefId { get; set; }

        /// <summary>
        /// new DateTime() is DateTime.MinValue, so a session that has never synced starts at that
        /// value.
        /// </summary>
        public DateTime LastSyncTime { get; set; } = new DateTime();

        public bool IsLoggedIn { get; set; }

        public void Init()
        {
        }
    }
}
