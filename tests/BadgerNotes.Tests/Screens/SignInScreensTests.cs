/*
 * Each test starts signed out with no popups or modal pages, navigates to a start-up or sign-in
 * screen and waits for the exact chain of page type names the fixture's ToString gives, such as
 * "WelcomePage > LoginPage". Refusals are read through RefusedAsync, which runs a command and
 * waits for the error text it shows. Server state is changed only under a lock on the fixture's
 * State. The version test puts the server's minimum version back in a finally block, so later
 * tests are not stopped at the upgrade page.
 */
using BadgerNotes.Device;
using BadgerNotes.Models;
using BadgerNotes.Resources.Strings;
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.ViewModels;
using BadgerNotes.ViewModels.Auth;
using BadgerNotes.Views;
using BadgerNotes.Views.Auth;
using PortalServer;
using Prism.Commands;
using static BadgerNotes.Tests.Server.PortalFixture;

namespace BadgerNotes.Tests.Screens;

/// <summary>
/// The start-up and sign-in screens' rules the job tests (Jobs/SignInJobTests) don't take, against the
/// server stand-in: the upgrade page, the login's refusals, and an invite without NHS login.
/// </summary>
[Collection(ScreensCollection.Name)]
public class SignInScreensTests
{
    private readonly ScreensFixture _screens;

    public SignInScreensTests(ScreensFixture screens)
    {
        _screens = screens;
        // xUnit makes a new instance for each test, so these registrations run once per test
        // against the shared fixture.
        screens.Register(r =>
        {
            r.RegisterForNavigation<LaunchPage, LaunchPageViewModel>();
            r.RegisterForNavigation<WelcomePage, WelcomePageViewModel>();
            r.RegisterForNavigation<LoginPage, LoginPageViewModel>();
            r.RegisterForNavigation<CreateAccountPage, CreateAccountPageViewModel>();
            r.RegisterForNavigation<VerifyNumberPage, VerifyNumberPageViewModel>();
            r.RegisterForNavigation<CreatePasswordPage, CreatePasswordPageViewModel>();
            r.RegisterForNavigation<UpgradeAppPage, UpgradeAppPageViewModel>();
        });
    }

    [Fact]
    public async Task WhileTheServerNeedsANewerVersionTheAppStopsOnTheUpgradePage()
    {
        await SignedOutAsync();
        // Kept so the cached version check can be cleared.
        var appInstance = _screens.Get<IAppInstanceService>();
        try
        {
            // 2.0 is above the app's 1.0, so an upgrade is required.
            await ServerMinimumVersionAsync("2.0");
            await _screens.NavigateAsync("/LaunchPage");
            await Until("UpgradeAppPage");
            Assert.True(Phone.Preferences.Get(SettingsKeys.IsOnAppUpgradePage, false));

            // The count taken first means only pages opened by the upgrade command are checked,
            // and Single demands exactly one.
            var opened = Phone.Browser.Opened.Count;
            Top<UpgradeAppPageViewModel>().UpgradeCommand.Execute(null);
            Assert.Equal("https://play.google.com/store/apps/details?id=uk.co.priderel.badgernotes", Phone.Browser.Opened.Skip(opened).Single().ToString());

            // The app's own version (1.0) is enough for 1.0.
            await ServerMinimumVersionAsync("1.0");
            await _screens.NavigateAsync("/LaunchPage");
            await Until("WelcomePage");
            Assert.False(Phone.Preferences.Get(SettingsKeys.IsOnAppUpgradePage, false));
        }
        finally
        {
            // Back to 0.0 even when an assertion above fails.
            await ServerMinimumVersionAsync("0.0");
        }

        async Task ServerMinimumVersionAsync(string version)
        {
            lock (_screens.State) _screens.State.MinimumSupportedAppVersion = version;
            // The version is asked for once a minute at most.
            appInstance.LastRefreshedUtc.TryRemove("AppVersionInfo", out _);
            // Expected true only for versions other than 0.0 and 1.0: "2.0" gives true, "1.0" and
            // "0.0" give false.
            Assert.Equal(version != "0.0" && version != "1.0", await appInstance.ForceUpgradeRequired());
            // Cleared again so the next launch asks the server instead of reusing the answer
            // cached by the check above.
            appInstance.LastRefreshedUtc.TryRemove("AppVersionInfo", out _);
        }
    }

    [Fact]
    public async Task ALoginIsRefusedForAnInvalidEmailAWrongPasswordOrADisabledAccount()
    {
        await SignedOutAsync();
        await _screens.NavigateAsync("/NavigationPage/WelcomePage");
        await Until("WelcomePage");
        Top<WelcomePageViewModel>().LoginCommand.Execute(null);
        // LoginPage is pushed onto the same NavigationPage, so both names appear in the chain.
        await Until("WelcomePage > LoginPage");
        var login = Top<LoginPageViewModel>();
        Assert.False(login.HideNhsLoginButton);

        // An address with no domain is refused as an invalid email.
        login.Email = "jane.doe";
        login.Password = JanePassword;
        Assert.Equal(AppResources.InvalidEmail, await RefusedAsync(login.NextCommand, () => login.ErrorText));
        login.Email = Jane;
        login.Password = "wrong";
        Assert.Equal(AppResources.LoginFailed, await RefusedAsync(login.NextCommand, () => login.ErrorText));
        login.Email = "disabled.user@example.test";
        login.Password = "Disabled1!";
        Assert.Equal(AppResources.LoginAccountDisabled, await RefusedAsync(login.NextCommand, () => login.ErrorText));
        // Three refusals in a row leave the login page where it was.
        Assert.Equal("WelcomePage > LoginPage", _screens.ToString());
    }

    [Fact]
    public async Task AnInviteWithoutNhsLoginGoesStraightToItsCodeAndRefusesPasswordsThatDiffer()
    {
        await SignedOutAsync();
        var invite = NewInvite();
        await _screens.NavigateAsync("/NavigationPage/WelcomePage");
        await Until("WelcomePage");
        Top<WelcomePageViewModel>().CreateAccountCommand.Execute(null);
        await Until("WelcomePage > CreateAccountPage");
        var createAccount = Top<CreateAccountPageViewModel>();
        createAccount.Email = invite.Email;
        createAccount.SignupCode = invite.SecurityPhrase;
        createAccount.NextCommand.Execute(null);
        await Until("WelcomePage > VerifyNumberPage");
        var verify = Top<VerifyNumberPageViewModel>();
        // The invite's code is read from server state, hence the lock, once the create-account
        // step has run.
        lock (_screens.State) verify.Code = invite.Code!;
        verify.NextCommand.Execute(null);
        // With no NHS login the flow goes from the code straight to choosing a password.
        await Until("WelcomePage > CreatePasswordPage");

        var createPassword = Top<CreatePasswordPageViewModel>();
        createPassword.Password = "NewPassword1!";
        createPassword.RetypedPassword = "NewPassword2!";
        Assert.Equal(AppResources.PasswordNotMatch, await RefusedAsync(createPassword.NextCommand, () => createPassword.ErrorText));
        // The invite stays unused, so no account was made.
        Assert.False(invite.Used);
    }

    /// <summary>A phone with nobody signed in and no popups or modal pages left open.</summary>
    private async Task SignedOutAsync()
    {
        await _screens.ResetAsync();
        // Logging out and removing the PIN and lockout flags keeps an earlier test's state from
        // reaching this one.
        await _screens.Get<IAuthService>().LogOut();
        Phone.Preferences.Remove(SettingsKeys.IsPinSetup);
        Phone.Preferences.Remove(SettingsKeys.IsLockedOut);
    }

    /// <summary>A fresh copy of the seeded invite, without NHS login, so the seeded one stays unused for other tests.</summary>
    private Invite NewInvite()
    {
        lock (_screens.State)
        {
            var seeded = _screens.State.Invites.Single(i => i.Email == "tom.doe@example.test");
            // A new Id and an email built from a new Guid make each copy distinct; Code and Used
            // are left at their defaults.
            var invite = new Invite
            {
                Id = Guid.NewGuid(), InvitedBy = seeded.InvitedBy, Email = $"{Guid.NewGuid():N}@example.test", SecurityPhrase = seeded.SecurityPhrase,
                Forename = seeded.Forename, Surname = seeded.Surname, MobileNumber = seeded.MobileNumber, InvitedOn = DateTime.UtcNow,
                EntityRoles = seeded.EntityRoles
            };
            _screens.State.Invites.Add(invite);
            return invite;
        }
    }

    private T Top<T>() => _screens.TopViewModel<T>();

    /// <summary>Runs a command the page refuses and gives the error it shows.</summary>
    private static async Task<string> RefusedAsync(DelegateCommand command, Func<string> errorText)
    {
        command.Execute(null);
        // Polls up to 100 times 50 ms apart until an error shows and the command can run again.
        for (var wait = 0; wait < 100 && (string.IsNullOrEmpty(errorText()) || !command.CanExecute(null)); wait++)
            await Task.Delay(50);
        // Returns whatever is shown even after the wait runs out, so the caller's assert reports
        // it.
        return errorText();
    }

    /// <summary>Waits for the pages shown, and a moment more for them to get their parameters.</summary>
    private async Task Until(string shown)
    {
        for (var wait = 0; wait < 100 && _screens.ToString() != shown; wait++)
            await Task.Delay(50);
        // The extra 100 ms lets the shown pages get their parameters; Assert.Equal then reports
        // the expected and actual chains on a mismatch.
        await Task.Delay(100);
        Assert.Equal(shown, _screens.ToString());
    }
}
