using System;
using SQLite.Net.Attributes;

namespace obbeRa.Models.DataModel
{
    /// <summary>
    /// Server message waiting in the local queue until the sync worker posts it.
    /// </summary>
    public class MessageQ
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string MsgType { get; set; }
        public string MsgData { get; set; }
        public int Priority { get; set; }
        public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
        public int Attempts { get; set; }
        public bool IsPosted { get; set; }
    }
}
