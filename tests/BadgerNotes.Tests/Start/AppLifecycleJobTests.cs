using BadgerNotes.Device;
using BadgerNotes.Models;
using BadgerNotes.Models.MessageTypes;
using BadgerNotes.Resources.Strings;
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.Themes;
using BadgerNotes.Views.Auth;
using LocalizationResourceManager.Maui;
using Microsoft.AppCenter;
using Priderel.PatientPortal.ServiceModels.PushNotifications;
using Prism.Events;
using Prism.Navigation;

namespace BadgerNotes.Tests.Start;

/// <summary>The app-lifecycle jobs (J27–J33): the app started from MauiProgram on the phone, against the server stand-in.</summary>
[Collection(PhoneAppCollection.Name)]
public class AppLifecycleJobTests(PhoneAppFixture phone)
{
    private static readonly Guid Pregnancy = new("22222222-2222-2222-2222-222222222221");

    [Fact]
    public async Task J27_TheIdleTimeoutAndMoreThanAMinuteAwayAskForThePinAgain()
    {
        await phone.StartAsync();
        await phone.SignInAsync();

        // The idle session runs out (15 minutes here, what IdleActivityService then publishes): the PIN popup.
        phone.Get<IEventAggregator>().GetEvent<IdleActivityTimeoutMsg>().Publish();
        await phone.ShownAsync("EnterPinPopup");
        await phone.RunAsync($"type Pin {PhoneAppFixture.JanePin}", "tap NextCommand");
        await phone.WaitForAsync(() => phone.Screen.Popups.Count == 0 && phone.Screen.Top == "CarePlanPage", "the care plan again");

        // Back within a minute: no PIN.
        await phone.RunAsync("sleep", "resume");
        Assert.True(phone.Screen.Popups.Count == 0, phone.Screen.ToString());

        // Asleep, the idle timeout waits for the return; back after more than 60 s (the stored sleep
        // time as the wait leaves it): the PIN popup.
        await phone.RunAsync("sleep");
        phone.Get<IEventAggregator>().GetEvent<IdleActivityTimeoutMsg>().Publish();
        Assert.True(phone.Screen.Popups.Count == 0, phone.Screen.ToString());
        Phone.Preferences.Set(SettingsKeys.AppLastSleep, DateTime.Now.AddSeconds(-61));
        await phone.RunAsync("resume");
        await phone.ShownAsync("EnterPinPopup");
    }

    [Fact]
    public async Task J28_APasswordChangedOnAnotherDeviceLogsThisPhoneOutToWelcomeWithTheMessage()
    {
        await phone.StartAsync();
        await phone.SignInAsync();

        // Another device changes the password: the server ends this phone's session (480 on its next call).
        phone.Server(s => s.Sessions.Values.Where(x => x.UserId == s.ByEmail(PhoneAppFixture.Jane)!.Id).ToList().ForEach(x => x.ForcedOut = true));
        await phone.RunAsync("tap OpenMessageInboxCommand");

        // Welcome, with the message (and whatever the call that met the 480 says of its own).
        await phone.WaitForAsync(() => phone.Screen.VisiblePage is WelcomePage && phone.Screen.Popups.Count > 0, "Welcome with a message");
        Assert.False(Phone.Preferences.Get(SettingsKeys.IsPinSetup, false));
        var messages = new List<string?>();
        while (phone.Screen.Popups.Count > 0)
        {
            messages.Add(phone.Screen.PopupText);
            await phone.RunAsync("tap ConfirmCommand");
        }
        Assert.Contains(messages, text => text!.Contains(AppResources.ForceLogoutMessage));
        await phone.ShownAsync("WelcomePage");
    }

    [Fact]
    public async Task J29_ARevokedNhsLoginAsksForNhsLoginAgainThenLetsTheUserBackIn()
    {
        await phone.StartAsync();
        await phone.ShownAsync("WelcomePage");
        await phone.RunAsync("tap LoginCommand", "tap NhsLoginCommand", "type IsPositiveResponseChecked true", "tap ContinueCommand");
        await phone.ShownAsync("CreatePinPage");
        await phone.RunAsync($"type Pin {PhoneAppFixture.JanePin}", $"type RetypedPin {PhoneAppFixture.JanePin}", "tap NextCommand");
        await phone.WaitForAsync(() => phone.Screen.PageStack.Contains("MainTabsPage"), "the main tabs");

        // NHS login revokes the app's token (and, told to, no longer knows the patient); the next start
        // refreshes the session with it (483): after the PIN, the re-authentication message.
        async Task RevokedAtTheNextStartAsync(bool forgetPatient)
        {
            phone.Server(s => s.NhsAccounts.ForEach(n =>
            {
                n.RevokedTokens.AddRange(n.RefreshTokens);
                n.RefreshTokens.Clear();
                if (forgetPatient)
                    n.UserId = null;
            }));
            await phone.StartAsync(samePhone: true);
            await phone.RunAsync($"type Pin {PhoneAppFixture.JanePin}", "tap NextCommand");
            await phone.WaitForAsync(() => phone.Screen.PopupText?.Contains(AppResources.RequiresReauthentication) == true, "the re-authentication message");
            await phone.RunAsync("tap ConfirmCommand");
        }

        await RevokedAtTheNextStartAsync(forgetPatient: false);
        // NHS login signs the user in again (a new token): back to the PIN, then into the app.
        await phone.ShownAsync("EnterPinPage");
        Assert.False(Phone.Preferences.Get(SettingsKeys.RequiresReauthentication, false));
        await phone.RunAsync($"type Pin {PhoneAppFixture.JanePin}", "tap NextCommand");
        await phone.WaitForAsync(() => phone.Screen.PageStack.Contains("MainTabsPage"), "the main tabs");

        // Revoked again, and NHS login now finds no account: closing its error ends the re-login, and
        // the next user, who signs in with a password, is asked for the PIN at the next start.
        var accounts = phone.Server(s => s.NhsAccounts.Select(n => (Nhs: n, n.UserId)).ToList());
        try
        {
            await RevokedAtTheNextStartAsync(forgetPatient: true);
            await phone.ShownAsync("NhsLoginErrorPage");
            await phone.RunAsync("tap CloseCommand");
            await phone.SignInAsync();
            await phone.StartAsync(samePhone: true);
            await phone.ShownAsync("EnterPinPage");
        }
        finally
        {
            phone.Server(_ => accounts.ForEach(a => a.Nhs.UserId = a.UserId));
        }
    }

    [Fact]
    public async Task J30_AServerMinimumAboveTheAppsVersionSendsTheResumedAppToTheUpgradePage()
    {
        // Started offline, the app has not read the server's minimum version yet.
        await phone.StartAsync(beforeStart: () => Phone.Connectivity.NetworkAccess = Microsoft.Maui.Networking.NetworkAccess.None);
        await phone.ShownAsync("WelcomePage");
        phone.Server(s => s.MinimumSupportedAppVersion = $"{Phone.AppInfo.Version.Major + 1}.0");
        try
        {
            await phone.RunAsync("online", "sleep", "resume");
            await phone.ShownAsync("UpgradeAppPage");
        }
        finally
        {
            phone.Server(s => s.MinimumSupportedAppVersion = "0.0");
        }
    }

    [Fact]
    public async Task J31_AMessageReadOfflineIsSentToTheServerOnceTheNetworkIsBack()
    {
        await phone.StartAsync();
        await phone.SignInAsync();
        var message = phone.Server(s => s.Records[Pregnancy].Messages.First(m => !m.IsRead));
        await phone.RunAsync("tap OpenMessageInboxCommand");
        await phone.ShownAsync("MessageInboxPage");
        await phone.WaitForAsync(() => phone.Screen.Read("MessageList") is System.Collections.ICollection { Count: > 0 }, "the messages");
        var index = ((IEnumerable<object>)phone.Screen.Read("MessageList")!).Select(m => (long)m.GetType().GetProperty("Id")!.GetValue(m)!).ToList().IndexOf(message.Id);

        await phone.RunAsync("offline", $"tap ViewMessageCommand MessageList[{index}]");
        await phone.ShownAsync("MessagePage");
        Assert.False(phone.Server(_ => message.IsRead));

        await phone.RunAsync("online");
        await phone.WaitForAsync(() => phone.Server(_ => message.IsRead), "the message read on the server");
        Assert.Equal("", Phone.Preferences.Get("OfflineReadMessages", ""));
    }

    [Fact]
    public async Task J32_ThePhonesPushTokenIsRegisteredAndADeliveredMessageRefreshesTheUnreadCount()
    {
        await phone.StartAsync();
        await phone.SignInAsync();
        await phone.WaitForAsync(() => phone.Server(s => s.PushRegistrations.Any(r => r.Handle == Phone.Messaging.Token && r.EntityId == Pregnancy)), "the registration");
        var unread = (string)phone.Screen.Read("UnreadMessagesCount")!;

        // The care team sends a message, and the server pushes it to the phone.
        phone.Server(s =>
        {
            var messages = s.Records[Pregnancy].Messages;
            messages.Add(new InboxMessage { Id = messages.Max(m => m.Id) + 1, Title = "New message", Content = "Please call the unit.", ReceivedOn = DateTime.UtcNow, UserId = s.ByEmail(PhoneAppFixture.Jane)!.Id });
        });
        Assert.Equal("notification: You have a new message", await phone.App.RunAsync("push You have a new message"));
        await phone.WaitForAsync(() => (string?)phone.Screen.Read("UnreadMessagesCount") == (int.Parse(unread) + 1).ToString(), "the new unread count");
    }

    [Fact]
    public async Task J33_TheStartRestoresLanguageAndThemeBeforeTheFirstPageAndLogsAFailedNavigation()
    {
        string? firstPage = null, language = null;
        ThemeType? theme = null;
        await phone.StartAsync(beforeStart: () =>
        {
            Phone.Preferences.Set(SettingsKeys.SelectedTheme, (int)ThemeType.Dark);
            Phone.Preferences.Set("PreferredLanguage", "cy");
        }, pagesChanged: pages =>
        {
            if (firstPage != null)
                return;
            (firstPage, language, theme) = (pages, LocalizationManager.Current.CurrentCulture.TwoLetterISOLanguageName, phone.Get<IThemeManager>().CurrentTheme);
        });
        Assert.Equal("LaunchPage", firstPage);
        Assert.Equal("cy", language);
        Assert.Equal(ThemeType.Dark, theme);
        // UKDEVLOCAL, a DEV environment: the debug analytics keys.
        Assert.Contains("DEBUG", AppCenter.AppSecret);

        // A navigation that fails is logged (and sent with the logs).
        Assert.False((await phone.Get<INavigationService>().NavigateAsync("NoSuchPage")).Success);
        await phone.WaitForAsync(() =>
        {
            phone.Get<ILogService>().UploadLogsAsync().Wait();
            return phone.Server(s => s.ExceptionLogs.Any(l => l.Description == "Failed to navigate to: NoSuchPage"));
        }, "the failed navigation in the logs");
    }
}
