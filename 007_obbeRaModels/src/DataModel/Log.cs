using System;
using SQLite.Net.Attributes;

namespace obbeRa.Models.DataModel
{
    /// <summary>
    /// Local log entry, shown and shared from the log viewer.
    /// </summary>
    public class Log
    {
        /// <summary>
        /// Higher values are more severe; the names the code uses for one level share its value.
        /// </summary>
        public enum LogLevel
        {
            All, NOTSET = All, Unknown = All,
            Trace, Verbose, VERBOSE = Verbose,
            Debug, DEBUG = Debug, debug = Debug,
            Info, INFO = Info, Information = Info, INFORMATION = Info, Informational = Info, Normal = Info, Notification = Info,
            SYNC,
            Warn, WARN = Warn, Warning = Warn, WARNING = Warn,
            Error, ERROR = Error,
            Critical, FATAL = Critical
        }

        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        [Indexed]
        public DateTimeOffset ChangeStamp { get; set; }
        public LogLevel Level { get; set; }
        public string Msg { get; set; }

        public Log()
        {
        }

        public Log(LogLevel level, string msg)
        {
            ChangeStamp = DateTimeOffset.UtcNow;
            Level = level;
            Msg = msg;
        }
    }
}
