using BadgerNotes.Data.Models.Interfaces;
using BadgerNotes.Data.Repositories;
using BadgerNotes.Data.Repositories.Interfaces;
using BadgerNotes.Data.Services;
using BadgerNotes.Data.Services.Interfaces;
using BadgerNotes.Device;
using BadgerNotes.Helpers;
using BadgerNotes.Models.MessageTypes;
using BadgerNotes.Services;
using BadgerNotes.Services.Core;
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.Services.Interfaces;
using LocalizationResourceManager.Maui;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;
using Mopups.Interfaces;
using Mopups.Services;
using PortalServer;
using Priderel.PatientPortal.ServiceModels.IdentityProviders;
using Priderel.Shared.Mobile.Framework.EventTracker;
using Priderel.Shared.Mobile.Framework.Helpers;
using Priderel.Shared.Mobile.Framework.Logging;
using Priderel.Shared.Mobile.Framework.Popup;
using Prism;
using Prism.Events;
using Prism.Ioc;
using ReferenceLibraryXPlatform;

namespace BadgerNotes.Tests.Server;

/// <summary>The app's services and the portal server share one phone, so these tests run alone.</summary>
[CollectionDefinition(Name, DisableParallelization = true)]
public class PortalCollection : ICollectionFixture<PortalFixture>
{
    public const string Name = "PortalServer";
}

/// <summary>
/// stubs/PortalServer on a free loopback port, and the app's own services wired as MauiProgram
/// registers them (Prism's container, 003's SQLite store on a temp phone, 005's loggers), pointed
/// at the server through AppInstanceService's UKDEVLOCAL entry.
/// </summary>
public class PortalFixture : IAsyncLifetime
{
    public const string Jane = "jane.doe@example.test", JanePassword = "BadgerNotes1!";
    public static readonly Guid JaneId = new("11111111-1111-1111-1111-111111111111"), Pregnancy = new("22222222-2222-2222-2222-222222222221"),
        OldPregnancy = new("22222222-2222-2222-2222-222222222220"), Baby = new("33333333-3333-3333-3333-333333333331"), BabyDiary = new("44444444-4444-4444-4444-444444444441");
    public static readonly CancellationToken Ct = CancellationToken.None;

    private WebApplication _server = null!;
    // The phone stays installed after these tests (later ones may use it), so its folder is not deleted.
    // One folder a fixture and a test run (runs of other checkouts may share the machine): work a fixture leaves running keeps to its own database file.
    private readonly string _folder;
    private Application? _app;
    public IContainerProvider Container { get; private set; } = null!;
    public State State => _server.Services.GetRequiredService<State>();
    public string BaseUrl { get; private set; } = "";
    public int Logouts, Reauthentications;

    /// <summary>The builder UsePrism configured; a fixture that shows screens takes the app's window from it.</summary>
    protected MauiAppBuilder Builder { get; private set; } = null!;

    public PortalFixture() => _folder = Path.Combine(Path.GetTempPath(), $"badgernotes-server-tests-{Environment.ProcessId}", GetType().Name);

    public T Get<T>() => Container.Resolve<T>();

    public virtual async Task InitializeAsync()
    {
        _server = PortalServerApp.Build(["--urls", "http://127.0.0.1:0"]);
        await _server.StartAsync();
        BaseUrl = _server.Urls.Single() + "/";

        if (Directory.Exists(_folder)) Directory.Delete(_folder, true);
        Phone.Install(_folder);
        // The app's resources (MessageInboxService reads its icons from them) live on the running Application.
        if (Application.Current == null) Application.Current = _app = new Application();
        Builder = MauiApp.CreateBuilder().UsePrism(prism => Configure(prism.RegisterTypes(Register)));
        Container = ContainerLocator.Container;
        var db = Get<IDatabaseContextService>();
        Assert.True(await db.OpenConnection());
        await db.InitialiseDatabase();

        var appInstance = Get<IAppInstanceService>();
        appInstance.Environments["UKDEVLOCAL"] = BaseUrl;
        await appInstance.SetEnvironmentAsync("UKDEVLOCAL");
        await appInstance.CheckAndCreateAppInstanceIdAsync();
        var events = Get<IEventAggregator>();
        events.GetEvent<ForceMobileAppLogoutMsg>().Subscribe(() => Interlocked.Increment(ref Logouts));
        events.GetEvent<ForceMobileAppReauthenticateMsg>().Subscribe(() => Interlocked.Increment(ref Reauthentications));
    }

    /// <summary>The rest of MauiProgram's start that a derived fixture needs.</summary>
    protected virtual void Configure(PrismAppBuilder prism)
    {
    }

    /// <summary>MauiProgram.RegisterTypes' lines for the services under test; the phone's parts come from stubs/Device.</summary>
    private static void Register(IContainerRegistry r)
    {
        r.RegisterInstance<IConnectivity>(Phone.Connectivity);
        r.RegisterInstance<IDeviceInfo>(Phone.DeviceInfo);
        r.RegisterInstance<IAppInfo>(Phone.AppInfo);
        r.RegisterInstance<IBattery>(Phone.Battery);
        r.RegisterInstance<IPreferences>(Phone.Preferences);
        r.RegisterInstance<ISecureStorage>(Phone.SecureStorage);
        r.RegisterInstance<IPopupNavigation>(MopupService.Instance);
        r.RegisterInstance<ILocalizationResourceManager>(LocalizationManager.Current);
        r.RegisterSingleton<IHttpHelper, AndroidHttpHelper>();
        r.Register<IPopupService, PopupService>();
        r.Register<IAnalyticsLogger, AnalyticsLogger>();
        r.Register<IEventTrackerService, EventTrackerService>();
        r.RegisterSingleton<ILoggerService, LoggerService>();
        r.RegisterSingleton<IHttpService, HttpService>();
        r.RegisterSingleton<IAppInstanceService, AppInstanceService>();
        r.RegisterSingleton<IDatabaseContextService, DatabaseContextService>();
        r.RegisterSingleton<ILogService, LogService>();
        r.RegisterSingleton<IRecordingsHelper, RecordingsHelper>();
        r.RegisterSingleton<IFileHelper, FileHelper>();

        r.Register<IBabyDiaryRepository, BabyDiaryRepository>();
        r.Register<IBabyRepository, BabyRepository>();
        r.Register<IFileRepository, FileRepository>();
        r.Register<IMobileUserRepository, MobileUserRepository>();
        r.Register<IPregnancyPlannerRepository, PregnancyPlannerRepository>();
        r.Register<IReferenceLibraryCache, ReferenceLibraryRepository>();
        r.Register<ITimelineRepository, TimelineRepository>();
        r.Register<IPreferencesRepository, PreferencesRepository>();
        r.Register<IReportRepository, ReportRepository>();
        r.Register<ISupportTeamRepository, SupportTeamRepository>();
        r.Register<IOfflineLogRepository, OfflineLogRepository>();
        r.Register<IConfigurationRepository, ConfigurationRepository>();
        r.Register<IMessageInboxRepository, MessageInboxRepository>();
        r.Register<IHospitalContactsRepository, HospitalContactsRepository>();
        r.Register<ILeafletRepository, LeafletRepository>();

        r.Register<IAppointmentService, AppointmentService>();
        r.Register<IAuthService, AuthService>();
        r.Register<IBabyService, BabyService>();
        r.Register<IFileService, FileService>();
        r.Register<IImageService, ImageService>();
        r.Register<IMembershipService, MembershipService>();
        r.Register<IPregnancyPlannerService, PregnancyPlannerService>();
        r.Register<IReferenceLibrarySearchApi, ReferenceLibrarySearchApi>();
        r.Register<IReferenceLibraryControllerService, ReferenceLibraryControllerService>();
        r.Register<ISignUpService, SignUpService>();
        r.Register<ITimelineService, TimelineService>();
        r.Register<IConversationService, ConversationService>();
        r.Register<IPreferencesService, PreferencesService>();
        r.Register<IQuestionnaireService, QuestionnaireService>();
        r.Register<IReportService, ReportService>();
        r.Register<IPrivacyService, PrivacyService>();
        r.Register<ISupportTeamService, SupportTeamService>();
        r.Register<IHealthRecordingService, HealthRecordingService>();
        r.Register<ISharedPushNotificationService, SharedPushNotificationService>();
        r.Register<IBabyDiaryService, BabyDiaryService>();
        r.Register<IMessageInboxService, MessageInboxService>();
        r.Register<IHospitalContactsService, HospitalContactsService>();
        r.Register<ILeafletService, LeafletService>();
    }

    /// <summary>
    /// The app's sign-in: a fresh device state, the verification code (read from the server, its stand-in
    /// for e-mail) sent and verified, the form login, then the roles with the most recent record selected.
    /// </summary>
    public async Task<IMobileUser> SignInAsync(string email = Jane, string password = JanePassword)
    {
        var auth = Get<IAuthService>();
        await auth.LogOut();
        await Get<IConfigurationRepository>().UpdateConfigurationAsync("IDENTITY_PROVIDER_TYPE", IdentityProviderType.Standard.ToString());
        var sent = await auth.SendVerificationCode(email, password, Ct);
        Assert.True(sent.Sent);
        string code;
        lock (State) code = State.Accounts.Single(a => a.Id == sent.UserId).Code!;
        Assert.True((await auth.VerifyUserAsync(sent.UserId, code, Ct)).Value.Verified);
        Assert.True(await auth.LogIn(email, password, Ct));
        var membership = Get<IMembershipService>();
        await membership.UpdateUserRolesAsync(Ct);
        await membership.SelectMostRecentVisibleEntity();
        return await auth.GetCurrentUserCredentials();
    }

    public async Task DisposeAsync()
    {
        await Get<IDatabaseContextService>().CloseConnection();
        await _server.StopAsync();
        await _server.DisposeAsync();
        if (Application.Current == _app) Application.Current = null;
    }
}
