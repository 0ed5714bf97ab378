using BadgerNotes.Data.Models.Interfaces;
using Priderel.PatientPortal.ServiceModels.Log;

namespace BadgerNotes.Data.Repositories.Interfaces
{
    /// <summary>
    /// Queues activity and exception logs on the device until they can be sent to the server.
    /// </summary>
    public interface IOfflineLogRepository
    {
        /// <summary>
        ///     Get Next Activity Log Task that should process offline
        /// </summary>
        /// <returns></returns>
        Task<IOfflineActivityLog> GetNextActivityAsync();
        /// <summary>
        ///     Gets Batch Size Of Next Activity Log Tasks that should process offline
        /// </summary>
        /// <param name="batchSize"></param>
        /// <returns></returns>
        Task<List<IOfflineActivityLog>> GetNextActivityBatchAsync(int batchSize);

        Task InsertActivityAsync(
            Guid activityLogId,
            Guid userId,
            Guid entityId,
            ActivityType activityType,
            string metadata,
            AppInfoModel appInfo,
            DeviceInfoModel deviceInfo,
            NetworkInfoModel networkInfo,
            BatteryInfoModel batteryInfo);

        /// <summary>
        /// The flag leaves out activity types that need an authenticated user, so the check can run
        /// before sign-in.
        /// </summary>
        Task<bool> AnyActivityAsync(bool excludeActivityTypesRequiringAuth);

        Task<int> CountActivityAsync(bool excludeActivityTypesRequiringAuth);

        /// <summary>
        /// Removes a sent batch so the same entries are not sent again.
        /// </summary>
        Task DeleteActivitiesAsync(List<IOfflineActivityLog> logs);

        Task DeleteActivityAsync(IOfflineActivityLog entry);

        /// <summary>
        /// Builds the exception entry without storing it; InsertExceptionAsync stores it.
        /// </summary>
        IOfflineExceptionLog BuildOfflineExceptionLog(
            Guid exceptionLogId,
            Guid userId,
            Guid entityId,
            string description,
            Exception exception,
            AppInfoModel appInfo,
            DeviceInfoModel deviceInfo,
            NetworkInfoModel networkInfo,
            BatteryInfoModel batteryInfo);

        /// <summary>
        ///     Get Next Exception Task That should process offline
        /// </summary>
        /// <returns></returns>
        Task<IOfflineExceptionLog> GetNextExceptionAsync();
        /// <summary>
        ///     Get Batch Size Of Next Exception Task That should process offline
        /// </summary>
        /// <param name="batchSize"></param>
        /// <returns></returns>
        Task<List<IOfflineExceptionLog>> GetNextExceptionBatchAsync(int batchSize);

        /// <summary>
        /// Stores a log built by BuildOfflineExceptionLog.
        /// </summary>
        Task InsertExceptionAsync(IOfflineExceptionLog log);


        Task<bool> AnyExceptionsAsync();

        Task<int> CountExceptionsAsync();

        Task DeleteExceptionsAsync(List<IOfflineExceptionLog> logs);

        Task DeleteExceptionAsync(IOfflineExceptionLog entry);
    }
}
