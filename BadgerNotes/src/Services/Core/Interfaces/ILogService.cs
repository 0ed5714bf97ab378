/*
 * Declares activity and exception logging plus log upload. The two LogActivityAsync overloads
 * differ by metadata type: a string, null or no metadata argument picks the string overload, and
 * any other object picks the first.
 */
using Priderel.PatientPortal.ServiceModels.Log;

namespace BadgerNotes.Services.Core.Interfaces;

public interface ILogService
{
    Task LogActivityAsync(ActivityType activityType, object metadata, bool syncLogs = true, Guid? selectedEntityId = null, Guid? userIdOverride = null);

    Task LogActivityAsync(ActivityType activityType, string? metadata = null, bool syncLogs = true, Guid? selectedEntityId = null, Guid? userIdOverride = null);

    Task LogExceptionAsync(string description, Exception ex, bool forceSyncLogs = false, Guid? selectedEntityId = null, bool writeLogToFile = false);

    Task UploadLogsAsync(Guid? selectedEntityId = null);
}
