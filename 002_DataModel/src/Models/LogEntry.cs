using System;

namespace DataModel.Models
{
    /// <summary>
    /// Represents a log item
    /// </summary>
    public class LogEntry
    {
        /// <summary>
        /// Id, database generated
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Log level
        /// </summary>
        public LogLevel LogLevel { get; set; }

        /// <summary>
        /// Time of logging
        /// </summary>
        public DateTime TimeStamp { get; set; }

        /// <summary>
        /// The log message
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// An optional stacktrace
        /// </summary>
        public string StackTrace { get; set; }
    }
}
