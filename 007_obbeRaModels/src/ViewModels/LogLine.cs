/*
 * Immutable log entry whose level, source and text come from the constructor and whose timestamp
 * is fixed when the entry is created.
 */
using System;

namespace obbeRa.Models.ViewModels
{
    public class LogLine
    {
        public enum LogLevel
        {
            Info,
            Error
        }
        public LogLevel Level { get; }
        public string Source { get; }
        public string Text { get; }
        public string DateTime { get; }

        public LogLine(LogLevel level, string source, string text)
        {
            Level = level;
            Source = source;
            Text = text;
            // Local clock time to the millisecond, in a year-first format that sorts correctly as
            // text.
            DateTime = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
        }
    }
}
