using System.Net;
using System.Text.RegularExpressions;
using BadgerNotes.Data.Models.Dal;
using BadgerNotes.Data.Repositories.Interfaces;
using BadgerNotes.Device;
using BadgerNotes.Services;
using BadgerNotes.Services.Core;
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.Services.Interfaces;
using Microsoft.AppCenter.Analytics;
using static BadgerNotes.Tests.Server.PortalFixture;

namespace BadgerNotes.Tests.Server;

/// <summary>HttpService's sign-in, session refresh and forced-logout rules against the portal server.</summary>
[Collection(PortalCollection.Name)]
public class SessionTests(PortalFixture f)
{
    private readonly IAuthService _auth = f.Get<IAuthService>();
    private readonly IMembershipService _membership = f.Get<IMembershipService>();

    [Fact]
    public async Task TheFormSignInOpensTheCookieProtectedApiAndRefusesAWrongPasswordOrADisabledAccount()
    {
        await _auth.LogOut();
        // No session and no stored user: the api answers 401 and the refresh has nothing to sign in with.
        Assert.Null(await _membership.GetCurrentUserAsync(Ct));
        Assert.False(await _auth.LogIn(Jane, "not-the-password", Ct));
        Assert.Null(await _membership.GetCurrentUserAsync(Ct));
        Assert.Equal("UserAccountIsDisabled", (await Assert.ThrowsAsync<WebException>(() => _auth.LogIn("disabled.user@example.test", "Disabled1!", Ct))).Message);
        Assert.Equal("UserAccountRequiresPasswordReset", (await Assert.ThrowsAsync<WebException>(() => _auth.LogIn("reset.user@example.test", "ResetMe1!", Ct))).Message);

        Assert.True(await _auth.LogIn(Jane, JanePassword, Ct));
        Assert.Equal(JaneId, (await _membership.GetCurrentUserAsync(Ct))!.UserId);

        // A refresh with the stored credentials of a disabled account makes the app log out.
        await f.Get<IMobileUserRepository>().SetCurrentUser(new MobileUser { Id = "11111111-1111-1111-1111-111111111113", Username = "disabled.user@example.test", Password = "Disabled1!" });
        var logouts = f.Logouts;
        Assert.False((await _auth.RefreshSession(Ct)).Success);
        Assert.Equal(logouts + 1, f.Logouts);
    }

    [Fact]
    public async Task A401SignsInAgainWithTheStoredCredentialsAndRetriesTheCall()
    {
        await f.SignInAsync();
        var unauthorised = Analytics.Events.Count(e => e.Name == "MobileAppUnAuthorised");

        // The server forgets its sessions (as after a restart): a Post and then a Get each refresh and retry.
        lock (f.State) f.State.Sessions.Clear();
        Assert.Equal(Jane, (await _membership.GetCurrentUserAsync(Ct))!.EmailAddress);
        Assert.Equal(unauthorised + 1, Analytics.Events.Count(e => e.Name == "MobileAppUnAuthorised"));
        lock (f.State) f.State.Sessions.Clear();
        Assert.Contains("eng", await f.Get<ILeafletService>().GetLeafletLibraryLanguagesAsync(new Guid("aaaaaaaa-aaaa-aaaa-aaaa-aaaaaaaaaaa1"), Pregnancy, Ct));
        lock (f.State) Assert.Equal(JaneId, Assert.Single(f.State.Sessions).Value.UserId);
    }

    [Fact]
    public async Task APasswordChangeElsewhereForcesALogoutAndARevokedNhsTokenAsksForANewNhsLogin()
    {
        const string mary = "mary.doe@example.test";
        await f.SignInAsync(mary, "Grandma1!");
        // Another phone signs in as Mary and changes her password: this phone's session answers 480.
        var otherPhone = f.Container.Resolve<HttpService>();
        otherPhone.BaseUrl = f.BaseUrl;
        Assert.True(await otherPhone.LoginUserAsync(mary, "Grandma1!", Ct));
        var otherMembership = new MembershipService(otherPhone, _auth, f.Get<IMobileUserRepository>(), Phone.Connectivity);
        Assert.True(await otherMembership.ChangeCurrentPasswordAsync("Grandma1!", "Grandma2!"));
        var logouts = f.Logouts;
        Assert.Null(await _membership.GetCurrentUserAsync(Ct));
        Assert.Equal(logouts + 1, f.Logouts);
        Assert.True(await otherMembership.ChangeCurrentPasswordAsync("Grandma2!", "Grandma1!"));

        // NHS login: a revoked refresh token answers 483 and the app asks for a new NHS login.
        await f.SignInAsync();
        var config = f.Get<IConfigurationRepository>();
        await config.UpdateConfigurationAsync("IDENTITY_PROVIDER_TYPE", "NhsLogin");
        await config.UpdateConfigurationAsync("REFRESH_TOKEN", "nhs-revoked-token-1");
        var reauthentications = f.Reauthentications;
        Assert.False((await _auth.RefreshSession(Ct)).Success);
        Assert.Equal(reauthentications + 1, f.Reauthentications);

        // A token from the NHS login page signs in.
        using var browser = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }) { BaseAddress = new Uri(f.BaseUrl) };
        var success = (await browser.GetAsync("NhsLogin/Login")).Headers.Location!.ToString();
        await config.UpdateConfigurationAsync("REFRESH_TOKEN", Regex.Match(success, "refreshToken=([^&]+)").Groups[1].Value);
        Assert.True((await _auth.RefreshSession(Ct)).Success);
        Assert.Equal(JaneId, (await _membership.GetCurrentUserAsync(Ct))!.UserId);
    }
}
