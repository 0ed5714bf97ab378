using BadgerNotes.Data.Models.Interfaces;
using Priderel.PatientPortal.ServiceModels.Log;
using SQLite;

namespace BadgerNotes.Data.Models.Dal
{
    /// <summary>
    /// Id is assigned by the database on insert; ActivityLogId is a separate Guid kept alongside
    /// it.
    /// </summary>
    public class OfflineActivityLog : IOfflineActivityLog
    {
        [PrimaryKey, Indexed, AutoIncrement]
        public int Id { set; get; }

        /// <summary>
        /// Display flatten activity log
        /// </summary>
        public Guid ActivityLogId { get; set; }

        /// <summary>
        /// Id of the user who created the Action
        /// </summary>
        public Guid UserId { get; set; }

        /// <summary>
        /// Entity Id
        /// </summary>
        public Guid EntityId { get; set; }

        /// <summary>
        /// Key of the action
        /// </summary>
        public ActivityType ActivityType { get; set; }

        /// <summary>
        /// String serialized json value of meta data object of the action
        /// </summary>
        public string Metadata { get; set; }

        /// <summary>
        /// The device metadata parts below are stored as JSON strings, one column each.
        /// </summary>
        public string AppInfoJson { get; set; }
        public string DeviceInfoJson { get; set; }
        public string NetworkInfoJson { get; set; }


        public string BatteryInfoJson { get; set; }

        public DateTime SavedOn { get; set; }

        /// <summary>
        /// Needed by SQLite-net to create rows when reading; the other constructor is for building
        /// new log entries.
        /// </summary>
        public OfflineActivityLog()
        {
        }

        /// <summary>
        /// Copies every argument straight into its property; Id is not set here and is filled in on
        /// insert.
        /// </summary>
        public OfflineActivityLog(Guid activityLogId, Guid userId, Guid entityId, ActivityType activityType,
            string metadata, string appInfoJson,
            string deviceInfoJson, string networkInfoJson, string batteryInfoJson, DateTime savedOn)
        {
            ActivityLogId = activityLogId;
            UserId = userId;
            EntityId = entityId;
            ActivityType = activityType;
            Metadata = metadata;
            AppInfoJson = appInfoJson;
            DeviceInfoJson = deviceInfoJson;
            NetworkInfoJson = networkInfoJson;
            BatteryInfoJson = batteryInfoJson;
            SavedOn = savedOn;
        }
    }
}
