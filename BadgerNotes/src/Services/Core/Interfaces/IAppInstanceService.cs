/*
 * Declares per-install state: the instance id, the server environment and its checks, the
 * forced-upgrade check, the entry page, the identity provider, version text and per-service
 * refresh times. The environment can be set from an explicit server code or from build config.
 * Refresh times are kept in a ConcurrentDictionary keyed by service name with UTC DateTime values,
 * so concurrent writers need no separate lock.
 */
using System.Collections.Concurrent;
using Priderel.PatientPortal.ServiceModels.App;
using Priderel.PatientPortal.ServiceModels.IdentityProviders;

namespace BadgerNotes.Services.Core.Interfaces;

public interface IAppInstanceService
{
    Dictionary<string, string> Environments { get; set; }

    string PushNotificationDeviceHandleId { get; set; }

    Task CheckAndCreateAppInstanceIdAsync();

    Task<bool> ForceUpgradeRequired();

    string GetAppEntryPointPage();

    Task<Guid> GetAppInstanceIdAsync();

    Task<IdentityProviderType> GetIdentityProviderTypeAsync();

    Models.CareRecord.CareRecordType DefaultCareRecordType { get; set; }

    Task<bool> IsUKLiveEnvironmentAsync();

    Task<bool> IsDevEnvironmentAsync();

    Task<bool> IsTestEnvironmentAsync();

    Task<bool> IsUkDevEnvironmentForTestAutomationAsync();

    Task<string> GetStoredServerCodeAsync();

    Task SetEnvironmentAsync(string serverCode);

    Task<string> GetEnvironmentAsync();

    Task SetEnvironmentFromBuildConfigAsync();

    Task<string> GetEnvironmentFromBuildConfigAsync();

    string VersionInformation { get; }

    Task<string> GetDeviceHumanReadableId();

    Task<AppInitOutputModel> GetAppInitModelAsync();

    void EndInstance();

    int NumberOfBabyTimelines { get; set; }

    // client responsibility to set the value (see ILeafletService)
    ConcurrentDictionary<string, DateTime> LastRefreshedUtc { get; set; }

    // client responsibility to set the value (see ILeafletService)
    double MinutesSinceLastRefresh(string serviceName);

    void ClearLastRefreshDictionary();

    Task<Enums.EnvironmentCountry> GetEnvironmentCountry();
}
