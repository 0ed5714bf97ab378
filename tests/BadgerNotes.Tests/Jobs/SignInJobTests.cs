/*
 * Runs the start-up and sign-in journeys end to end on the shared PhoneAppFixture. Each test
 * starts the app, drives pages with text commands such as tap, type and back through RunAsync,
 * waits for pages with ShownAsync and reads view-model values from phone.Screen. Server accounts
 * and invites are read and changed only inside phone.Server callbacks. J05 and J07 restore the
 * seeded data they change in a finally block. StartAsync with samePhone restarts the same phone,
 * which keeps the chosen language and asks for the PIN set earlier.
 */
using BadgerNotes.Device;
using BadgerNotes.Models;
using BadgerNotes.Resources.Strings;
using BadgerNotes.Tests.Start;
using PortalServer;
using Priderel.PatientPortal.ServiceModels.IdentityProviders;

namespace BadgerNotes.Tests.Jobs;

/// <summary>
/// The start-up and sign-in jobs (J1–J9), driven through the host's commands on the app started from
/// MauiProgram against the server stand-in: each runs as the user does it, with one harmless mistake
/// where the job checks for one.
/// </summary>
[Collection(PhoneAppCollection.Name)]
public class SignInJobTests(PhoneAppFixture phone)
{
    /// <summary>
    /// The seeded account's PIN, used both to set it on CreatePinPage and to unlock the app later.
    /// </summary>
    private const string Pin = PhoneAppFixture.JanePin;
    /// <summary>
    /// The care record the journeys that sign in the seeded account expect to be selected on the
    /// main tabs.
    /// </summary>
    private static readonly Guid Pregnancy = new("22222222-2222-2222-2222-222222222221");

    /// <summary>
    /// Finds the seeded account by its email in the state given to a phone.Server callback; the !
    /// only silences the null warning, so a missing account fails at the first member used.
    /// </summary>
    private static Account Jane(State s) => s.ByEmail(PhoneAppFixture.Jane)!;

    /// <summary>The PIN typed twice on CreatePinPage, then the app opens on the care record (after the privacy notice when the server asks).</summary>
    private async Task SetPinAsync(bool privacyNotice = false)
    {
        await phone.ShownAsync("CreatePinPage");
        // Both entries carry the same PIN; J07 shows that a different second entry is refused and
        // the page stays open.
        await phone.RunAsync($"type Pin {Pin}", $"type RetypedPin {Pin}", "tap NextCommand");
        if (privacyNotice)
        {
            await phone.ShownAsync("PrivacyNoticePage");
            // The sections are cast to the non-generic ICollection so their count can be checked
            // without knowing the item type.
            Assert.NotEmpty((System.Collections.ICollection)phone.Screen.Read("Sections")!);
            await phone.RunAsync("tap AcceptCommand");
        }
        // The main tabs can sit beneath other pages, so the wait checks that the page stack
        // includes MainTabsPage rather than that it is on top.
        await phone.WaitForAsync(() => phone.Screen.PageStack.Contains("MainTabsPage"), "the main tabs");
        // No popup may be left open once the main tabs show.
        Assert.Empty(phone.Screen.Popups);
    }

    /// <summary>A page of the portal the phone's browser opened, as the browser shows it.</summary>
    private static async Task<string> OpenedInBrowserAsync()
    {
        // A plain HttpClient fetches the last address the phone asked its browser to open, so
        // callers can check the page's text; the client is disposed when the method returns.
        using var browser = new HttpClient();
        return await browser.GetStringAsync(Phone.Browser.Opened.Last());
    }

    [Fact]
    public async Task J01_ANewPhoneStartsOnTheSplashThenTheWelcomePage()
    {
        string? first = null;
        // The ??= keeps only the first page stack reported, so later changes cannot overwrite it;
        // the splash page must come before anything else.
        await phone.StartAsync(pagesChanged: pages => first ??= pages);
        Assert.Equal("LaunchPage", first);
        await phone.ShownAsync("WelcomePage");
        Assert.Equal("WelcomePage", phone.Screen.PageStack);
        // A new phone starts with the language code Eng before any choice is made.
        Assert.Equal("Eng", phone.Screen.Read("SelectedLanguageCode"));
        // The secure storage migration copies only what the old store held: nothing on a new phone.
        Assert.Null(await Phone.SecureStorage.GetAsync(SettingsKeys.InviteId));
    }

    [Fact]
    public async Task J02_TheWelcomePageLeadsToEachWayOnAndBack()
    {
        await phone.StartAsync();
        await phone.ShownAsync("WelcomePage");
        // Each tuple holds the command that leaves the welcome page, the page it must open and the
        // action that closes it again, either a Cancel tap or back.
        foreach (var (command, page, back) in new[]
        {
            ("CreateAccountCommand", "CreateAccountPage", "tap CancelCommand"), ("LoginCommand", "LoginPage", "tap CancelCommand"),
            ("LoginHelpCommand", "LoginHelpPage", "back"), ("TutorialCommand", "TutorialVideoPage", "back"),
            ("LanguagePickerCommand", "LanguagePickerPopup", "back")
        })
        {
            await phone.RunAsync($"tap {command}");
            await phone.ShownAsync(page);
            await phone.RunAsync(back);
            await phone.ShownAsync("WelcomePage");
        }
        // After all five round trips the stack holds only the welcome page, so none of these
        // routes left a page pushed beneath it.
        Assert.Equal("WelcomePage", phone.Screen.PageStack);
    }

    [Fact]
    public async Task J03_TheLanguageChosenOnWelcomeIsShownAndKeptAtTheNextStart()
    {
        await phone.StartAsync();
        await phone.ShownAsync("WelcomePage");
        await phone.RunAsync("tap LanguagePickerCommand");
        await phone.ShownAsync("LanguagePickerPopup");
        // The language list is read from the popup and Polish is found by its index, because the
        // type command below picks items as SupportedLanguages[i].
        var polish = ((IEnumerable<Language>)phone.Screen.Read("SupportedLanguages")!).ToList().FindIndex(l => l.CultureInfo == "pl");

        // Polish picked, then Close: nothing changes.
        await phone.RunAsync($"type SelectedLanguage SupportedLanguages[{polish}]", "tap CloseCommand");
        await phone.ShownAsync("WelcomePage");
        Assert.Equal("Eng", phone.Screen.Read("SelectedLanguageCode"));

        // The same choice followed by ChangeLanguageCommand applies it, and the code becomes Pol.
        await phone.RunAsync("tap LanguagePickerCommand", $"type SelectedLanguage SupportedLanguages[{polish}]", "tap ChangeLanguageCommand");
        await phone.ShownAsync("WelcomePage");
        Assert.Equal("Pol", phone.Screen.Read("SelectedLanguageCode"));

        // Restarting the same phone must keep the language chosen before.
        await phone.StartAsync(samePhone: true);
        await phone.ShownAsync("WelcomePage");
        Assert.Equal("Pol", phone.Screen.Read("SelectedLanguageCode"));
    }

    [Fact]
    public async Task J04_SigningInWithThePasswordAndTheCodeSentOpensTheApp()
    {
        await phone.StartAsync();
        await phone.ShownAsync("WelcomePage");
        // Email and password are typed, then Next leads to the number check rather than straight
        // into the app.
        await phone.RunAsync("tap LoginCommand", $"type Email {PhoneAppFixture.Jane}", $"type Password {PhoneAppFixture.JanePassword}", "tap NextCommand");
        await phone.ShownAsync("VerifyNumberPage");

        // A wrong code is refused.
        await phone.RunAsync("type Code 000000", "tap NextCommand");
        Assert.Equal(AppResources.VerificationCodeIncorrect, phone.Screen.Read("ErrorText"));
        // The refused code leaves the user on the verification page.
        Assert.Equal("VerifyNumberPage", phone.Screen.Top);

        // LatestCode gives the code the server last sent, the one the user would receive.
        await phone.RunAsync($"type Code {phone.LatestCode()}", "tap NextCommand");
        await SetPinAsync();
        // After the PIN is set, the seeded account's care record is the one selected.
        Assert.Equal(Pregnancy, phone.Screen.Read("SelectedCareRecord.Id"));
    }

    [Fact]
    public async Task J05_TheSeededInviteMakesAnAccountWithAPasswordAndAPin()
    {
        // The seeded invite is taken from the server state and used as it stands; the finally
        // block below puts it back.
        var invite = phone.Server(s => s.Invites.Single(i => i.Email == "tom.doe@example.test"));
        try
        {
            await phone.StartAsync();
            await phone.ShownAsync("WelcomePage");
            // A wrong phrase is typed first, and the error shows on the same page.
            await phone.RunAsync("tap CreateAccountCommand", $"type Email {invite.Email}", "type SignupCode red kite", "tap NextCommand");
            // A wrong security phrase is refused.
            Assert.Equal(AppResources.SignUpFailed, phone.Screen.Read("ErrorText"));

            await phone.RunAsync($"type SignupCode {invite.SecurityPhrase}", "tap NextCommand");
            await phone.ShownAsync("IdentityProviderSelectionPage");
            await phone.RunAsync("tap StandardAccountRegisterCommand");
            await phone.ShownAsync("VerifyNumberPage");
            // The invite's code is read inside a server callback, where the server state is
            // accessed.
            await phone.RunAsync($"type Code {phone.Server(_ => invite.Code)}", "tap NextCommand");
            await phone.ShownAsync("CreatePasswordPage");
            await phone.RunAsync("type Password NewPassword1!", "type RetypedPassword NewPassword1!", "tap NextCommand");
            // A new account is asked to accept the privacy notice before the main tabs.
            await SetPinAsync(privacyNotice: true);

            // The new account opens on the record of the invite's first entity role.
            Assert.Equal(invite.EntityRoles[0].EntityId, phone.Screen.Read("SelectedCareRecord.Id"));
            // On the server the invite is spent, the chosen password is stored, and accepting the
            // notice cleared the prompt.
            Assert.True(phone.Server(s => invite.Used && s.ByEmail(invite.Email)!.Password == "NewPassword1!" && !s.ByEmail(invite.Email)!.ShowPrivacyNoticePrompt));
            Assert.Equal(IdentityProviderType.Standard, invite.SelectedIdentityProviderType);
        }
        finally
        {
            // The seeded invite waits unused again for the other jobs.
            phone.Server(s =>
            {
                // This runs whether or not the journey passed, so a failed run still leaves no
                // account made from the invite.
                s.Accounts.RemoveAll(a => a.Profile.EmailAddress == invite.Email);
                (invite.Used, invite.Code, invite.Sends, invite.SelectedIdentityProviderType) = (false, null, 0, null);
            });
        }
    }

    [Fact]
    public async Task J06_NhsLoginRegistersANewAccountFromAnInviteAndSignsInTheSeededPatient()
    {
        // A copy of the seeded invite is added, with a new id and an email made unique by a GUID
        // in N format (no hyphens). This registration spends the copy, and the seeded invite stays
        // unused for J05.
        var invite = phone.Server(s =>
        {
            var seeded = s.Invites.Single(i => i.Email == "tom.doe@example.test");
            var copy = new Invite
            {
                Id = Guid.NewGuid(), InvitedBy = seeded.InvitedBy, Email = $"tom.{Guid.NewGuid():N}@example.test", SecurityPhrase = seeded.SecurityPhrase, Forename = seeded.Forename,
                Surname = seeded.Surname, MobileNumber = seeded.MobileNumber, InvitedOn = DateTime.UtcNow, EntityRoles = seeded.EntityRoles, EnabledExternalIdentityProviderTypes = seeded.EnabledExternalIdentityProviderTypes
            };
            s.Invites.Add(copy);
            return copy;
        });
        await phone.StartAsync();
        await phone.ShownAsync("WelcomePage");
        await phone.RunAsync("tap CreateAccountCommand", $"type Email {invite.Email}", $"type SignupCode {invite.SecurityPhrase}", "tap NextCommand");
        await phone.ShownAsync("IdentityProviderSelectionPage");
        await phone.RunAsync("tap NhsLoginRegisterCommand");
        // Registering with NHS login first asks whether the user's GP is in England.
        await phone.ShownAsync("ConfirmGpLocationPopup");

        // A GP outside England: NHS login is not available, and there is no way on.
        await phone.RunAsync("type IsNegativeResponseChecked true");
        // With the negative answer the unavailable text shows and the Continue button stays
        // hidden.
        Assert.Equal((true, false), ((bool)phone.Screen.Read("ShowNhsLoginUnavailableText")!, (bool)phone.Screen.Read("ShowContinueButton")!));

        await phone.RunAsync("type IsPositiveResponseChecked true");
        // With the positive answer Continue shows; on this registration path the create-account
        // text does not, unlike on the sign-in path below.
        Assert.Equal((true, false), ((bool)phone.Screen.Read("ShowContinueButton")!, (bool)phone.Screen.Read("ShowCreateAccountText")!));
        await phone.RunAsync("tap ContinueCommand");
        await phone.ShownAsync("FinishAccountCreationPage");
        // CreateAccountCommand on FinishAccountCreationPage completes the registration.
        await phone.RunAsync("tap CreateAccountCommand");
        await SetPinAsync(privacyNotice: true);
        // The server records NHS login both on the invite and on the new account's profile.
        Assert.True(phone.Server(s => invite.Used && invite.SelectedIdentityProviderType == IdentityProviderType.NhsLogin && s.ByEmail(invite.Email)!.Profile.IdentityProviderType == IdentityProviderType.NhsLogin));

        // On another phone, NHS login signs in the patient it knows.
        await phone.StartAsync();
        await phone.ShownAsync("WelcomePage");
        await phone.RunAsync("tap LoginCommand", "tap NhsLoginCommand");
        await phone.ShownAsync("ConfirmGpLocationPopup");
        await phone.RunAsync("type IsPositiveResponseChecked true");
        // When signing in rather than registering, the positive answer does show the
        // create-account text.
        Assert.True((bool)phone.Screen.Read("ShowCreateAccountText")!);
        await phone.RunAsync("tap ContinueCommand");
        // The known patient goes straight to the PIN without the privacy notice.
        await SetPinAsync();
        Assert.Equal(Pregnancy, phone.Screen.Read("SelectedCareRecord.Id"));
    }

    [Fact]
    public async Task J07_ThePinIsSetEnteredRefusedWhenWrongAndForgottenAfterTheDetailsAndPrivacyNoticeChecks()
    {
        // NHS login holds a new mobile number for the patient.
        var (nhs, mobile) = phone.Server(s => (s.NhsAccounts.Single(n => n.UserId == Jane(s).Id), Jane(s).Profile.MobilePhone));
        // The NHS-held number is changed so that it differs from the account's profile; the
        // journey below expects sign-in to show the demographic check.
        phone.Server(_ => nhs.MobilePhone = "07700 900099");
        try
        {
            await phone.StartAsync();
            await phone.ShownAsync("WelcomePage");
            await phone.RunAsync("tap LoginCommand", "tap NhsLoginCommand", "type IsPositiveResponseChecked true", "tap ContinueCommand");
            await phone.ShownAsync("DemographicDriftCheckPage");
            // The check lists the NHS-held number as the first detail's new value.
            Assert.Equal("07700 900099", phone.Screen.Read("DemographicDriftDetails[0].NewValue"));
            // Choosing to update writes that number to the account's profile on the server before
            // the PIN is set.
            await phone.RunAsync("tap UpdateBadgerNotesCommand");
            await phone.ShownAsync("CreatePinPage");
            Assert.Equal("07700 900099", phone.Server(s => Jane(s).Profile.MobilePhone));

            // The PIN typed differently the second time is refused.
            await phone.RunAsync($"type Pin {Pin}", "type RetypedPin 147285", "tap NextCommand");
            Assert.Equal(AppResources.PinNotMatch, phone.Screen.Read("ErrorText"));
            // Typed matching after the refusal, the PIN is accepted and the app opens.
            await SetPinAsync();

            // The next start asks for the PIN; a wrong one is refused; the server asks for the privacy notice first.
            phone.Server(s => Jane(s).ShowPrivacyNoticePrompt = true);
            await phone.StartAsync(samePhone: true);
            await phone.ShownAsync("EnterPinPage");
            await phone.RunAsync("type Pin 111111", "tap NextCommand");
            // This is the first of three wrong entries.
            Assert.Equal(AppResources.IncorrectPin, phone.Screen.Read("ErrorText"));
            // The third wrong PIN locks the PIN out for 5 minutes, counted from then, not from the phone's last sleep an hour ago.
            Phone.Preferences.Set(SettingsKeys.AppLastSleep, DateTime.Now.AddHours(-1));
            // Two more wrong PINs make three, and the correct PIN typed next is still refused
            // because the lockout has begun.
            await phone.RunAsync("type Pin 111112", "tap NextCommand", "type Pin 111113", "tap NextCommand", $"type Pin {Pin}", "tap NextCommand");
            // The lockout message is formatted with the FiveMinLockout setting.
            Assert.Equal(string.Format(AppResources.IncorrectPinLockOut, SettingsKeys.FiveMinLockout), phone.Screen.Read("ErrorText"));
            // Moving the lockout start six minutes back puts it beyond the five-minute lockout, so
            // the same PIN is accepted now.
            Phone.Preferences.Set(SettingsKeys.LockoutStart, DateTime.Now.AddMinutes(-6));
            await phone.RunAsync($"type Pin {Pin}", "tap NextCommand");
            // The prompt set on the server earlier makes the notice show after the PIN and before
            // the tabs.
            await phone.ShownAsync("PrivacyNoticePage");
            await phone.RunAsync("tap AcceptCommand");
            await phone.WaitForAsync(() => phone.Screen.PageStack.Contains("MainTabsPage"), "the main tabs");
            Assert.Equal(Pregnancy, phone.Screen.Read("SelectedCareRecord.Id"));
            Assert.False(phone.Server(s => Jane(s).ShowPrivacyNoticePrompt));

            // At a later unlock NHS login holds yet another number: the check, then the main tabs with the records.
            phone.Server(_ => nhs.MobilePhone = "07700 900098");
            await phone.StartAsync(samePhone: true);
            await phone.ShownAsync("EnterPinPage");
            await phone.RunAsync($"type Pin {Pin}", "tap NextCommand");
            await phone.ShownAsync("DemographicDriftCheckPage");
            await phone.RunAsync("tap UpdateBadgerNotesCommand");
            // The wait needs both the care plan page on top and a non-empty record list, because
            // the records can arrive after the page shows.
            await phone.WaitForAsync(() => phone.Screen.Top == "CarePlanPage" && phone.Screen.Read("CareRecords") is System.Collections.ICollection { Count: > 0 }, "the main tabs with the records");
            Assert.Equal("07700 900098", phone.Server(s => Jane(s).Profile.MobilePhone));

            // A forgotten PIN logs out; the user starts again from the welcome page.
            await phone.StartAsync(samePhone: true);
            await phone.ShownAsync("EnterPinPage");
            // On the PIN page, Logout opens the forgotten PIN popup, and the popup's own Logout
            // confirms it.
            await phone.RunAsync("tap LogoutCommand");
            await phone.ShownAsync("ForgotPinPopup");
            await phone.RunAsync("tap LogoutCommand");
            await phone.ShownAsync("LoginPage");
            // Logging out clears the stored flag that says a PIN is set.
            Assert.False(Phone.Preferences.Get(SettingsKeys.IsPinSetup, false));
            await phone.RunAsync("tap CancelCommand");
            await phone.ShownAsync("WelcomePage");
        }
        finally
        {
            // The NHS-held number and the profile number both go back to the original, and the
            // privacy prompt is turned off again.
            phone.Server(s => (nhs.MobilePhone, Jane(s).Profile.MobilePhone, Jane(s).ShowPrivacyNoticePrompt) = (mobile, mobile, false));
        }
    }

    [Fact]
    public async Task J08_LoginHelpOpensTheFaqAndForgottenPasswordPagesAndLeadsToAccountCreationAndLogin()
    {
        await phone.StartAsync();
        await phone.ShownAsync("WelcomePage");
        await phone.RunAsync("tap LoginHelpCommand", "tap NavigateToFaqCommand");
        // The FAQ opens in the phone's browser rather than in the app, and its page must carry the
        // heading text.
        Assert.Contains("Frequently asked questions", await OpenedInBrowserAsync());
        await phone.RunAsync("tap NavigateToForgotPasswordCommand");
        Assert.Contains("Forgotten password", await OpenedInBrowserAsync());

        // The help page also leads, within the app, to account creation, whose Cancel returns to
        // help, and on to login.
        await phone.RunAsync("tap NavigateToCreateAccountCommand");
        await phone.ShownAsync("CreateAccountPage");
        await phone.RunAsync("tap CancelCommand");
        await phone.ShownAsync("LoginHelpPage");
        await phone.RunAsync("tap NavigateToLoginCommand");
        await phone.ShownAsync("LoginPage");
    }

    [Fact]
    public async Task J09_TheMaternityTutorialPlaysInTheBrowser()
    {
        await phone.StartAsync();
        await phone.ShownAsync("WelcomePage");
        await phone.RunAsync("tap TutorialCommand", "tap PlayTutorialCommand");
        // The tutorial plays in the browser too; the fetched page must hold its title.
        Assert.Contains("Maternity user tutorial", await OpenedInBrowserAsync());
        // Cancel on the tutorial page returns to the welcome page.
        await phone.RunAsync("tap CancelCommand");
        await phone.ShownAsync("WelcomePage");
    }
}
