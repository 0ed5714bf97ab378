/*
 * Registers this device's push notification handle with the backend for a given patient or user
 * id. The handle stored through SaveToken on the app instance service is read back, paired with
 * "apns" or "fcm", and sent with a hub registration id to the ManageRegistration endpoint. That id
 * is cached in the configuration repository under one key and fetched from the RegisterDevice
 * endpoint only when nothing is cached. A "Gone" reply drops the cached id and retries once with a
 * new one. Failures are logged, never thrown to the caller.
 */
using BadgerNotes.Data.Repositories.Interfaces;
using BadgerNotes.Helpers;
using BadgerNotes.Models.PushNotifications;
using BadgerNotes.Services.Interfaces;
using BadgerNotes.Services.WebServices.Http.Interfaces;
using Xamarin.Essentials;
using Priderel.Shared.Mobile.Framework.EventTracker;
using Prism.Ioc;
using Prism;
using Priderel.Shared.Mobile.Framework.EventTracker.Enums;
using System.Threading.Tasks;
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Threading;

namespace BadgerNotes.Services
{
    public class SharedPushNotificationService : ISharedPushNotificationService
    {
        readonly IHttpService _httpService;

        readonly IConfigurationRepository _configurationRepository;

        readonly IAppInstanceService _appInstanceService;

        readonly ILogService _logService;

        readonly IAuthService _authService;

        public SharedPushNotificationService(
            IHttpService httpService,
            IConfigurationRepository configurationRepository,
            IAppInstanceService appInstanceService,
            IAuthService authService,
            ILogService logService,
            IMessageInboxRepository inboxRepository)
        {
            _httpService = httpService;
            _configurationRepository = configurationRepository;
            _appInstanceService = appInstanceService;
            _logService = logService;
            _authService = authService;
        }

        /// <summary>
        /// Registers the device for Push Notifications with the supporting API
        /// </summary>
        /// <param name="entityId">Guid representing the Patient or User</param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public async Task RegisterAsync(Guid entityId, CancellationToken cancellationToken)
        {
            try
            {
                // SaveToken must have run earlier in the app's life, otherwise this is null and
                // registration stops here.
                var token = GetToken();

                // Only null is caught; an empty handle still goes on to the server.
                if (token == null)
                {
                    var message = "The firebase or iOS notification token is null. Unable to register for notifications.";
                    var parameters = new Dictionary<string, string> { { "NotificationRegistrationFailed", message } };

                    PrismApplicationBase.Current.Container.Resolve<IEventTrackerService>().SendEvent(AnalyticsEventType.NotificationSettings, parameters);

                    return;
                }

                // Every platform other than iOS is treated as FCM, Android included.
                var pnsPlatform = DeviceInfo.Platform == DevicePlatform.iOS ? "apns" : "fcm";

                // May be null if nothing is cached and RegisterDevice returned an empty value; the
                // registration is then sent with a null id.
                var registrationId = await RetrieveRegistrationIdOrRequestNewOneAsync(
                    entityId, token, pnsPlatform, cancellationToken).ConfigureAwait(false);

                DeviceRegistration deviceRegistration = new DeviceRegistration(pnsPlatform, token, registrationId);

                var updateResult = await UpdateRegistrationAsync(
                    entityId, deviceRegistration, cancellationToken).ConfigureAwait(false);

                // Deleting the cached id is what makes the second retrieve call ask the server for
                // a new one instead of returning the stale id; the retry happens once only.
                if (updateResult == "Gone")
                {
                    await _configurationRepository.DeleteConfigurationAsync("NHS_REGISTRATION_ID");

                    deviceRegistration.NotificationHubRegistrationId = await RetrieveRegistrationIdOrRequestNewOneAsync(
                        entityId, token, pnsPlatform, cancellationToken).ConfigureAwait(false);

                    updateResult = await UpdateRegistrationAsync(
                        entityId, deviceRegistration, cancellationToken).ConfigureAwait(false);
                }

                // Any other reply, including a second "Gone", or a null value, is only logged, so
                // the caller cannot tell registration failed.
                if (updateResult != "Accepted" && updateResult != "OK")
                {
                    var message = $"Failed to register user for notifications. EntityId: {entityId}";
                    await _logService.LogExceptionAsync(
                        message,
                        new Exception(message),
                        false);
                }
            }
            catch (Exception ex)
            {
                // Catching Exception also swallows cancellation through the token, so
                // RegisterAsync completes normally when cancelled.
                await _logService.LogExceptionAsync($"Error thrown trying to register EntityId: {entityId} for notifications in function {CompilerHelpers.GetCurrentMethod()}.", ex, false).ConfigureAwait(false);
            }
        }

        public void SaveToken(string token)
        {
            Trace.WriteLine("[Push Notification Service] Save Token");

            // GetToken reads this same property back, so the two stay in step without extra
            // storage.
            _appInstanceService.PushNotificationDeviceHandleId = token;
        }

        string GetToken()
        {
            Trace.WriteLine("[Push Notification Service] Get Token from configuration repository");

            return _appInstanceService.PushNotificationDeviceHandleId;
        }

        async Task<string> RetrieveRegistrationIdOrRequestNewOneAsync(
            Guid entityId, string token, string pnsPlatform, CancellationToken cancellationToken)
        {
            // The cached id wins whenever present; the server is asked only on first registration
            // or after a "Gone" reply deleted it.
            if (!await _configurationRepository.HasConfigurationAsync("NHS_REGISTRATION_ID"))
            {
                var deviceRegistration = await RegisterDevice(entityId, token, pnsPlatform, cancellationToken);

                // Null or empty replies are not cached, so the next call will ask the server
                // again.
                if (!String.IsNullOrEmpty(deviceRegistration))
                {
                    await _configurationRepository.InsertConfigurationAsync(
                        "NHS_REGISTRATION_ID", deviceRegistration);
                }
            }

            // Read back from the repository even right after inserting, so the stored value is
            // what gets returned.
            var existingRegistrationRecord = await _configurationRepository.GetConfigurationAsync(
                "NHS_REGISTRATION_ID");

            // Null when no record exists, e.g. when the server returned nothing.
            return existingRegistrationRecord?.Value;
        }

        async Task<string> UpdateRegistrationAsync(Guid entityId, DeviceRegistration deviceRegistration, CancellationToken cancellationToken)
        {
            var url = $"api/PushNotificationRegisterApi/ManageRegistration/{entityId}";

            var response = 
                await _httpService.Post<string>(
                    url, deviceRegistration, cancellationToken).ConfigureAwait(false);

            // The string value is the status compared against "Gone", "Accepted" and "OK" in
            // RegisterAsync.
            return response.Value;
        }

        async Task<string> RegisterDevice(Guid entityId, string handle, string pnsPlatform, CancellationToken cancellationToken)
        {
            // The registration id is null because this request is the one that asks the server for
            // it.
            DeviceRegistration registration = new DeviceRegistration(pnsPlatform, handle, null);

            var url = $"api/PushNotificationRegisterApi/RegisterDevice/{entityId}";

            var response = 
                await _httpService.Post<string>(
                    url, registration, cancellationToken).ConfigureAwait(false);

            // This value becomes the cached hub registration id.
            return response.Value;
        }
    }
}
