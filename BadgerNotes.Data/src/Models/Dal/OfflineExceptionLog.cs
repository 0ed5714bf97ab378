using BadgerNotes.Data.Models.Interfaces;
using SQLite;

namespace BadgerNotes.Data.Models.Dal
{
    /// <summary>
    /// Id is assigned by the database; ExceptionLogId is the Guid that identifies the log entry
    /// itself.
    /// </summary>
    public class OfflineExceptionLog : IOfflineExceptionLog
    {
        [PrimaryKey, Indexed, AutoIncrement]
        public int Id { get; set; }

        /// <summary>
        /// Unique exception log id
        /// </summary>
        public Guid ExceptionLogId { get; set; }

        /// <summary>
        /// Which user recorded the new meta data
        /// </summary>
        public Guid UserId { get; set; }

        /// <summary>
        /// Mother entityId
        /// </summary>
        public Guid EntityId { get; set; }

        /// <summary>
        /// String serialized json value of meta data of the page open
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Exception Message of the exceptiopn class
        /// </summary>
        public string ExceptionMessage { get; set; }

        /// <summary>
        /// Exception Stack trace of the exceptiopn class
        /// </summary>
        public string ExceptionStackTrace { get; set; }

        /// <summary>
        /// Component of device metadata json
        /// </summary>
        public string AppInfoJson { get; set; }

        /// <summary>
        /// Component of device metadata json
        /// </summary>
        public string DeviceInfoJson { get; set; }

        /// <summary>
        /// Component of device metadata json
        /// </summary>
        public string NetworkInfoJson { get; set; }

        /// <summary>
        /// Component of device metadata json
        /// </summary>
        public string BatteryInfoJson { get; set; }

        /// <summary>
        /// Date / time that the user profile info as saved
        /// </summary>
        public DateTime SavedOn { get; set; }

        /// <summary>
        /// Needed by SQLite-net to create rows when reading.
        /// </summary>
        public OfflineExceptionLog()
        {
        }

        /// <summary>
        /// Copies every argument straight into its property; Id is left for the database to assign
        /// on insert.
        /// </summary>
        public OfflineExceptionLog(Guid exceptionLogId, Guid userId, Guid entityId, string description,
            string exceptionMessage, string exceptionStackTrace, string appInfoJson,
            string deviceInfoJson, string networkInfoJson, string batteryInfoJson, DateTime savedOn)
        {
            ExceptionLogId = exceptionLogId;
            UserId = userId;
            EntityId = entityId;
            Description = description;
            ExceptionMessage = exceptionMessage;
            ExceptionStackTrace = exceptionStackTrace;
            AppInfoJson = appInfoJson;
            DeviceInfoJson = deviceInfoJson;
            NetworkInfoJson = networkInfoJson;
            BatteryInfoJson = batteryInfoJson;
            SavedOn = savedOn;
        }
    }
}
