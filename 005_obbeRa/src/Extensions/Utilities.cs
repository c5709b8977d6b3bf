using System;

namespace obbeRa.Extensions
{
    public static class Utilities
    {
        /// <summary>
        /// The device's local time for a time the server gives in UTC.
        /// </summary>
        public static DateTime ConvertUTCDateTimeToTabletTime(DateTime utcDateTime)
        {
            return DateTime.SpecifyKind(utcDateTime, DateTimeKind.Utc).ToLocalTime();
        }
    }
}
