using System;

namespace obbeRa.Models.DataModel
{
    /// <summary>
    /// Audit record sent to the server in a queued PostAudit message.
    /// </summary>
    public class Audit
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

        public Audit(string appVersion, string deviceId, string deviceName)
        {
            AppVersion = appVersion;
            DeviceId = deviceId;
            DeviceName = deviceName;
        }

        public string AppVersion { get; set; }
        public string DeviceId { get; set; }
        public string DeviceName { get; set; }
        public string DeviceType { get; set; }
        public DateTime TransDateTime { get; set; }
        public string TransData { get; set; }
        public string Category { get; set; }
        public LogLevel Level { get; set; }
        public string ParentType { get; set; }
        public Guid? ParentRefID { get; set; }
    }
}
