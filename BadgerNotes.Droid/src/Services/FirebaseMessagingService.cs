/*
 * Receives Firebase Cloud Messaging callbacks and passes them to the app. A new registration token
 * is handed to the shared push notification service from the Prism container. An incoming
 * message's "message" data value is wrapped in a PushNotificationMessageBase and passed to the
 * device notification service. That service comes from the container when Xamarin.Forms is
 * initialised, and is otherwise constructed directly, so messages still arrive when the app UI is
 * not running. Exceptions are caught in both callbacks and reported through LogException, which
 * falls back to logcat.
 */
using Android.App;
using Android.Util;
using BadgerNotes.Models.PushNotifications;
using BadgerNotes.Services.Interfaces;
using Firebase.Messaging;
using Prism.DryIoc;
using Prism.Ioc;
using System;
using Xamarin.Forms;

namespace BadgerNotes.Droid.Services
{
    /// <summary>
    /// The Service attribute adds this class to the manifest under the given name. The
    /// MESSAGING_EVENT intent filter is what routes Firebase messages to it.
    /// </summary>
    [Service(Name = "priderel.priderel_patientportal_mobile_maternitynotes_droid.FirebaseMessagingService")]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class FirebaseMessagingService : Firebase.Messaging.FirebaseMessagingService
    {
        private const string Tag = nameof(FirebaseMessagingService);

        public override void OnNewToken(string token)
        {
            try
            {
                Log.Debug(Tag, "Refreshed token");

                // If no Forms application is running, the cast yields null and the Container
                // access throws. That exception is caught below, and the token is not saved.
                var container = ((PrismApplication)Xamarin.Forms.Application.Current).Container as IContainerProvider;

                var sharePushNotificationService = container.Resolve<ISharedPushNotificationService>();

                sharePushNotificationService.SaveToken(token);
            }
            catch (Exception e)
            {
                LogException($"[{Tag}] receiving token crashed: ", e);
            }
        }

        // The method is async void, so only the try block stops its exceptions from escaping. The
        // awaited call is inside that block.
        public override async void OnMessageReceived(RemoteMessage message)
        {
            try
            {
                Log.Debug(Tag, "[FirebaseMessagingService] ANDROID MESSAGE RECEIVED");

                // A message without a "message" key leaves rawData null, so the notification
                // service receives null text.
                message.Data.TryGetValue("message", out var rawData);

                var input = new PushNotificationMessageBase() { MessageText = rawData };

                IDevicePushNotificationService devicePushNotificationService;

                if (Forms.IsInitialized)
                {
                    var container = ((PrismApplication)Xamarin.Forms.Application.Current).Container as IContainerProvider;

                    devicePushNotificationService = container.Resolve<IDevicePushNotificationService>();
                }
                else
                {
                    // This fallback creates the Android service directly, since no container is
                    // available before Forms starts.
                    devicePushNotificationService = new AndroidPushNotificationService();
                }

                await devicePushNotificationService.ReceiveNotification(input);
            }
            catch (Exception e)
            {
                LogException($"[{Tag}] receiving notification crashed: ", e);
            }
        }

        // The log service is resolved from the container. Any failure there, such as no running
        // application, falls back to a logcat line.
        private void LogException(string message, Exception ex)
        {
            try
            {
                var container = ((PrismApplication)Xamarin.Forms.Application.Current).Container as IContainerProvider;
                var logService = container.Resolve<ILogService>();
                // The returned task is not awaited, so only exceptions thrown before its first
                // asynchronous step reach the catch.
                logService.LogExceptionAsync(message, ex, false, null, false);
            }
            catch
            {
                Log.Debug(Tag, message + ex.Message);
            }
        }
    }
}
