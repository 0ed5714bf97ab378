/*
 * Logging calls take the user and care record ids from the current credentials, capture app,
 * device, network and battery snapshots, and hand them to the offline log repository.
 * UploadLogsAsync then drains activity logs before exception logs, rebuilding server models from
 * stored rows whose snapshots are read back from JSON. A one-slot semaphore stops uploads
 * overlapping, and a failed batch post ends the drain, so that batch and the rest stay stored for
 * a later call.
 */
using System.Diagnostics;
using BadgerNotes.Data.Repositories.Interfaces;
using BadgerNotes.Services.Core.Interfaces;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;
using Newtonsoft.Json;
using Priderel.PatientPortal.ServiceModels.Log;
using Priderel.PatientPortal.ServiceModels.Helpers;

namespace BadgerNotes.Services.Core;

/// <summary>
/// Queues activity and exception logs in the offline store, with the app, device, network and
/// battery state at the time, and uploads the queue in batches, oldest first, when online. An
/// entry leaves the queue only once the server has taken its batch. Routes (no session needed):
/// api/LogApi/UploadActivityLogs and api/LogApi/UploadExceptionLogs, each a list of models.
/// Logging never throws to its caller: a failure is written to the debug log.
/// </summary>
public class LogService(IOfflineLogRepository offlineLogRepository, IHttpService httpService, IAuthService authService,
    IAppInstanceService appInstanceService, IConnectivity connectivity, IDeviceInfo deviceInfo, IAppInfo appInfo,
    IBattery battery) : ILogService
{
    /// <summary>
    /// At most this many rows per post: 120 pending activities go as 50, 50 and 20, and the next
    /// empty batch ends the loop.
    /// </summary>
    private const int BatchSize = 50;
    /// <summary>
    /// Used only by Stored&lt;T&gt; when reading snapshots back; with Auto, a $type name in the
    /// JSON picks the concrete type where it differs from the declared one.
    /// </summary>
    private static readonly JsonSerializerSettings StoredJsonSettings = new() { TypeNameHandling = TypeNameHandling.Auto };
    /// <summary>
    /// Starts with one free slot, so only one upload holds it at a time.
    /// </summary>
    private readonly SemaphoreSlim _uploading = new(1, 1);

    /// <summary>
    /// A string passes through unchanged; any other object is serialised to JSON, and a null object
    /// becomes the text "null".
    /// </summary>
    public Task LogActivityAsync(ActivityType activityType, object metadata, bool syncLogs = true, Guid? selectedEntityId = null, Guid? userIdOverride = null)
        => LogActivityAsync(activityType, metadata as string ?? JsonConvert.SerializeObject(metadata), syncLogs, selectedEntityId, userIdOverride);

    public async Task LogActivityAsync(ActivityType activityType, string? metadata = null, bool syncLogs = true, Guid? selectedEntityId = null, Guid? userIdOverride = null)
    {
        try
        {
            var (userId, entityId) = await GetIdsAsync(selectedEntityId, userIdOverride).ConfigureAwait(false);
            await offlineLogRepository.InsertActivityAsync(Guid.NewGuid(), userId, entityId, activityType, metadata,
                AppModel(), DeviceModel(), NetworkModel(), BatteryModel()).ConfigureAwait(false);
        }
        catch (Exception e)
        {
            // A failed insert is written to the debug log only; the upload below is still
            // attempted.
            Debug.WriteLine($"{nameof(LogService)}: activity {activityType} not logged: {e}");
        }

        // True by default, so each activity tries an upload, which returns at once when offline or
        // when another upload is running.
        if (syncLogs)
            await UploadLogsAsync(selectedEntityId).ConfigureAwait(false);
    }

    public async Task LogExceptionAsync(string description, Exception ex, bool forceSyncLogs = false, Guid? selectedEntityId = null, bool writeLogToFile = false)
    {
        try
        {
            var (userId, entityId) = await GetIdsAsync(selectedEntityId, null).ConfigureAwait(false);
            // Built first so that the file line below uses the same SavedOn as the stored row.
            var log = offlineLogRepository.BuildOfflineExceptionLog(Guid.NewGuid(), userId, entityId, description, ex,
                AppModel(), DeviceModel(), NetworkModel(), BatteryModel());
            await offlineLogRepository.InsertExceptionAsync(log).ConfigureAwait(false);

            // Appends one line per exception to exceptions.log in the app data folder, stamped in
            // round-trip "O" format.
            if (writeLogToFile)
                await File.AppendAllTextAsync(Path.Combine(FileSystem.AppDataDirectory, "exceptions.log"),
                    $"{log.SavedOn:O} {description}: {ex}{Environment.NewLine}").ConfigureAwait(false);
        }
        catch (Exception e)
        {
            Debug.WriteLine($"{nameof(LogService)}: exception \"{description}\" not logged: {e}");
        }

        // False by default, so stored exceptions wait for the next upload any other call starts.
        if (forceSyncLogs)
            await UploadLogsAsync(selectedEntityId).ConfigureAwait(false);
    }

    /// <summary>
    /// Entries stored with no care record are sent under selectedEntityId. Only one upload runs
    /// at a time; a call made during another returns at once.
    /// </summary>
    public async Task UploadLogsAsync(Guid? selectedEntityId = null)
    {
        // The offline test runs first, so no slot is taken when offline. WaitAsync(0) returns
        // false straight away when the slot is held, and returning here, before the try, means
        // Release runs only after a successful wait.
        if (connectivity.NetworkAccess != NetworkAccess.Internet || !await _uploading.WaitAsync(0).ConfigureAwait(false))
            return;

        try
        {
            // Fetched once per upload and stamped on every model of every batch.
            var appInstanceId = await appInstanceService.GetAppInstanceIdAsync().ConfigureAwait(false);
            var humanReadableDeviceId = await appInstanceService.GetDeviceHumanReadableId().ConfigureAwait(false);
            // A stored empty id falls back to selectedEntityId, then to empty: stored empty with X
            // selected sends X; stored Y sends Y whatever is selected.
            Guid EntityOf(Guid stored) => stored == Guid.Empty ? selectedEntityId ?? Guid.Empty : stored;

            for (var batch = await offlineLogRepository.GetNextActivityBatchAsync(BatchSize).ConfigureAwait(false);
                 batch.Count > 0;
                 batch = await offlineLogRepository.GetNextActivityBatchAsync(BatchSize).ConfigureAwait(false))
            {
                var models = batch.Select(l => new ActivityLogModel(l.ActivityLogId, deviceInfo.Name, humanReadableDeviceId, appInstanceId,
                    l.UserId, EntityOf(l.EntityId), l.ActivityType, l.Metadata, l.SavedOn, Stored<AppInfoModel>(l.AppInfoJson),
                    Stored<DeviceInfoModel>(l.DeviceInfoJson), Stored<NetworkInfoModel>(l.NetworkInfoJson), Stored<BatteryInfoModel>(l.BatteryInfoJson))).ToList();
                // Only Success is checked, not the returned bool. A failed post ends the whole
                // upload, so the batch stays stored and exceptions are not sent in this call.
                if (!(await httpService.Post<bool>("api/LogApi/UploadActivityLogs", models, CancellationToken.None).ConfigureAwait(false)).Success)
                    return;
                // Deleted only after the server took the batch. The loop ends only because deleted
                // rows stop coming back from the next read; a failure between post and delete
                // sends that batch again next time.
                await offlineLogRepository.DeleteActivitiesAsync(batch).ConfigureAwait(false);
            }

            // Reached only after the activity queue has emptied with every post succeeding.
            for (var batch = await offlineLogRepository.GetNextExceptionBatchAsync(BatchSize).ConfigureAwait(false);
                 batch.Count > 0;
                 batch = await offlineLogRepository.GetNextExceptionBatchAsync(BatchSize).ConfigureAwait(false))
            {
                var models = batch.Select(l => new ExceptionLogModel(l.ExceptionLogId, deviceInfo.Name, humanReadableDeviceId, appInstanceId,
                    l.UserId, EntityOf(l.EntityId), l.Description, l.ExceptionMessage, l.ExceptionStackTrace, l.SavedOn, Stored<AppInfoModel>(l.AppInfoJson),
                    Stored<DeviceInfoModel>(l.DeviceInfoJson), Stored<NetworkInfoModel>(l.NetworkInfoJson), Stored<BatteryInfoModel>(l.BatteryInfoJson))).ToList();
                if (!(await httpService.Post<bool>("api/LogApi/UploadExceptionLogs", models, CancellationToken.None).ConfigureAwait(false)).Success)
                    return;
                await offlineLogRepository.DeleteExceptionsAsync(batch).ConfigureAwait(false);
            }
        }
        catch (Exception e)
        {
            // Any exception ends the upload; rows not yet deleted stay queued.
            Debug.WriteLine($"{nameof(LogService)}: upload stopped: {e}");
        }
        finally
        {
            // Runs on every path after a successful wait, including the early returns inside the
            // try.
            _uploading.Release();
        }
    }

    /// <summary>
    /// With no signed-in user the ids are empty.
    /// </summary>
    private async Task<(Guid UserId, Guid EntityId)> GetIdsAsync(Guid? selectedEntityId, Guid? userIdOverride)
    {
        // The user id override wins over the credentials; an id that does not parse becomes empty;
        // a passed care record id wins over the user's selected one.
        var user = await authService.GetCurrentUserCredentials().ConfigureAwait(false);
        var userId = userIdOverride ?? (Guid.TryParse(user?.Id, out var id) ? id : Guid.Empty);
        return (userId, selectedEntityId ?? user?.SelectedEntityId ?? Guid.Empty);
    }

    private static T Stored<T>(string json) => JsonConvert.DeserializeObject<T>(json, StoredJsonSettings);

    private AppInfoModel AppModel() => new(appInfo.BuildString, appInfo.VersionString, MobileAppHelpers.PatientPortalApplication.BadgerNotes);

    /// <summary>
    /// Any platform other than Android is recorded as iOS.
    /// </summary>
    private DeviceInfoModel DeviceModel() => new(deviceInfo.Manufacturer, deviceInfo.Model, deviceInfo.VersionString,
        deviceInfo.Platform == DevicePlatform.Android ? MobileAppHelpers.Platform.Android : MobileAppHelpers.Platform.iOS);

    /// <summary>
    /// Access and each connection profile are stored as their enum names.
    /// </summary>
    private NetworkInfoModel NetworkModel() => new(connectivity.NetworkAccess.ToString(), connectivity.ConnectionProfiles.Select(p => p.ToString()).ToList());

    /// <summary>
    /// The charge level is a double formatted by ToString with the current culture, so 0.5 can read
    /// "0.5" or "0,5".
    /// </summary>
    private BatteryInfoModel BatteryModel() => new(battery.ChargeLevel.ToString(), battery.State.ToString(), battery.PowerSource.ToString(), battery.EnergySaverStatus.ToString());
}
