// Stand-in for the app's Android head on this phone (AndroidInitializer, MainActivity and the Firebase
// messaging service of the Android build, which can't be built here): the platform services
// AndroidInitializer registers, from the phone's stand-ins; MainActivity's start (the device's push
// token handed to the app when online) and its user-interaction hook (each touch extends the idle
// session); the messaging service handing each delivered push message to the app.
// The app's services are not a dependency of the phone, so this file is compiled by the programs that
// hold both (the host and the tests).
using BadgerNotes.Helpers;
using BadgerNotes.Models;
using BadgerNotes.Models.PushNotifications;
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.Services.Interfaces;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;
using Priderel.Shared.Mobile.Framework.Helpers;
using Prism.Ioc;

namespace BadgerNotes.Device;

public static class AndroidHead
{
    /// <summary>
    /// Starts the app made by <paramref name="createMauiApp"/> (MauiProgram.CreateMauiApp) on the installed
    /// phone, as the Android head does: the platform services registered with the app's, then the window,
    /// the push token and the touch hook. <paramref name="beforeWindow"/> runs once the app's services are
    /// registered; <paramref name="pagesChanged"/> hears each page stack the start shows.
    /// </summary>
    public static Task<PhoneApp> StartAsync(Func<MauiApp> createMauiApp, Action<string>? pagesChanged = null, Action? beforeWindow = null) =>
        PhoneApp.StartAsync(() =>
        {
            var mauiApp = createMauiApp();
            RegisterTypes(ContainerLocator.Current);
            beforeWindow?.Invoke();
            return mauiApp;
        }, app =>
        {
            app.PagesChanged += pagesChanged;
            var container = ContainerLocator.Container;
            if (container.Resolve<IConnectivity>().NetworkAccess == NetworkAccess.Internet)
                container.Resolve<ISharedPushNotificationService>().SaveToken(Phone.Messaging.Token);
            app.Screen.Touched += () => container.Resolve<IIdleActivityService>().ExtendSession();
            Phone.Messaging.MessageReceived += data =>
            {
                data.TryGetValue("message", out var text);
                return container.Resolve<IDevicePushNotificationService>().ReceiveNotification(new PushNotificationMessageBase { MessageText = text });
            };
        });

    /// <summary>AndroidInitializer.RegisterTypes: the platform's services, after the app's own registrations.</summary>
    public static void RegisterTypes(IContainerRegistry containerRegistry)
    {
        containerRegistry.RegisterInstance<IKeyboardHelper>(Phone.Keyboard);
        containerRegistry.RegisterInstance<IStatusBarHelper>(Phone.StatusBar);
        containerRegistry.RegisterSingleton<IHttpHelper, AndroidHttpHelper>();
        containerRegistry.Register<IDevicePushNotificationService, PhoneNotifications>();
        containerRegistry.Register<ICameraService, PhoneCamera>();
    }
}

/// <summary>
/// The Android push notification service: a message shows in the phone's tray unless it is a silent
/// one (its text is JSON) or no PIN is set up yet; then the app's unread count is refreshed.
/// </summary>
public sealed class PhoneNotifications(IPreferences preferences, IMessageInboxService messageInboxService) : IDevicePushNotificationService
{
    public Task ReceiveNotification(PushNotificationMessageBase input)
    {
        if (!preferences.Get(SettingsKeys.IsPinSetup, false) || JsonHelper.IsValidJson(input.MessageText))
            return Task.CompletedTask;
        Phone.Messaging.Shown.Enqueue(input.MessageText);
        messageInboxService.RefreshMessageCounter();
        return Task.CompletedTask;
    }
}
