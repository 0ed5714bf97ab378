#if ANDROID
using AndroidX.Core.Content;
#endif
using BadgerNotes.Data.Repositories.Interfaces;
using BadgerNotes.Helpers;
using BadgerNotes.Models.PushNotifications;
using BadgerNotes.Services.Core.Interfaces;
using Priderel.Shared.Mobile.Framework.EventTracker;
using Priderel.Shared.Mobile.Framework.EventTracker.Enums;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using Prism.Ioc;
using System.Diagnostics;

namespace BadgerNotes.Services.Core;

public class SharedPushNotificationService : ISharedPushNotificationService
{
    private readonly IHttpService _httpService;
    private readonly IConfigurationRepository _configurationRepository;
    private readonly IAppInstanceService _appInstanceService;
    private readonly ILogService _logService;
    private bool bNotification;
    public SharedPushNotificationService(
        IHttpService httpService,
        IConfigurationRepository configurationRepository,
        IAppInstanceService appInstanceService,
        ILogService logService)
    {
        _httpService = httpService;
        _configurationRepository = configurationRepository;
        _appInstanceService = appInstanceService;
        _logService = logService;
    }

    public async Task RegisterAsync(Guid entityId, CancellationToken cancellationToken)
    {
        try
        {
            var token = GetToken();

            // Without a device handle there is nothing to register, so the failure is reported as
            // an analytics event and the method returns without contacting the server.
            if (token is null)
            {
                var properties = new Dictionary<string, string>
                {
                    { "NotificationRegistrationFailed", "The firebase or iOS notification token is null. Unable to register for notifications." }
                };

                ContainerLocator.Container.Resolve<IEventTrackerService>().SendEvent(AnalyticsEventType.NotificationRegistrationError, properties);

                return;
            }

            // Every non-iOS platform is treated as FCM.
            var pnsPlatform = DeviceInfo.Platform == DevicePlatform.iOS ? "apns" : "fcm";

            var registrationId = await RetrieveRegistrationIdOrRequestNewOneAsync(entityId, token, pnsPlatform, cancellationToken).ConfigureAwait(false);

            // The permission is read before building the update, so the server sees the current
            // grant state. RegisterDeviceAsync reads the field left by the previous call, which is
            // false on the first call.
#if ANDROID
            if (ContextCompat.CheckSelfPermission(Platform.CurrentActivity, Android.Manifest.Permission.PostNotifications) == Android.Content.PM.Permission.Granted)
            {
                this.bNotification = true;
            }
            else
            {
                this.bNotification = false;
            }
#endif

            var deviceNotificationInfo = new DeviceNotificationInfo 
            {
                NotificationPermission = bNotification ? AppPermission.Granted : AppPermission.NotGranted
            };

            var deviceRegistration = new DeviceRegistration(pnsPlatform, token, registrationId, deviceNotificationInfo);

            var result = await UpdateRegistrationAsync(entityId, deviceRegistration, cancellationToken).ConfigureAwait(false);

            // "Gone" means the server no longer knows the stored registration id. The local id is
            // dropped so the next lookup asks for a new one, and the update is retried once only.
            if (result == "Gone")
            {
                await _configurationRepository.DeleteConfigurationAsync("NHS_REGISTRATION_ID");

                deviceRegistration.NotificationHubRegistrationId = await RetrieveRegistrationIdOrRequestNewOneAsync(entityId, token, pnsPlatform, cancellationToken).ConfigureAwait(false);
                result = await UpdateRegistrationAsync(entityId, deviceRegistration, cancellationToken).ConfigureAwait(false);
            }

            // Any other status, including a null response value, is only logged. Nothing is
            // rethrown, because the catch below also swallows failures after logging.
            if (result != "Accepted" && result != "OK")
            {
                string message = $"Failed to register user for notifications. EntityId: {entityId}";
                await _logService.LogExceptionAsync(message, new Exception(message));
            }
        }
        catch (Exception exc)
        {
            await _logService.LogExceptionAsync($"Error thrown trying to register EntityId: {entityId} for notifications in function {CompilerHelpers.GetCurrentMethod(nameof(this.RegisterAsync))}.", exc).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// The id is cached under "NHS_REGISTRATION_ID", so the server is asked for a new one only when
    /// no value is stored. If registration returns null or empty, nothing is stored and the method
    /// returns null, so the next run tries again.
    /// </summary>
    private async Task<string> RetrieveRegistrationIdOrRequestNewOneAsync(Guid entityId, string token, string pnsPlatform, CancellationToken cancellationToken)
    {
        var doesConfigurationValueExist = await _configurationRepository.HasConfigurationAsync("NHS_REGISTRATION_ID");

        if (!doesConfigurationValueExist)
        {
            string registrationId = await RegisterDeviceAsync(entityId, token, pnsPlatform, cancellationToken);

            if (!string.IsNullOrEmpty(registrationId))
            {
                await _configurationRepository.InsertConfigurationAsync("NHS_REGISTRATION_ID", registrationId);
            }
        }

        // This re-reads storage rather than using the fresh id, so the returned value is always
        // what is persisted.
        var nhsIdDbValue = await _configurationRepository.GetConfigurationAsync("NHS_REGISTRATION_ID");

        return nhsIdDbValue?.Value;
    }

    private async Task<string> UpdateRegistrationAsync(Guid entityId, DeviceRegistration deviceRegistration, CancellationToken cancellationToken)
    {
        var response = await _httpService.Post<string>($"api/PushNotificationRegisterApi/ManageRegistration/{entityId}", deviceRegistration, cancellationToken: cancellationToken).ConfigureAwait(false);

        return response.Value;
    }

    private async Task<string> RegisterDeviceAsync(Guid entityId, string handle, string pnsPlatform, CancellationToken cancellationToken)
    {
        var result = await _httpService.Post<string>($"api/PushNotificationRegisterApi/RegisterDevice/{entityId}",
            new DeviceRegistration(pnsPlatform, handle, null, 
            new DeviceNotificationInfo
                {
                    NotificationPermission = bNotification ? AppPermission.Granted : AppPermission.NotGranted
                }), cancellationToken).ConfigureAwait(false);

        return result.Value;
    }

    /// <summary>
    /// The handle is kept only in the app instance service. RegisterAsync does nothing until this
    /// has been called.
    /// </summary>
    public void SaveToken(string token)
    {
        Trace.WriteLine("[Push Notification Service] Save Token");

        _appInstanceService.PushNotificationDeviceHandleId = token;
    }

    private string GetToken()
    {
        Trace.WriteLine("[Push Notification Service] Get Token from configuration repository");

        return _appInstanceService.PushNotificationDeviceHandleId;
    }
}
