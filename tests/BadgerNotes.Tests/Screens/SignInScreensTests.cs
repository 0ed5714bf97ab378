using BadgerNotes.Data.Repositories.Interfaces;
using BadgerNotes.Device;
using BadgerNotes.Models;
using BadgerNotes.Models.CareRecord;
using BadgerNotes.Models.Navigation;
using BadgerNotes.Resources.Strings;
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.ViewModels;
using BadgerNotes.ViewModels.Auth;
using BadgerNotes.ViewModels.Popups;
using BadgerNotes.Views;
using BadgerNotes.Views.Auth;
using BadgerNotes.Views.Popups;
using PortalServer;
using Prism.Commands;
using Prism.Ioc;
using Prism.Navigation;
using static BadgerNotes.Tests.Server.PortalFixture;

namespace BadgerNotes.Tests.Screens;

/// <summary>
/// The start-up and sign-in screens against the server stand-in: the page the app opens on, the
/// login with its verification code, the PIN, a new account from an invite, the privacy notice and
/// the upgrade page. The pages other areas own are stand-ins here that keep what they were sent.
/// </summary>
[Collection(ScreensCollection.Name)]
public class SignInScreensTests
{
    private const string Pin = "258147";
    private readonly ScreensFixture _screens;

    public SignInScreensTests(ScreensFixture screens)
    {
        _screens = screens;
        screens.Register(r =>
        {
            r.RegisterForNavigation<LaunchPage, LaunchPageViewModel>();
            r.RegisterForNavigation<WelcomePage, WelcomePageViewModel>();
            r.RegisterForNavigation<LoginPage, LoginPageViewModel>();
            r.RegisterForNavigation<CreateAccountPage, CreateAccountPageViewModel>();
            r.RegisterForNavigation<VerifyNumberPage, VerifyNumberPageViewModel>();
            r.RegisterForNavigation<CreatePasswordPage, CreatePasswordPageViewModel>();
            r.RegisterForNavigation<CreatePinPage, CreatePinPageViewModel>();
            r.RegisterForNavigation<EnterPinPage, EnterPinViewModel>();
            r.RegisterForNavigation<ForgotPinPopup, ForgotPinViewModel>();
            r.RegisterForNavigation<PrivacyNoticePage, PrivacyNoticePageViewModel>();
            r.RegisterForNavigation<UpgradeAppPage, UpgradeAppPageViewModel>();
            r.RegisterForNavigation<LanguagePickerPopup, LanguagePickerPopupViewModel>();
            r.RegisterForNavigation<AppFlyoutPage>();
            r.RegisterForNavigation<MainTabsPage>();
            r.RegisterForNavigation<NhsLoginPage>();
            r.RegisterForNavigation<IdentityProviderSelectionPage>();
        });
    }

    /// <summary>Area 3's shell, area 2's NHS pages: stand-ins that keep the parameters they were opened with.</summary>
    public class Shown : ContentPage, INavigatedAware
    {
        public INavigationParameters Parameters { get; private set; } = new NavigationParameters();
        public void OnNavigatedTo(INavigationParameters parameters) => Parameters = parameters;
        public void OnNavigatedFrom(INavigationParameters parameters) { }
    }

    public class AppFlyoutPage : FlyoutPage
    {
        public AppFlyoutPage() => Flyout = new ContentPage { Title = "Menu" };
    }

    public class MainTabsPage : Shown;

    public class NhsLoginPage : Shown;

    public class IdentityProviderSelectionPage : Shown;

    [Fact]
    public async Task TheAppOpensOnWelcomeThePinOrNhsLoginAsTheStoredStateSays()
    {
        await SignedOutAsync();
        await _screens.NavigateAsync("/LaunchPage");
        await Until("WelcomePage");
        Assert.Equal("Eng", Top<WelcomePageViewModel>().SelectedLanguageCode);

        // The install keeps its id from one start to the next.
        var appInstanceId = await _screens.Get<IAppInstanceService>().GetAppInstanceIdAsync();
        Assert.NotEqual(Guid.Empty, appInstanceId);

        Phone.Preferences.Set(SettingsKeys.IsPinSetup, true);
        await _screens.NavigateAsync("/LaunchPage");
        await Until("EnterPinPage");
        Assert.Equal(appInstanceId, await _screens.Get<IAppInstanceService>().GetAppInstanceIdAsync());

        Phone.Preferences.Set(SettingsKeys.RequiresReauthentication, true);
        await _screens.NavigateAsync("/LaunchPage");
        await Until("NhsLoginPage");
        Phone.Preferences.Remove(SettingsKeys.RequiresReauthentication);
        Phone.Preferences.Remove(SettingsKeys.IsPinSetup);
    }

    [Fact]
    public async Task WhileTheServerNeedsANewerVersionTheAppStopsOnTheUpgradePage()
    {
        await SignedOutAsync();
        var appInstance = _screens.Get<IAppInstanceService>();
        try
        {
            await ServerMinimumVersionAsync("2.0");
            await _screens.NavigateAsync("/LaunchPage");
            await Until("UpgradeAppPage");
            Assert.True(Phone.Preferences.Get(SettingsKeys.IsOnAppUpgradePage, false));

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
            await ServerMinimumVersionAsync("0.0");
        }

        async Task ServerMinimumVersionAsync(string version)
        {
            lock (_screens.State) _screens.State.MinimumSupportedAppVersion = version;
            // The version is asked for once a minute at most.
            appInstance.LastRefreshedUtc.TryRemove("AppVersionInfo", out _);
            Assert.Equal(version != "0.0" && version != "1.0", await appInstance.ForceUpgradeRequired());
            appInstance.LastRefreshedUtc.TryRemove("AppVersionInfo", out _);
        }
    }

    [Fact]
    public async Task ALoginNeedsRightDetailsAndTheCodeSentThenAPinTypedTwiceOpensTheApp()
    {
        await SignedOutAsync();
        await _screens.NavigateAsync("/NavigationPage/WelcomePage");
        await Until("WelcomePage");
        Top<WelcomePageViewModel>().LoginCommand.Execute(null);
        await Until("WelcomePage > LoginPage");
        var login = Top<LoginPageViewModel>();
        Assert.False(login.HideNhsLoginButton);

        login.Email = "jane.doe";
        login.Password = JanePassword;
        Assert.Equal(AppResources.InvalidEmail, await RefusedAsync(login.NextCommand, () => login.ErrorText));
        login.Email = Jane;
        login.Password = "wrong";
        Assert.Equal(AppResources.LoginFailed, await RefusedAsync(login.NextCommand, () => login.ErrorText));
        login.Email = "disabled.user@example.test";
        login.Password = "Disabled1!";
        Assert.Equal(AppResources.LoginAccountDisabled, await RefusedAsync(login.NextCommand, () => login.ErrorText));
        Assert.Equal("WelcomePage > LoginPage", _screens.ToString());

        login.Email = Jane;
        login.Password = JanePassword;
        login.NextCommand.Execute(null);
        await Until("WelcomePage > VerifyNumberPage");
        var verify = Top<VerifyNumberPageViewModel>();
        verify.Code = "000000";
        Assert.Equal(AppResources.VerificationCodeIncorrect, await RefusedAsync(verify.NextCommand, () => verify.ErrorText));
        verify.Code = CodeSentTo(JaneId);
        verify.NextCommand.Execute(null);
        await Until("WelcomePage > CreatePinPage");

        var createPin = Top<CreatePinPageViewModel>();
        createPin.Pin = Pin;
        createPin.RetypedPin = "258148";
        Assert.Equal(AppResources.PinNotMatch, await RefusedAsync(createPin.NextCommand, () => createPin.ErrorText));
        createPin.Pin = createPin.RetypedPin = "123456";
        Assert.Equal(AppResources.InvalidPinComplexity, await RefusedAsync(createPin.NextCommand, () => createPin.ErrorText));
        Assert.False(Phone.Preferences.Get(SettingsKeys.IsPinSetup, false));

        createPin.Pin = createPin.RetypedPin = Pin;
        createPin.NextCommand.Execute(null);
        await Until("MainTabsPage");
        Assert.Equal("/AppFlyoutPage/NavigationPage/MainTabsPage", Uri(_screens.TopPage!));
        var shown = ((MainTabsPage)_screens.TopPage!).Parameters;
        Assert.Equal((Pregnancy, CareRecordType.MaternityNotes), (shown.GetValue<Guid>(NavigationParams.SelectedEntityId), shown.GetValue<CareRecordType>(NavigationParams.CareRecordType)));
        Assert.True(Phone.Preferences.Get(SettingsKeys.IsPinSetup, false));
        Assert.Equal(Pin, (await _screens.Get<IAuthService>().GetCurrentUserCredentials()).Passcode);
    }

    [Fact]
    public async Task AWrongPinIsRefusedTheRightOneOpensTheAppAndAForgottenOneLogsOut()
    {
        await SignedOutAsync();
        await _screens.SignInAsync();
        await _screens.Get<IAuthService>().SavePin(Pin);
        Phone.Preferences.Set(SettingsKeys.IsPinSetup, true);

        await _screens.NavigateAsync("/LaunchPage");
        await Until("EnterPinPage");
        var enterPin = Top<EnterPinViewModel>();
        enterPin.Pin = "111111";
        Assert.Equal(AppResources.IncorrectPin, await RefusedAsync(enterPin.NextCommand, () => enterPin.ErrorText));
        enterPin.Pin = Pin;
        enterPin.NextCommand.Execute(null);
        await Until("MainTabsPage");
        Assert.Equal(Pregnancy, ((MainTabsPage)_screens.TopPage!).Parameters.GetValue<Guid>(NavigationParams.SelectedEntityId));

        await _screens.NavigateAsync("/EnterPinPage");
        Top<EnterPinViewModel>().LogoutCommand.Execute(null);
        await Until("EnterPinPage > ForgotPinPopup");
        var forgotPin = Top<ForgotPinViewModel>();
        forgotPin.CancelCommand.Execute(null);
        await Until("EnterPinPage");
        Top<EnterPinViewModel>().LogoutCommand.Execute(null);
        await Until("EnterPinPage > ForgotPinPopup");
        Top<ForgotPinViewModel>().LogoutCommand.Execute(null);
        await Until("LoginPage");
        Assert.False(Phone.Preferences.Get(SettingsKeys.IsPinSetup, false));
        Assert.Null(await _screens.Get<IAuthService>().GetCurrentUserCredentials());

        // With no page behind the login, Cancel goes to the welcome page.
        Top<LoginPageViewModel>().CancelCommand.Execute(null);
        await Until("WelcomePage");
    }

    [Fact]
    public async Task AnInviteMakesAnAccountWhosePrivacyNoticeIsAcceptedBeforeTheAppOpens()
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

        // An invite open to NHS login lets the user choose how to sign in.
        createAccount.NextCommand.Execute(null);
        await Until("WelcomePage > CreateAccountPage > IdentityProviderSelectionPage");
        var choice = ((IdentityProviderSelectionPage)_screens.TopPage!).Parameters;
        Assert.Equal((invite.Email, invite.SecurityPhrase, invite.Id), (choice.GetValue<string>(NavigationParams.Email), choice.GetValue<string>(NavigationParams.SignUpCode), choice.GetValue<Guid>(NavigationParams.InviteId)));
        await _screens.GoBackAsync(new NavigationParameters { { KnownNavigationParameters.UseModalNavigation, true } });

        lock (_screens.State) invite.EnabledExternalIdentityProviderTypes = null;
        createAccount.NextCommand.Execute(null);
        await Until("WelcomePage > VerifyNumberPage");
        var verify = Top<VerifyNumberPageViewModel>();
        lock (_screens.State) verify.Code = invite.Code!;
        verify.NextCommand.Execute(null);
        await Until("WelcomePage > CreatePasswordPage");

        var createPassword = Top<CreatePasswordPageViewModel>();
        createPassword.Password = "NewPassword1!";
        createPassword.RetypedPassword = "NewPassword2!";
        Assert.Equal(AppResources.PasswordNotMatch, await RefusedAsync(createPassword.NextCommand, () => createPassword.ErrorText));
        createPassword.RetypedPassword = "NewPassword1!";
        createPassword.NextCommand.Execute(null);
        await Until("WelcomePage > CreatePinPage");
        Assert.True(invite.Used);

        var createPin = Top<CreatePinPageViewModel>();
        createPin.Pin = createPin.RetypedPin = Pin;
        createPin.NextCommand.Execute(null);
        await Until("WelcomePage > CreatePinPage > PrivacyNoticePage");
        var notice = Top<PrivacyNoticePageViewModel>();
        Assert.True(notice.AllowPrivacyAccept);
        Assert.NotEmpty(notice.Sections);
        notice.AcceptCommand.Execute(null);
        await Until("MainTabsPage");
        Assert.True(await _screens.Get<BadgerNotes.Services.Interfaces.IPrivacyService>().IsPolicyAccepted());
        Assert.Equal(BabyDiary, ((MainTabsPage)_screens.TopPage!).Parameters.GetValue<Guid>(NavigationParams.SelectedEntityId));
    }

    [Fact]
    public async Task TheLanguageChosenBeforeLoginIsShownOnTheWelcomePage()
    {
        await SignedOutAsync();
        await _screens.NavigateAsync("/NavigationPage/WelcomePage");
        await Until("WelcomePage");
        Top<WelcomePageViewModel>().LanguagePickerCommand.Execute(null);
        await Until("WelcomePage > LanguagePickerPopup");
        var picker = Top<LanguagePickerPopupViewModel>();
        picker.SelectedLanguage = picker.SupportedLanguages.Single(language => language.CultureInfo == "pl");
        try
        {
            picker.ChangeLanguageCommand.Execute(null);
            await Until("WelcomePage");
            Assert.Equal("Pol", Top<WelcomePageViewModel>().SelectedLanguageCode);
            Assert.Equal("pl", Phone.Preferences.Get(SettingsKeys.PreferredLanguage, ""));
        }
        finally
        {
            _screens.Get<BadgerNotes.Services.Interfaces.ILanguageService>().SetPreferredLanguage(picker.SupportedLanguages.Single(language => language.CultureInfo == "en"));
        }
    }

    /// <summary>A phone with nobody signed in and no popups or modal pages left open.</summary>
    private async Task SignedOutAsync()
    {
        await _screens.ResetAsync();
        await _screens.Get<IAuthService>().LogOut();
        Phone.Preferences.Remove(SettingsKeys.IsPinSetup);
        Phone.Preferences.Remove(SettingsKeys.IsLockedOut);
    }

    /// <summary>A fresh copy of the seeded invite, so the seeded one stays unused for other tests.</summary>
    private Invite NewInvite()
    {
        lock (_screens.State)
        {
            var seeded = _screens.State.Invites.Single(i => i.Email == "tom.doe@example.test");
            var invite = new Invite
            {
                Id = Guid.NewGuid(), InvitedBy = seeded.InvitedBy, Email = $"{Guid.NewGuid():N}@example.test", SecurityPhrase = seeded.SecurityPhrase,
                Forename = seeded.Forename, Surname = seeded.Surname, MobileNumber = seeded.MobileNumber, InvitedOn = DateTime.UtcNow,
                EntityRoles = seeded.EntityRoles, EnabledExternalIdentityProviderTypes = seeded.EnabledExternalIdentityProviderTypes
            };
            _screens.State.Invites.Add(invite);
            return invite;
        }
    }

    private string CodeSentTo(Guid userId)
    {
        lock (_screens.State) return _screens.State.Accounts.Single(a => a.Id == userId).Code!;
    }

    private T Top<T>() => _screens.TopViewModel<T>();

    /// <summary>Runs a command the page refuses and gives the error it shows.</summary>
    private static async Task<string> RefusedAsync(DelegateCommand command, Func<string> errorText)
    {
        command.Execute(null);
        for (var wait = 0; wait < 100 && (string.IsNullOrEmpty(errorText()) || !command.CanExecute(null)); wait++)
            await Task.Delay(50);
        return errorText();
    }

    /// <summary>Waits for the pages shown, and a moment more for them to get their parameters.</summary>
    private async Task Until(string shown)
    {
        for (var wait = 0; wait < 100 && _screens.ToString() != shown; wait++)
            await Task.Delay(50);
        await Task.Delay(100);
        Assert.Equal(shown, _screens.ToString());
    }

    private string Uri(Page page) => "/" + string.Join("/", AncestorsAndSelf(page).Reverse().Select(p => p.GetType().Name));

    private static IEnumerable<Element> AncestorsAndSelf(Element element)
    {
        for (var e = element; e is Page; e = e.Parent)
            yield return e;
    }
}
