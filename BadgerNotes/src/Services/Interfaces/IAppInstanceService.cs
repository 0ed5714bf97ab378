/*
 * Contract for app-wide instance state. It covers the persisted instance id, the identity
 * provider, the chosen server environment, the init model, version text and per-service refresh
 * times. Most members are asynchronous, but EndInstance, MinutesSinceLastRefresh,
 * GetAppEntryPointPage and the properties are synchronous.
 */
using BadgerNotes.Enums;
using BadgerNotes.Models.CareRecord;
using Priderel.PatientPortal.ServiceModels.App;
using Priderel.PatientPortal.ServiceModels.IdentityProviders;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BadgerNotes.Services.Interfaces
{
    public interface IAppInstanceService
    {
        Task CheckAndCreateAppInstanceIdAsync();

        Task<bool> ForceUpgradeRequired();

        string GetAppEntryPointPage();

        Task<Guid> GetAppInstanceIdAsync();
        
        Task<IdentityProviderType> GetIdentityProviderTypeAsync();

        Task<bool> IsUKLiveEnviroment();

        Task<bool> IsDevEnviroment();

        Task<string> GetStoredServerCodeAsync();

        /// <summary>
        /// Takes a server code, which GetStoredServerCodeAsync later reads back as a string.
        /// </summary>
        Task SetEnvironmentAsync(string serverCode);

        Task<string> GetEnvironmentAsync();

        Task SetEnvironmentFromBuildConfigAsync();

        Task<string> GetEnvironmentFromBuildConfigAsync();

        Task<string> GetDeviceHumanReadableId();

        Task<AppInitOutputModel> GetAppInitModelAsync();

        void EndInstance();
        
        /// <summary>
        /// Takes a service name, the same kind of string key that LastRefreshedUtc uses.
        /// </summary>
        double MinutesSinceLastRefresh(string serviceName);

        Task<EnvironmentCountry> GetEnvironmentCountry();

        Dictionary<string, string>? Environments { get; set; }

        string? PushNotificationDeviceHandleId { get; set; }

        CareRecordType DefaultCareRecordType { get; set; }
        
        string VersionInformation { get; }

        int NumberOfBabyTimelines { get; set; }

        /// <summary>
        /// Keyed by string with UTC timestamps. As a ConcurrentDictionary, it can be updated from
        /// several threads without extra locking.
        /// </summary>
        ConcurrentDictionary<string, DateTime> LastRefreshedUtc { get; set; }
    }
}
