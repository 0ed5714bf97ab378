using System.Text.RegularExpressions;
using BadgerNotes.Data.Repositories.Interfaces;
using BadgerNotes.Device;
using BadgerNotes.Models;
using BadgerNotes.Models.Navigation;
using BadgerNotes.Resources.Strings;
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.Services.Interfaces;
using BadgerNotes.ViewModels.Auth;
using BadgerNotes.ViewModels.Popups;
using BadgerNotes.Views.Auth;
using BadgerNotes.Views.Popups;
using PortalServer;
using Priderel.PatientPortal.ServiceModels.IdentityProviders;
using Priderel.Shared.Mobile.Framework.Popup.Views;
using Prism.Ioc;
using Prism.Navigation;
using static BadgerNotes.Tests.Server.PortalFixture;

namespace BadgerNotes.Tests.Screens;

/// <summary>
/// NHS login (area 2): the identity-provider choice, the GP-location question, signing in and
/// registering through the server's NHS login pages in the phone's web view, the errors and
/// re-authentication. The other areas' pages the NHS pages go on to stand in as empty pages under
/// their names, keeping what they are given.
/// </summary>
[Collection(ScreensCollection.Name)]
public class NhsLoginScreensTests(ScreensFixture screens) : IAsyncLifetime
{
    public sealed class LoginPage : ContentPage;
    public sealed class WelcomePage : ContentPage;
    public sealed class VerifyNumberPage : ContentPage;
    public sealed class CreatePinPage : ContentPage;
    public sealed class EnterPinPage : ContentPage;

    public sealed class Arrival : INavigatedAware
    {
        public INavigationParameters Parameters { get; private set; } = null!;
        public void OnNavigatedTo(INavigationParameters parameters) => Parameters = parameters;
        public void OnNavigatedFrom(INavigationParameters parameters) { }
    }

    private static void Register(IContainerRegistry r)
    {
        r.RegisterForNavigation<IdentityProviderSelectionPage, IdentityProviderSelectionPageViewModel>();
        r.RegisterForNavigation<ConfirmGpLocationPopup, ConfirmGpLocationPopupViewModel>();
        r.RegisterForNavigation<NhsLoginPage, NhsLoginPageViewModel>();
        r.RegisterForNavigation<NhsLoginRegisterPage, NhsLoginRegisterPageViewModel>();
        r.RegisterForNavigation<FinishAccountCreationPage, FinishAccountCreationPageViewModel>();
        r.RegisterForNavigation<NhsLoginErrorPage, NhsLoginErrorPageViewModel>();
        r.RegisterForNavigation<NhsLoginChangeDetailsPage, NhsLoginChangeDetailsPageViewModel>();
        r.RegisterForNavigation<LoginPage, Arrival>();
        r.RegisterForNavigation<WelcomePage, Arrival>();
        r.RegisterForNavigation<VerifyNumberPage, Arrival>();
        r.RegisterForNavigation<CreatePinPage, Arrival>();
        r.RegisterForNavigation<EnterPinPage, Arrival>();
    }

    /// <summary>A phone with nobody signed in, on the welcome page.</summary>
    public async Task InitializeAsync()
    {
        screens.Register(Register);
        await screens.ResetAsync();
        await screens.Get<IAuthService>().LogOut();
        Phone.Preferences.Remove(SettingsKeys.IsPinSetup);
        Phone.Preferences.Remove(SettingsKeys.RequiresReauthentication);
        await screens.NavigateAsync("/NavigationPage/WelcomePage");
    }

    public Task DisposeAsync() => screens.ResetAsync();

    /// <summary>Waits for the web view and the view models' work to bring the page on top.</summary>
    private async Task<T> ShownAsync<T>(Func<T, bool>? which = null) where T : Page
    {
        for (var i = 0; i < 400 && !(screens.TopPage is T { BindingContext: not Arrival { Parameters: null } } page && (which?.Invoke(page) ?? true)); i++)
            await Task.Delay(25);
        return Assert.IsType<T>(screens.TopPage);
    }

    /// <summary>Waits for an error page (another than the one given) and its message.</summary>
    private async Task<string> ErrorShownAsync(Page? not = null) =>
        ((NhsLoginErrorPageViewModel)(await ShownAsync<NhsLoginErrorPage>(page => page != not && ((NhsLoginErrorPageViewModel)page.BindingContext).ErrorMessage != null)).BindingContext).ErrorMessage;

    private INavigationParameters Given => screens.TopViewModel<Arrival>().Parameters;

    private async Task<string?> ConfigAsync(string key) => (await screens.Get<IConfigurationRepository>().GetConfigurationAsync(key))?.Value;

    /// <summary>The signed-in state: the stored user, NHS login's token for the session refresh, and a session the server takes.</summary>
    private async Task AssertSignedInWithNhsLoginAsync(Guid userId)
    {
        Assert.Equal(userId.ToString(), (await screens.Get<IAuthService>().GetCurrentUserCredentials()).Id);
        Assert.Equal(IdentityProviderType.NhsLogin.ToString(), await ConfigAsync("IDENTITY_PROVIDER_TYPE"));
        Assert.False(string.IsNullOrEmpty(await ConfigAsync("REFRESH_TOKEN")));
        Assert.Equal(userId, (await screens.Get<IMembershipService>().GetCurrentUserAsync(Ct))!.UserId);
    }

    /// <summary>An unused invite for Ann Doe, kept in secure storage as CreateAccountPage keeps it.</summary>
    private async Task<Invite> NewInviteAsync()
    {
        var invite = new Invite { Id = Guid.NewGuid(), Email = $"ann.{Guid.NewGuid():N}@example.test", SecurityPhrase = "green door", Forename = "Ann", Surname = "Doe", MobileNumber = "07700 900009", InvitedOn = DateTime.UtcNow };
        lock (screens.State)
            screens.State.Invites.Add(invite);
        await Phone.SecureStorage.SetAsync("InviteId", invite.Id.ToString());
        return invite;
    }

    private Task OpenIdentityProviderSelectionAsync(Invite invite) => screens.NavigateAsync("IdentityProviderSelectionPage", new NavigationParameters
    {
        { NavigationParams.Email, invite.Email }, { NavigationParams.SignUpCode, invite.SecurityPhrase }, { NavigationParams.InviteId, invite.Id }, { "useModalNavigation", true }
    });

    [Fact]
    public async Task EachIdentityProviderChoiceIsRecordedForTheInviteAndLeadsOn()
    {
        var invite = await NewInviteAsync();
        await OpenIdentityProviderSelectionAsync(invite);
        screens.TopViewModel<IdentityProviderSelectionPageViewModel>().NhsLoginRegisterCommand.Execute(null);
        await ShownAsync<ConfirmGpLocationPopup>();
        Assert.Equal(IdentityProviderType.NhsLogin, invite.SelectedIdentityProviderType);
        screens.TopViewModel<ConfirmGpLocationPopupViewModel>().CloseCommand.Execute(null);

        // The standard account is verified with a code sent for the invite.
        await ShownAsync<IdentityProviderSelectionPage>();
        screens.TopViewModel<IdentityProviderSelectionPageViewModel>().StandardAccountRegisterCommand.Execute(null);
        await ShownAsync<VerifyNumberPage>();
        Assert.Equal(IdentityProviderType.Standard, invite.SelectedIdentityProviderType);
        Assert.NotNull(invite.Code);
        Assert.Equal((invite.Id, false), (Given.GetValue<Guid>(NavigationParams.InviteId), Given.GetValue<bool>(NavigationParams.IsFromLogin)));
    }

    [Fact]
    public void TheGpLocationAnswerDecidesWhetherNhsLoginCanGoOn()
    {
        (bool Continue, bool Unavailable, bool CreateAccountReminder) Answer(bool fromIdentityProviderSelection, bool gpInEngland)
        {
            var popup = screens.Get<ConfirmGpLocationPopupViewModel>();
            popup.Initialize(new NavigationParameters { { NavigationParams.IsFromIdentityProviderSelection, fromIdentityProviderSelection } });
            if (gpInEngland)
                popup.IsPositiveResponseChecked = true;
            else
                popup.IsNegativeResponseChecked = true;
            return (popup.ShowContinueButton, popup.ShowNhsLoginUnavailableText, popup.ShowCreateAccountText);
        }

        Assert.Equal((false, true, false), Answer(true, false));
        Assert.Equal((true, false, false), Answer(true, true));
        // Signing in with NHS login only reaches an account that exists.
        Assert.Equal((true, false, true), Answer(false, true));
    }

    [Fact]
    public async Task SigningInWithNhsLoginStoresTheUserAndSessionThenSetsUpThePin()
    {
        await screens.NavigateAsync("LoginPage");
        await screens.NavigateAsync("ConfirmGpLocationPopup");
        var popup = screens.TopViewModel<ConfirmGpLocationPopupViewModel>();
        popup.IsPositiveResponseChecked = true;
        popup.ContinueCommand.Execute(null);

        await ShownAsync<CreatePinPage>();
        Assert.True(Given.GetValue<bool>(NavigationParams.IsNewLogin));
        await AssertSignedInWithNhsLoginAsync(JaneId);
    }

    [Fact]
    public async Task ReauthenticatingWithNhsLoginClearsTheRequestAndReturnsToThePin()
    {
        // Signed in with NHS login, whose token has been revoked: the server asks for a new NHS login.
        await screens.SignInAsync();
        var config = screens.Get<IConfigurationRepository>();
        await config.UpdateConfigurationAsync("IDENTITY_PROVIDER_TYPE", IdentityProviderType.NhsLogin.ToString());
        await config.UpdateConfigurationAsync("REFRESH_TOKEN", "nhs-revoked-token-1");
        Phone.Preferences.Set(SettingsKeys.IsPinSetup, true);
        var reauthentications = screens.Reauthentications;
        Assert.False((await screens.Get<IAuthService>().RefreshSession(Ct)).Success);
        Assert.Equal(reauthentications + 1, screens.Reauthentications);

        // What the app does on that request.
        Phone.Preferences.Set(SettingsKeys.RequiresReauthentication, true);
        await screens.NavigateAsync("/NhsLoginPage", new NavigationParameters { { "useModalNavigation", true }, { "animated", false } });

        await ShownAsync<EnterPinPage>();
        Assert.False(Phone.Preferences.Get(SettingsKeys.RequiresReauthentication, false));
        Assert.NotEqual("nhs-revoked-token-1", await ConfigAsync("REFRESH_TOKEN"));
        await AssertSignedInWithNhsLoginAsync(JaneId);
    }

    [Fact]
    public async Task AFailedNhsLoginShowsItsErrorWhereTryAgainLoadsNhsLoginAgainAndCloseLeavesIt()
    {
        // Re-authenticating while NHS login finds no account for the patient.
        await screens.SignInAsync();
        Phone.Preferences.Set(SettingsKeys.IsPinSetup, true);
        List<(NhsAccount Nhs, Guid? UserId)> accounts;
        lock (screens.State)
        {
            accounts = screens.State.NhsAccounts.Select(nhs => (nhs, nhs.UserId)).ToList();
            accounts.ForEach(account => account.Nhs.UserId = null);
        }
        try
        {
            await screens.NavigateAsync("/NhsLoginPage", new NavigationParameters { { "useModalNavigation", true }, { "animated", false } });
            Assert.Equal(AppResources.NhsLoginUserNotFound, await ErrorShownAsync());
            var error = screens.TopPage;

            screens.TopViewModel<NhsLoginErrorPageViewModel>().TryAgainCommand.Execute(null);
            Assert.Equal(AppResources.NhsLoginUserNotFound, await ErrorShownAsync(error));

            // Leaving re-authentication ends the session.
            screens.TopViewModel<NhsLoginErrorPageViewModel>().CloseCommand.Execute(null);
            await ShownAsync<WelcomePage>();
            Assert.False(Phone.Preferences.ContainsKey(SettingsKeys.IsPinSetup));
            Assert.Null(await screens.Get<IAuthService>().GetCurrentUserCredentials());
        }
        finally
        {
            lock (screens.State)
                accounts.ForEach(account => account.Nhs.UserId = account.UserId);
        }
    }

    [Fact]
    public async Task RegisteringWithNhsLoginMakesTheAccountForTheInviteThenSetsUpThePin()
    {
        var invite = await NewInviteAsync();
        await OpenIdentityProviderSelectionAsync(invite);
        screens.TopViewModel<IdentityProviderSelectionPageViewModel>().NhsLoginRegisterCommand.Execute(null);
        await ShownAsync<ConfirmGpLocationPopup>();
        screens.TopViewModel<ConfirmGpLocationPopupViewModel>().IsPositiveResponseChecked = true;
        screens.TopViewModel<ConfirmGpLocationPopupViewModel>().ContinueCommand.Execute(null);

        await ShownAsync<FinishAccountCreationPage>();
        screens.TopViewModel<FinishAccountCreationPageViewModel>().CreateAccountCommand.Execute(null);
        await ShownAsync<CreatePinPage>();
        Assert.True(Given.GetValue<bool>(NavigationParams.IsFromRegistration));
        Assert.True(invite.Used);
        var account = screens.State.Accounts.Single(a => a.Profile.EmailAddress == invite.Email);
        await AssertSignedInWithNhsLoginAsync(account.Id);
    }

    [Fact]
    public async Task NhsLoginRegistrationOutcomesOtherThanSuccessEachLeadWhereTheyShould()
    {
        async Task<NhsLoginRegisterPageViewModel> OpenRegistrationAsync()
        {
            // NHS login registers at once here; back from finishing, the page can be sent elsewhere.
            await screens.NavigateAsync("NhsLoginRegisterPage", new NavigationParameters { { "useModalNavigation", true } });
            await ShownAsync<FinishAccountCreationPage>();
            await screens.GoBackAsync();
            return screens.TopViewModel<NhsLoginRegisterPageViewModel>();
        }

        // The user declines to share their details: the error says so, and closing it leaves registration.
        var register = await OpenRegistrationAsync();
        register.NhsLoginUri = screens.BaseUrl + register.NhsLoginNoConsentGivenRedirectUri;
        Assert.Equal(AppResources.NhsLoginNoConsentGiven, await ErrorShownAsync());
        screens.TopViewModel<NhsLoginErrorPageViewModel>().CloseCommand.Execute(null);
        await ShownAsync<WelcomePage>();

        // Identity checks still to pass: the user is told, then leaves registration.
        register = await OpenRegistrationAsync();
        register.NhsLoginUri = screens.BaseUrl + register.NhsLoginP9ChecksSubmitted;
        var told = await ShownAsync<InformationPopup>();
        Assert.Equal(AppResources.NhsLoginP9ChecksPending, told.MessageText);
        told.ConfirmCommand.Execute(null);
        await ShownAsync<WelcomePage>();

        // NHS login details that don't match the invite's: the server refuses the account.
        await NewInviteAsync();
        using var browser = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }) { BaseAddress = new Uri(screens.BaseUrl) };
        var success = (await browser.GetAsync("NhsLogin/Register?surname=Smith")).Headers.Location!.ToString();
        await screens.Get<IConfigurationRepository>().UpdateConfigurationAsync("REFRESH_TOKEN", Regex.Match(success, "refreshToken=([^&]+)").Groups[1].Value);
        await screens.NavigateAsync("FinishAccountCreationPage", new NavigationParameters { { "useModalNavigation", true } });
        screens.TopViewModel<FinishAccountCreationPageViewModel>().CreateAccountCommand.Execute(null);
        Assert.Equal(AppResources.DemopgraphicsChecksFailed, await ErrorShownAsync());
        screens.TopViewModel<NhsLoginErrorPageViewModel>().CloseCommand.Execute(null);
        await ShownAsync<WelcomePage>(page => screens.Pages.Count == 1);
    }

    [Fact]
    public async Task TheNhsLoginPagesDetailsAndErrorsAreReadFromThePage()
    {
        var login = screens.Get<NhsLoginPageViewModel>();
        var register = screens.Get<NhsLoginRegisterPageViewModel>();
        async Task<string> ShownErrorAsync(string html, Func<WebView, Task> parse)
        {
            await screens.ResetAsync();
            var webView = new WebView { Source = new HtmlWebViewSource { Html = html } };
            await screens.Window.Navigation.PushModalAsync(new ContentPage { Content = webView }, false);
            await parse(webView);
            return await ErrorShownAsync();
        }

        // Signing in needs the user NHS login names; registering needs the token.
        Assert.Equal(AppResources.LoginUnknownError, await ShownErrorAsync("<pre id=\"loginDetails\">{&quot;refreshToken&quot;:&quot;t&quot;}</pre>", login.ParseLoginDetailsAsync));
        Assert.Equal(AppResources.CreateAccountFailed, await ShownErrorAsync("<p>Registered</p>", register.ParseLoginDetailsAsync));
        // The failed page names the error; anything else is an unknown login error.
        Assert.Equal(AppResources.NhsLoginAccountIsLocked, await ShownErrorAsync("<pre id=\"error\">AccountIsLocked</pre>", login.ParseErrorPageAsync));
        Assert.Equal(AppResources.LoginUnknownError, await ShownErrorAsync("<pre id=\"error\">9</pre>", login.ParseErrorPageAsync));
    }

    [Fact]
    public async Task NhsLoginDetailsAreChangedOnNhsLoginsSettingsSite()
    {
        await screens.NavigateAsync("NhsLoginChangeDetailsPage", new NavigationParameters { { NavigationParams.NhsLoginChangeDetails, AppResources.NhsLoginChangePassword }, { "useModalNavigation", true } });
        var page = screens.TopViewModel<NhsLoginChangeDetailsPageViewModel>();
        Assert.Equal(AppResources.NhsLoginChangePassword, page.LastInstructionStep);
        page.NavigateToNhsLoginWebsiteCommand.Execute(null);
        for (var i = 0; i < 200 && !Phone.Browser.Opened.Contains(new Uri("https://settings.aos.signin.nhs.uk/login-details")); i++)
            await Task.Delay(25);
        Assert.Contains(new Uri("https://settings.aos.signin.nhs.uk/login-details"), Phone.Browser.Opened);
    }
}
