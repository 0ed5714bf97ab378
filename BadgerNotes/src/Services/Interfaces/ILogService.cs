/*
 * Contract for recording user activity and exceptions, with optional log upload and per-entity or
 * per-user attribution.
 */
using System;
using System.Threading.Tasks;
using Priderel.PatientPortal.ServiceModels.Log;

namespace BadgerNotes.Services.Interfaces
{
    public interface ILogService
    {
        Task LogActivityAsync(ActivityType activityType, object metadata, bool syncLogs = true,
            Guid? selectedEntityId = null, Guid? userIdOverride = null);

        /// <summary>
        /// A string argument, or a bare null literal, binds to this overload rather than the object
        /// one, because string is the more specific type.
        /// </summary>
        Task LogActivityAsync(ActivityType activityType, string metadata = null, bool syncLogs = true,
            Guid? selectedEntityId = null,
            Guid? userIdOverride = null);

        /// <summary>
        /// Syncing is off by default here, unlike LogActivityAsync, where syncLogs defaults to
        /// true.
        /// </summary>
        Task LogExceptionAsync(string description, Exception ex, bool forceSyncLogs = false,
            Guid? selectedEntityId = null, bool writeLogToFile = false);

        Task UploadLogsAsync(Guid? selectedEntityId = null);
    }
}
