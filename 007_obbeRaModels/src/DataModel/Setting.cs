/*
 * Stores a generic key/value setting row. The table does not index Key.
 */
using SQLite.Net.Attributes;

namespace obbeRa.Models.DataModel
{
    public class Setting
    {
        public Setting()
        {
        }

        [PrimaryKey]
        [AutoIncrement]
        public int ID { get; set; }

        public string Key { get; set; }

        public string SettingValue { get; set; }
    }
}
