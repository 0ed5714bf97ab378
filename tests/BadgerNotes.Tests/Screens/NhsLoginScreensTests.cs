using System.Text.RegularExpressions;
using BadgerNotes.Data.Repositories.Interfaces;
using BadgerNotes.Device;
using BadgerNotes.Models;
using BadgerNotes.Models.Navigation;
using BadgerNotes.Resources.Strings;
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.ViewModels.Auth;
using BadgerNotes.Views.Auth;
using PortalServer;
using Priderel.Shared.Mobile.Framework.Popup.Views;
using Prism.Ioc;
using Prism.Navigation;

namespace BadgerNotes.Tests.Screens;

/// <summary>
/// NHS login's (area 2) error paths and details the job tests (Jobs/SignInJobTests, J29) don't take:
/// the failed sign-in, the registration outcomes other than success, the details and errors read off
/// the server's NHS login pages in the phone's web view, and changing NHS login details. The other
/// areas' pages the NHS pages go on to stand in as empty pages under their names, keeping what they are given.
/// </summary>
[Collection(ScreensCollection.Name)]
public class NhsLoginScreensTests(ScreensFixture screens) : IAsyncLifetime
{
    public sealed class LoginPage : ContentPage;
    public sealed class WelcomePage : ContentPage;
    public sealed class EnterPinPage : ContentPage;

    public sealed class Arrival : INavigatedAware
    {
        public INavigationParameters Parameters { get; private set; } = null!;
        public void OnNavigatedTo(INavigationParameters parameters) => Parameters = parameters;
        public void OnNavigatedFrom(INavigationParameters parameters) { }
    }

    private static void Register(IContainerRegistry r)
    {
        r.RegisterForNavigation<NhsLoginPage, NhsLoginPageViewModel>();
        r.RegisterForNavigation<NhsLoginRegisterPage, NhsLoginRegisterPageViewModel>();
        r.RegisterForNavigation<FinishAccountCreationPage, FinishAccountCreationPageViewModel>();
        r.RegisterForNavigation<NhsLoginErrorPage, NhsLoginErrorPageViewModel>();
        r.RegisterForNavigation<NhsLoginChangeDetailsPage, NhsLoginChangeDetailsPageViewModel>();
        r.RegisterForNavigation<LoginPage, Arrival>();
        r.RegisterForNavigation<WelcomePage, Arrival>();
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

    /// <summary>An unused invite for Ann Doe, kept in secure storage as CreateAccountPage keeps it.</summary>
    private async Task<Invite> NewInviteAsync()
    {
        var invite = new Invite { Id = Guid.NewGuid(), Email = $"ann.{Guid.NewGuid():N}@example.test", SecurityPhrase = "green door", Forename = "Ann", Surname = "Doe", MobileNumber = "07700 900009", InvitedOn = DateTime.UtcNow };
        lock (screens.State)
            screens.State.Invites.Add(invite);
        await Phone.SecureStorage.SetAsync("InviteId", invite.Id.ToString());
        return invite;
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
