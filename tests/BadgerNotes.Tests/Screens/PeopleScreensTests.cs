/*
 * Each test registers the friends and family pages, resets the fixture and signs in. It can then
 * run a preparation step before opening the list, so the list's first load includes whatever that
 * step made. It waits until the list shows its content. One test saves an invite with only a role
 * chosen and checks the validation result and that the server is unchanged. The other sends an
 * invite for both roles of the baby diary, opens its single row and cancels it, then checks the
 * list, the server's invites and the popup stack.
 */
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.Tests.Server;
using BadgerNotes.ViewModels.FriendsAndFamily;
using BadgerNotes.Views.FriendsAndFamily;
using Mopups.Services;
using Priderel.PatientPortal.ServiceModels.FriendsAndFamily;
using Priderel.PatientPortal.ServiceModels.Membership;
using Priderel.PatientPortal.ServiceModels.Security;

namespace BadgerNotes.Tests.Screens;

/// <summary>
/// The friends and family rules the signed-in parent meets on her screens that the friends and family
/// job (J20) doesn't take, against the server stand-in: an invite's required fields, and an invite of
/// two roles listed as one row and cancelled whole.
/// </summary>
[Collection(ScreensCollection.Name)]
public class PeopleScreensTests(ScreensFixture screens)
{
    /// <summary>Signed in, the list open as the menu opens it once <paramref name="prepare"/> has run.</summary>
    private async Task<FriendsAndFamilyPageViewModel> OpenListAsync(Func<Task>? prepare = null)
    {
        screens.Register(r =>
        {
            r.RegisterForNavigation<FriendsAndFamilyPage, FriendsAndFamilyPageViewModel>();
            r.RegisterForNavigation<InviteUserPage, InviteUserPageViewModel>();
            r.RegisterForNavigation<ViewInvitePage, ViewInvitePageViewModel>();
        });
        await screens.ResetAsync();
        await screens.SignInAsync();
        // Runs after sign-in and before navigation, so the prepared data is on the server when the
        // list first loads.
        if (prepare != null)
            await prepare();
        await screens.NavigateAsync("/NavigationPage/FriendsAndFamilyPage");
        var list = screens.TopViewModel<FriendsAndFamilyPageViewModel>();
        await Until(() => list.ShowContent);
        return list;
    }

    [Fact]
    public async Task AnInviteWithoutAnEmailOrASecurityPhraseIsMarkedAndNotSent()
    {
        var list = await OpenListAsync();
        list.InviteNewUserCommand.Execute(null);
        await Until(() => screens.TopPage is InviteUserPage);
        var invite = screens.TopViewModel<InviteUserPageViewModel>();
        await Until(() => invite.FormIsLoaded);
        // Counts the server's invites under the State lock; comparing before and after shows
        // whether anything was sent.
        int Invites() { lock (screens.State) return screens.State.Invites.Count; }
        var before = Invites();

        // Gives the single role field reports access and leaves email and phrase empty, so only
        // those two fields can fail.
        invite.EntityRoleFields.Single().HasReportsAccess = true;
        invite.SaveCommand.Execute(null);
        // CanExecute turning true again marks the end of the save attempt.
        await Until(() => invite.CanExecute);
        // Exactly these two fields are invalid, in this order.
        Assert.Equal(["EmailAddress", "ActivationPhrase"], invite.DigFields.Where(field => !field.IsValid).Select(field => field.FieldName));
        Assert.Equal(before, Invites());
        // The form stays on top instead of returning to the list.
        Assert.IsType<InviteUserPage>(screens.TopPage);
    }

    [Fact]
    public async Task AnInviteGivingBothRolesIsOneRowCancelledWhole()
    {
        // An invite giving both roles, which the list groups into one row.
        var list = await OpenListAsync(async () => Assert.True(await screens.Get<IMembershipService>().InviteFriendsAndFamilyAsync(
            new FriendsAndFamilyInvitationDetails("Ann", "Lee", "ann.lee@example.test", "", "green door",
                [new EntityRoleSimple(PortalFixture.BabyDiary, PatientRoles.BabyDiaryFriendDiaryId), new EntityRoleSimple(PortalFixture.BabyDiary, PatientRoles.BabyDiaryFriendReportId)]),
            PortalFixture.Ct)));
        // Single proves the two roles are listed as one row, not two.
        var row = list.InvitedUsers.Items.Single(item => item.Title.StartsWith("Ann Lee"));

        list.ViewInvitedUserCommand.Execute(row);
        await Until(() => screens.TopPage is ViewInvitePage);
        var view = screens.TopViewModel<ViewInvitePageViewModel>();
        await Until(() => view.IsContentVisible);
        // The invite names the baby diary's record, Alfie Doe.
        Assert.Equal(("ann.lee@example.test", "Alfie Doe"), (view.Invite.Email, view.CareRecordName));
        view.CancelInviteCommand.Execute(null);

        await Until(() => screens.TopPage is FriendsAndFamilyPage);
        await Until(() => !list.InvitedUsers.Items.Any(item => item.Title.StartsWith("Ann Lee")));
        // The other invite's row is untouched by the cancellation.
        Assert.Contains(list.InvitedUsers.Items, item => item.Title.StartsWith("Tom Doe"));
        lock (screens.State)
            Assert.DoesNotContain(screens.State.Invites, i => i.Email == "ann.lee@example.test");
        // No popup is left open after the cancel.
        Assert.Empty(MopupService.Instance.PopupStack);
    }

    /// <summary>
    /// The same polling as in the library tests: up to 50 checks at 100 ms, then a final assertion.
    /// </summary>
    private static async Task Until(Func<bool> done)
    {
        for (var wait = 0; wait < 50 && !done(); wait++)
            await Task.Delay(100);
        Assert.True(done());
    }
}
