/*
 * Drives the app against the server state through the fixture's text commands. Each job reaches
 * its first page through MenuAsync with a menu-index constant, and view-model values are read by
 * property path. Server effects are read through phone.Server, often with the helper that finds
 * the seeded patient's account by the fixture's email. J20 and J23 change shared server data, so
 * their finally blocks undo those changes under a lock on phone.State for the other tests in the
 * xUnit collection. A restart with samePhone: true expects the PIN page, while a plain StartAsync
 * is followed by a full sign-in.
 */
using BadgerNotes.Device;
using BadgerNotes.Models.Shared;
using BadgerNotes.Resources.Strings;
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.Tests.Start;
using BadgerNotes.Themes;
using PortalServer;
using Priderel.PatientPortal.ServiceModels.Security;

namespace BadgerNotes.Tests.Jobs;

/// <summary>
/// The people and settings jobs (J20, J22, J23, J26), driven through the host's commands on the app
/// started from MauiProgram against the server stand-in, each from the menu as the user opens it, with
/// one harmless mistake where the job checks for one.
/// </summary>
[Collection(PhoneAppCollection.Name)]
public class PeopleAndSettingsJobTests(PhoneAppFixture phone)
{
    /// <summary>
    /// This is the same id as the library tests' BabyDiary: the entity that the friends' roles and
    /// grants are given on.
    /// </summary>
    private static readonly Guid BabyDiary = new("44444444-4444-4444-4444-444444444441");

    // The menu's items, in the order AppFlyoutPageViewModel lists them.
    private const int HospitalContacts = 0, CareTeam = 1, FriendsAndFamily = 4, Settings = 7, Profile = 8, SystemTour = 10, DeleteAccount = 11;

    /// <summary>
    /// Finds the seeded patient's account by the fixture's email. Because it takes the State, it
    /// can run both inside phone.Server and under the lock in finally.
    /// </summary>
    private static Account Jane(State s) => s.ByEmail(PhoneAppFixture.Jane)!;

    private async Task SignedInAsync()
    {
        await phone.StartAsync();
        await phone.SignInAsync();
    }

    /// <summary>
    /// The index comes from the constants above, so a change in the menu's order changes which page
    /// each test reaches.
    /// </summary>
    private async Task MenuAsync(int item, string page)
    {
        await phone.RunAsync($"tap NavigateToFlyoutRouteCommand FlyoutNavigationItems[{item}]");
        await phone.ShownAsync(page);
    }

    /// <summary>The index of the row of a shown list whose title starts so (-1 when none does).</summary>
    private int Row(string list, string title) =>
        ((IEnumerable<GenericListViewItem>)phone.Screen.Read(list)!).ToList().FindIndex(item => item.Title.StartsWith(title));

    /// <summary>
    /// The invite goes to an address made fresh for the run, so it matches no seeded invite.
    /// Finally removes it, along with the friend's new grant, however far the test got.
    /// </summary>
    [Fact]
    public async Task J20_AnInviteIsSentViewedResentAndCancelledAndAFriendsAccessChanged()
    {
        // The N format writes the Guid as 32 hex digits without hyphens.
        var email = $"sue.{Guid.NewGuid():N}@example.test";
        var mary = phone.Server(s => s.ByEmail("mary.doe@example.test")!);
        try
        {
            await SignedInAsync();
            await MenuAsync(FriendsAndFamily, "FriendsAndFamilyPage");
            await phone.RunAsync("tap InviteNewUserCommand");
            await phone.ShownAsync("InviteUserPage");
            await phone.WaitForAsync(() => phone.Screen.Read("FormIsLoaded") is true, "the invite form");

            // Filled in, but no access chosen: the user is told, nothing is sent.
            await phone.RunAsync("type DigFields[0].Value Sue", "type DigFields[1].Value Smith", $"type DigFields[2].Value {email}", "type DigFields[4].Value red apple", "tap SaveCommand");
            // Fields 0, 1, 2 and 4 take the forename, surname, email and security phrase, as the
            // server check below shows. With no access ticked, the save shows the popup and no
            // invite reaches the server.
            await phone.ShownAsync("InformationPopup");
            Assert.Contains(AppResources.FriendsInviteNoAccessWarning, phone.Screen.PopupText);
            await phone.RunAsync("tap ConfirmCommand");
            Assert.False(phone.Server(s => s.Invites.Any(i => i.Email == email)));

            // Reports access on the first entity role is enough to send. The invite then carries
            // exactly that one role, on the baby diary.
            await phone.RunAsync("type EntityRoleFields[0].HasReportsAccess true", "tap SaveCommand");
            await phone.ShownAsync("FriendsAndFamilyPage");
            var invite = phone.Server(s => s.Invites.Single(i => i.Email == email));
            Assert.Equal(("Sue", "Smith", "red apple"), (invite.Forename, invite.Surname, invite.SecurityPhrase));
            Assert.Equal([(BabyDiary, PatientRoles.BabyDiaryFriendReportId)], invite.EntityRoles.Select(role => (role.EntityId, role.RoleId)));

            // Viewed and resent, then viewed again and cancelled: it leaves the list and the server.
            await phone.WaitForAsync(() => Row("InvitedUsers.Items", "Sue Smith") >= 0, "the invite listed");
            // Row is looked up again before each tap instead of being kept, so the tap follows the
            // invite wherever it is listed.
            await phone.RunAsync($"tap ViewInvitedUserCommand InvitedUsers.Items[{Row("InvitedUsers.Items", "Sue Smith")}]");
            await phone.ShownAsync("ViewInvitePage");
            Assert.Equal((email, "Alfie Doe"), (phone.Screen.Read("Invite.Email"), phone.Screen.Read("CareRecordName")));
            // Read before the resend, so the test can show that the resend moves it later.
            var sentOn = phone.Server(_ => invite.InvitedOn);
            await phone.RunAsync("tap ResendInviteCommand");
            await phone.ShownAsync("FriendsAndFamilyPage");
            Assert.True(phone.Server(_ => invite.InvitedOn) > sentOn);
            await phone.RunAsync($"tap ViewInvitedUserCommand InvitedUsers.Items[{Row("InvitedUsers.Items", "Sue Smith")}]");
            await phone.ShownAsync("ViewInvitePage");
            await phone.RunAsync("tap CancelInviteCommand");
            await phone.ShownAsync("FriendsAndFamilyPage");
            await phone.WaitForAsync(() => Row("InvitedUsers.Items", "Sue Smith") < 0, "the invite gone");
            Assert.False(phone.Server(s => s.Invites.Any(i => i.Email == email)));
            // The other invite is still listed, so cancelling removed only this one.
            Assert.True(Row("InvitedUsers.Items", "Tom Doe") >= 0);

            // Mary, who sees the baby's diary, is given its reports too.
            await phone.RunAsync($"tap ViewUserWithAccessCommand RegisteredUsers.Items[{Row("RegisteredUsers.Items", "Mary Doe")}]");
            await phone.ShownAsync("ViewRegisteredUserPage");
            // Before the change, the friend has diary access but not reports access.
            Assert.Equal((true, false), ((bool)phone.Screen.Read("EntityRoleFields[0].HasDiaryAccess")!, (bool)phone.Screen.Read("EntityRoleFields[0].HasReportsAccess")!));
            await phone.RunAsync("type EntityRoleFields[0].HasReportsAccess true", "tap SaveCommand");
            await phone.ShownAsync("FriendsAndFamilyPage");
            Assert.True(phone.Server(_ => mary.Grants.Any(g => g.EntityId == BabyDiary && g.RoleId == PatientRoles.BabyDiaryFriendReportId)));
        }
        finally
        {
            // RemoveAll removes nothing when the invite or grant was never made, so the cleanup
            // holds however the test ended.
            lock (phone.State)
            {
                phone.State.Invites.RemoveAll(i => i.Email == email);
                mary.Grants.RemoveAll(g => g.EntityId == BabyDiary && g.RoleId == PatientRoles.BabyDiaryFriendReportId);
            }
        }
    }

    [Fact]
    public async Task J22_HospitalContactsCallTheMidwifeAndTheCareTeamIsListed()
    {
        await SignedInAsync();
        await MenuAsync(HospitalContacts, "HospitalContactsPage");
        await phone.WaitForAsync(() => phone.Screen.Read("ShowMidwife") is true, "the midwife");
        Assert.Equal(("Sarah Jones", true), (phone.Screen.Read("HospitalContacts.NamedMidwife"), phone.Screen.Read("HasProfilePicture")));
        await phone.RunAsync("tap MakeCallCommand 07700 900123");
        // The last entry handed to the launcher must be the tel: form of the number given with the
        // command.
        Assert.Equal("tel:07700 900123", Phone.Launcher.Opened.Last());
        await phone.RunAsync("tap BackCommand");
        await phone.ShownAsync("CarePlanPage");

        await MenuAsync(CareTeam, "CareTeamPage");
        await phone.WaitForAsync(() => phone.Screen.Read("HasCareTeam") is true, "the care team");
        Assert.Equal(("Priya Shah", "Sarah Jones"), (phone.Screen.Read("Consultant.Items[0].Title"), phone.Screen.Read("Midwife.Items[0].Title")));
        await phone.RunAsync("tap BackCommand");
        await phone.ShownAsync("CarePlanPage");
    }

    [Fact]
    public async Task J23_ProfileNotificationsPasswordPinAndThemeAreChangedThenTheUserLogsOut()
    {
        // These are the new password and PIN; the old ones are the fixture's.
        const string Password = "Badger2Notes!", Pin = "582936";
        // The seeded mobile number and care-notification choice are kept for finally. The password
        // goes back to the fixture's own.
        var (mobile, careNotifications) = phone.Server(s => (Jane(s).Profile.MobilePhone, Jane(s).Profile.MatNotesMaternityCarePushNotificationOptIn));
        try
        {
            await SignedInAsync();
            await MenuAsync(Profile, "ProfilePage");
            // Field 3 is the mobile number, and its seeded value showing means the profile has
            // loaded.
            await phone.WaitForAsync(() => phone.Screen.Read("DigFields[3].Value") is "07700 900001", "the profile");
            await phone.RunAsync("type DigFields[3].Value 07700 900555", "tap SaveCommand");
            await phone.ShownAsync("CarePlanPage");
            Assert.Equal("07700 900555", phone.Server(s => Jane(s).Profile.MobilePhone));

            await MenuAsync(Settings, "SettingsPage");
            await phone.RunAsync("tap NavigateToPageCommand Notifications.Items[0]");
            await phone.ShownAsync("NotificationModifyPage");
            // Field 4 is the maternity care push choice, and saving it as false turns the server's
            // opt-in off.
            await phone.WaitForAsync(() => phone.Screen.Read("DigFields[4].Value") is true, "the notification choices");
            await phone.RunAsync("type DigFields[4].Value false", "tap SaveCommand");
            await phone.ShownAsync("SettingsPage");
            Assert.False(phone.Server(s => Jane(s).Profile.MatNotesMaternityCarePushNotificationOptIn));

            // The new password retyped wrong is refused; right, the server holds it.
            await phone.RunAsync("tap NavigateToPageCommand Personalisation.Items[0]");
            await phone.ShownAsync("ChangePasswordPage");
            // The retyped value differs from Password by one character, so ErrorText must then be
            // UpdatePasswordNotMatch.
            await phone.RunAsync($"type OldPassword {PhoneAppFixture.JanePassword}", $"type Password {Password}", "type RetypedPassword Badger2Notez!", "tap UpdateCommand");
            Assert.Equal(AppResources.UpdatePasswordNotMatch, phone.Screen.Read("ErrorText"));
            await phone.RunAsync($"type RetypedPassword {Password}", "tap UpdateCommand");
            await phone.ShownAsync("SettingsPage");
            Assert.Equal(Password, phone.Server(s => Jane(s).Password));

            // The server is not read for the PIN; the new PIN is proved at the restart below.
            await phone.RunAsync("tap NavigateToPageCommand Personalisation.Items[1]");
            await phone.ShownAsync("ChangePinCodePage");
            await phone.RunAsync($"type OldPin {PhoneAppFixture.JanePin}", $"type Pin {Pin}", $"type RetypedPin {Pin}", "tap UpdateCommand");
            await phone.ShownAsync("SettingsPage");

            // The dark theme, once the restart it needs is confirmed.
            await phone.RunAsync("tap NavigateToPageCommand Notifications.Items[1]");
            await phone.ShownAsync("SettingsColorPage");
            await phone.RunAsync("tap SetThemeCommand AppThemes[1]");
            Assert.Contains(AppResources.ThemeRedirectWarning, phone.Screen.PopupText);
            await phone.RunAsync("tap ConfirmCommand");
            await phone.ShownAsync("CarePlanPage");
            Assert.Equal(ThemeType.Dark, phone.Get<IThemeManager>().CurrentTheme);

            // Started again, the app asks for the new PIN, renews the session with the new password and keeps the theme.
            await phone.StartAsync(samePhone: true);
            await phone.ShownAsync("EnterPinPage");
            await phone.RunAsync($"type Pin {Pin}", "tap NextCommand");
            await phone.ShownAsync("CarePlanPage");
            Assert.Equal(ThemeType.Dark, phone.Get<IThemeManager>().CurrentTheme);

            // The account deletion page sends the user to the hospital's contacts.
            await MenuAsync(DeleteAccount, "DeleteAccountPage");
            await phone.RunAsync("tap OpenHospitalContactsCommand");
            await phone.ShownAsync("HospitalContactsPage");
            await phone.WaitForAsync(() => phone.Screen.Read("ShowHospitalContacts") is true, "the hospital's contacts");
            // Two BackCommands return through the deletion page to the care plan before Settings
            // is opened for the logout.
            await phone.RunAsync("tap BackCommand");
            await phone.ShownAsync("DeleteAccountPage");
            await phone.RunAsync("tap BackCommand");
            await phone.ShownAsync("CarePlanPage");
            await MenuAsync(Settings, "SettingsPage");
            await phone.RunAsync("tap LogoutCommand");
            Assert.Contains(AppResources.LogoutConfirm, phone.Screen.PopupText);
            await phone.RunAsync("tap ConfirmCommand");
            await phone.ShownAsync("WelcomePage");
            // After logout, WelcomePage is the whole page stack, and no credentials or offline
            // roles are left on the phone.
            Assert.Equal("WelcomePage", phone.Screen.PageStack);
            Assert.Null(await phone.Get<IAuthService>().GetCurrentUserCredentials());
            Assert.Empty(await phone.Get<IMembershipService>().GetAllOfflineUserRolesAsync());

            // Signed in again at once, the bell counts the server's unread message.
            await phone.SignInAsync(password: Password);
            // Signing in needs the new password that the server now holds. The count is polled
            // because it arrives after the care plan shows.
            await phone.WaitForAsync(() => (string?)phone.Screen.Read("UnreadMessagesCount") == "1", "the unread message");
        }
        finally
        {
            // Puts back the password, mobile number and notification choice under the lock.
            lock (phone.State)
            {
                var jane = Jane(phone.State);
                (jane.Password, jane.Profile.MobilePhone, jane.Profile.MatNotesMaternityCarePushNotificationOptIn) = (PhoneAppFixture.JanePassword, mobile, careNotifications);
            }
        }
    }

    /// <summary>
    /// Buttons are found in the visual tree by AutomationId, and the carousel's position is read
    /// from the view itself.
    /// </summary>
    [Fact]
    public async Task J26_TheSystemTourLeadsToTheNotificationsAndTheCareRecordsThenCloses()
    {
        await SignedInAsync();
        await MenuAsync(SystemTour, "SystemTourPage");
        Assert.Equal(AppResources.SystemTourWelcomeTitle, phone.Screen.Read("SystemTourItems[0].Title"));

        // Next steps to the last slide, where Skip reads Close and Next hides; Back steps back.
        var views = phone.Screen.VisiblePage!.GetVisualTreeDescendants();
        var carousel = views.OfType<CarouselView>().Single();
        Button Button(string id) => views.OfType<Button>().Single(b => b.AutomationId == id);
        // This is the final slide's index. With five slides it would be 4, so the loop would press
        // Next four times.
        var last = ((System.Collections.ICollection)phone.Screen.Read("SystemTourItems")!).Count - 1;
        for (var slide = 0; slide < last; slide++)
            await phone.RunAsync("press Next button");
        Assert.Equal((last, AppResources.Close, 0.0, 1.0), (carousel.Position, Button("Skip tour button").Text, Button("Next button").Opacity, Button("Back button").Opacity));
        await phone.RunAsync("press Back button");
        Assert.Equal((last - 1, AppResources.GenericSkip), (carousel.Position, Button("Skip tour button").Text));
        // Slide 1's button opens the notification choices, and cancelling them returns to the
        // tour.
        await phone.RunAsync("tap SystemTourItems[1].ButtonCommand");
        await phone.ShownAsync("NotificationModifyPage");
        await phone.RunAsync("tap CancelCommand");
        await phone.ShownAsync("SystemTourPage");

        // Offline, the care records can't be managed: the user is told.
        await phone.RunAsync("offline", "tap SystemTourItems[2].ButtonCommand");
        await phone.ShownAsync("InformationPopup");
        Assert.Contains(AppResources.GeneralOfflineWarning, phone.Screen.PopupText);
        // Once the popup is confirmed and the connection is back, the same button opens the care
        // records page.
        await phone.RunAsync("tap ConfirmCommand", "online", "tap SystemTourItems[2].ButtonCommand");
        await phone.ShownAsync("ManageCareRecordsPage");
        await phone.RunAsync("back");
        await phone.ShownAsync("SystemTourPage");
        await phone.RunAsync("tap CloseCommand");
        await phone.ShownAsync("CarePlanPage");

        // Mary, whose only record is a baby diary, gets the baby diary's tour.
        await phone.StartAsync();
        // Started without samePhone, so the other account signs in through the form. Its tour's
        // first slide carries the baby diary's description.
        await phone.SignInAsync("mary.doe@example.test", "Grandma1!");
        await MenuAsync(SystemTour, "SystemTourPage");
        Assert.Equal(AppResources.SystemTourBabyDiaryWelcomeDescription, phone.Screen.Read("SystemTourItems[0].Description"));
    }
}
