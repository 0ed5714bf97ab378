using BadgerNotes.Device;
using BadgerNotes.Models.MessageTypes;
using BadgerNotes.Models.CareRecord;
using BadgerNotes.Resources.Strings;
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.ViewModels;
using BadgerNotes.Views;
using Microsoft.Maui.Networking;
using Mopups.Services;
using Priderel.Shared.Mobile.Framework.CustomControls.FlyoutView;
using Priderel.Shared.Mobile.Framework.Popup.Views;
using Prism.Events;
using Prism.Navigation;
using static BadgerNotes.Tests.Server.PortalFixture;

namespace BadgerNotes.Tests.Screens;

/// <summary>
/// The main shell's rules and the care records' branches the jobs (Jobs/CarePlanJobTests) don't take,
/// against the server stand-in: the route of a user whose records are all hidden and of a friend's
/// baby diary, the visibility changes the server refuses and the selected record hidden, and the
/// flyout's options for a record and a care team.
/// </summary>
[Collection(ScreensCollection.Name)]
public class ShellScreensTests(ScreensFixture screens)
{
    /// <summary>Stands in for the main tabs (their tab pages are other areas'): keeps what it was given.</summary>
    public sealed class MainTabsPage : ContentPage, INavigatedAware
    {
        public INavigationParameters Parameters { get; private set; } = new NavigationParameters();
        public void OnNavigatedFrom(INavigationParameters parameters) { }
        public void OnNavigatedTo(INavigationParameters parameters) => Parameters = parameters;
    }

    private AppFlyoutPage Shell => Assert.IsType<AppFlyoutPage>(screens.Window.Page);
    private AppFlyoutPageViewModel Flyout => Assert.IsType<AppFlyoutPageViewModel>(Shell.BindingContext);
    private Page Detail => ((NavigationPage)Shell.Detail).RootPage;

    private static async Task Until(Func<bool> condition)
    {
        for (var i = 0; i < 100 && !condition(); i++)
            await Task.Delay(50);
        Assert.True(condition());
    }

    /// <summary>Signs in and opens the shell on the route the signed-in user's selected record leads to.</summary>
    private async Task OpenShellAsync(string email = Jane, string password = JanePassword)
    {
        screens.Register(r =>
        {
            r.RegisterForNavigation<AppFlyoutPage, AppFlyoutPageViewModel>();
            r.RegisterForNavigation<MainTabsPage, MainTabsPageViewModel>();
            r.RegisterForNavigation<NoDataPage, NoDataPageViewModel>();
            r.RegisterForNavigation<NoSelectedCareRecordPage, NoSelectedCareRecordPageViewModel>();
            r.RegisterForNavigation<SelectedCarePlanLoadingPage, SelectedCarePlanLoadingPageViewModel>();
            r.RegisterForNavigation<ManageCareRecordsPage, ManageCareRecordsViewModel>();
        });
        await screens.ResetAsync();
        var user = await screens.SignInAsync(email, password);
        await screens.NavigateAsync(await screens.Get<IMembershipService>().GetRoleNavigationRouteAsync(user.SelectedEntityId));
        await Until(() => Flyout.CareRecords.Any());
    }

    /// <summary>Chooses a record in the flyout and waits for the new shell the loading page moves on to.</summary>
    private async Task<Page> SwitchAsync(Guid entityId)
    {
        var shell = Shell;
        Flyout.NavigateToCareRecordCommand.Execute(new CareRecordModel { Id = entityId });
        await Until(() => screens.Window.Page != shell && Shell.Detail is NavigationPage { RootPage: not null });
        return Detail;
    }

    /// <summary>The main tabs, once they have been navigated to.</summary>
    private async Task<MainTabsPage> TabsAsync(Guid entityId)
    {
        var tabs = Assert.IsType<MainTabsPage>(await SwitchAsync(entityId));
        await Until(() => tabs.Parameters.ContainsKey("careRecordType"));
        return tabs;
    }

    private void OnServer(Action<PortalServer.State> change)
    {
        lock (screens.State)
            change(screens.State);
    }

    [Fact]
    public async Task EveryRecordHiddenLeadsToNoDataWithoutARecordAndAFriendsBabyDiaryHasNoReports()
    {
        var janesGrants = new List<PortalServer.Grant>();
        OnServer(s => janesGrants = s.Accounts.Single(a => a.Id == JaneId).Grants.ToList());
        try
        {
            await OpenShellAsync();

            // Every record hidden: no data, no message, and no record selected.
            OnServer(s => s.Accounts.Single(a => a.Id == JaneId).Grants.ForEach(g => g.IsHidden = true));
            var noData = Assert.IsType<NoDataPageViewModel>((await SwitchAsync(OldPregnancy)).BindingContext);
            Assert.Equal("", noData.Text);
            Assert.Equal(Guid.Empty, (await screens.Get<IAuthService>().GetCurrentUserCredentials()).SelectedEntityId);
        }
        finally
        {
            OnServer(s => s.Accounts.Single(a => a.Id == JaneId).Grants = janesGrants.Select(g => { g.IsHidden = false; return g; }).ToList());
        }

        // A friend who may only read the diary: the baby diary without its reports.
        await OpenShellAsync("mary.doe@example.test", "Grandma1!");
        var friends = await TabsAsync(BabyDiary);
        Assert.False(friends.Parameters.GetValue<bool>("hasBabyCareRecordReportsAccess"));
    }

    [Fact]
    public async Task VisibilityChangesTheServerRefusesLeaveTheRecordAsItWas()
    {
        try
        {
            await OpenShellAsync();
            await screens.Get<IAuthService>().ChangeSelectedEntity(OldPregnancy);
            Flyout.NavigateToFlyoutRouteCommand.Execute(Flyout.FlyoutNavigationItems.Single(i => i.Route == "NavigationPage/ManageCareRecordsPage"));
            await Until(() => screens.TopPage is ManageCareRecordsPage && screens.TopViewModel<ManageCareRecordsViewModel>().CareRecords.Count == 3);
            var manage = screens.TopViewModel<ManageCareRecordsViewModel>();
            CareRecordModel Record(Guid id) => manage.CareRecords.Single(c => c.Id == id);

            async Task<string> RefusedAsync(Guid id)
            {
                manage.CareRecordVisibilityChangeCommand.Execute(Record(id));
                await Until(() => MopupService.Instance.PopupStack.Count == 1);
                var message = Assert.IsType<InformationPopup>(MopupService.Instance.PopupStack[0]).MessageText;
                await MopupService.Instance.PopAllAsync(false);
                await Until(() => manage.CanExecute);
                Assert.False(Record(id).IsHidden);
                return message;
            }

            // An open record stays visible.
            Assert.Equal(AppResources.ManageCareRecordsOpenRecord, await RefusedAsync(Pregnancy));

            // Offline nothing is asked.
            Phone.Connectivity.NetworkAccess = NetworkAccess.None;
            Assert.Equal(AppResources.GeneralOfflineWarning, await RefusedAsync(OldPregnancy));
            Phone.Connectivity.NetworkAccess = NetworkAccess.Internet;

            // A closed one hides; being the selected record, the most recent visible one takes its place.
            AppFlyoutPageViewModel.RequireRefresh = false;
            manage.CareRecordVisibilityChangeCommand.Execute(Record(OldPregnancy));
            await Until(() => AppFlyoutPageViewModel.RequireRefresh);
            Assert.True(Record(OldPregnancy).IsHidden);
            Assert.Equal(Pregnancy, (await screens.Get<IAuthService>().GetCurrentUserCredentials()).SelectedEntityId);

            // The last visible record stays visible, open or not.
            OnServer(s => s.Accounts.Single(a => a.Id == JaneId).Grants.Single(g => g.EntityId == BabyDiary).IsHidden = true);
            Assert.Equal(AppResources.ManageCareRecordsLastVisibleRecord, await RefusedAsync(Pregnancy));
        }
        finally
        {
            Phone.Connectivity.NetworkAccess = NetworkAccess.Internet;
            OnServer(s => s.Accounts.Single(a => a.Id == JaneId).Grants.ForEach(g => g.IsHidden = false));
        }
    }

    [Fact]
    public async Task TheFlyoutOffersARecordsPagesOnlyWithARecordAndTheCareTeamOnlyWithATeam()
    {
        await OpenShellAsync();
        FlyoutNavigationItem Item(string page) => Flyout.FlyoutNavigationItems.Single(i => i.AutomationId == page);
        Assert.True(Item("HospitalContactsPage").IsVisible && Item("CareTeamPage").IsVisible);

        // The care team page found no team: its option goes.
        screens.Get<IEventAggregator>().GetEvent<HideCareTeamOptionMsg>().Publish(true);
        Assert.False(Item("CareTeamPage").IsVisible);

        // With no record selected, the record's pages go.
        await screens.Get<IAuthService>().ChangeSelectedEntity(Guid.Empty);
        await Until(() => Flyout.SelectedCareRecord == null);
        Assert.False(Item("HospitalContactsPage").IsVisible || Item("FeedbackListPage").IsVisible);
        Assert.True(Item("SettingsPage").IsVisible);
    }
}
