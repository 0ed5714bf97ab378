/*
 * Shows a local Android notification for an incoming push message and then refreshes the in-app
 * message counter. Messages are dropped when the PIN setup preference is false or when the text is
 * valid JSON, which is treated as a silent push. A tap on the notification opens MainActivity. On
 * API 26 and above the notification channel is created before posting. The inbox counter is
 * refreshed only when Xamarin.Forms is initialised, because the service comes from the Prism
 * container.
 */
using Android.App;
using AndroidX.Core.App;
using BadgerNotes.Helpers;
using BadgerNotes.Models.PushNotifications;
using BadgerNotes.Services.Interfaces;
using Prism.DryIoc;
using Prism.Ioc;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BadgerNotes.Droid.Services
{
    public class AndroidPushNotificationService : IDevicePushNotificationService
    {
        /// <summary>
        /// Every notification from this class shares this one channel ID.
        /// </summary>
        private const string ChannelId = "channel_id";

        public AndroidPushNotificationService()
        {
        }

        public async Task ReceiveNotification(PushNotificationMessageBase input)
        {
            // The default is false, so nothing is shown until the flag has been stored as true.
            var pin = Preferences.Get("IsPinSetup", false);

            if (!pin || JsonHelper.IsValidJson(input.MessageText))
            {
                // don't show the notification if it's a silent push or the app's not pin-setup
                return;
            }

            //Create an intent that will be triggered when the notification is tapped.
            var resultIntent = new Android.Content.Intent(Android.App.Application.Context, typeof(MainActivity));
            // ClearTop brings an existing MainActivity to the front and closes the activities
            // above it, instead of stacking a new copy.
            resultIntent.AddFlags(Android.Content.ActivityFlags.ClearTop);
            // The request code comes from the current ticks, truncated with unchecked, so each
            // pending intent is distinct. Android 12 and above require the mutability flag, and
            // Immutable is used here.
            var resultPendingIntent = PendingIntent.GetActivity(Android.App.Application.Context, unchecked((int)DateTime.UtcNow.Ticks), resultIntent, PendingIntentFlags.Immutable);

            var builder = new NotificationCompat.Builder(Android.App.Application.Context, ChannelId)
                .SetContentIntent(resultPendingIntent)
                .SetSmallIcon(2131165438)
                .SetStyle(new NotificationCompat.BigTextStyle().BigText(input.MessageText))
                .SetTicker("Badger Notes")
                .SetWhen(0)
                .SetContentText(input.MessageText)
                .SetAutoCancel(true)
                .SetShowWhen(false)
                .SetSound(Android.Media.RingtoneManager.GetDefaultUri(Android.Media.RingtoneType.Notification));

            var notificationManager = NotificationManager.FromContext(Android.App.Application.Context);

#pragma warning disable CA1416 // This call site is reachable on all platforms. 'NotificationChannel' is unsupported on: 'android' 21.0 and later
            // Notification channels exist only from API 26. Creating a channel that already exists
            // does not reset the settings the user has chosen for it.
            if ((int)Android.OS.Build.VERSION.SdkInt >= 26)
            {
                var channelNameJava = new Java.Lang.String("notifications channel");

                var notificationChannel = new NotificationChannel(ChannelId, channelNameJava, NotificationImportance.High)
                {
                    LockscreenVisibility = NotificationVisibility.Public,
                };

                builder.SetChannelId(ChannelId);
                notificationManager.CreateNotificationChannel(notificationChannel);
            }
#pragma warning restore CA1416

            // The ID comes from the current ticks, so each message is posted as a separate
            // notification instead of replacing the previous one.
            notificationManager.Notify(unchecked((int)DateTime.UtcNow.Ticks), builder.Build());

            if (Forms.IsInitialized)
            {
                var container = ((PrismApplication)Xamarin.Forms.Application.Current).Container as IContainerProvider;

                var messageInboxService = container.Resolve<IMessageInboxService>();

                messageInboxService?.RefreshMessageCounter();
            }
        }
    }
}
