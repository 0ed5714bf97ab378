#if ANDROID
using Android.App;
using Android.Content.Res;
using Android.OS;
#endif
using BadgerNotes.Converters;
using BadgerNotes.CustomControls;
using BadgerNotes.Data.Models;
using BadgerNotes.Data.Models.Dal;
using BadgerNotes.Data.Models.Interfaces;
using BadgerNotes.Data.Repositories;
using BadgerNotes.Data.Repositories.Interfaces;
using BadgerNotes.Data.Services;
using BadgerNotes.Data.Services.Interfaces;
using BadgerNotes.Handlers;
using BadgerNotes.Helpers;
using BadgerNotes.Migrations;
using BadgerNotes.Migrations.Helpers;
using BadgerNotes.Models.MessageTypes;
#if ANDROID
using BadgerNotes.Platforms;
using BadgerNotes.Platforms.Android;
using BadgerNotes.Platforms.Android.Handler;
#endif
using BadgerNotes.Resources.Strings;
using BadgerNotes.Services;
using BadgerNotes.Services.Core;
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.Services.Interfaces;
using BadgerNotes.Themes;
using BadgerNotes.ViewModels;
using BadgerNotes.ViewModels.Auth;
using BadgerNotes.ViewModels.FriendsAndFamily;
using BadgerNotes.ViewModels.Popups;
using BadgerNotes.ViewModels.Reports;
using BadgerNotes.ViewModels.Settings;
using BadgerNotes.Views;
using BadgerNotes.Views.Auth;
using BadgerNotes.Views.FriendsAndFamily;
using BadgerNotes.Views.Popups;
using BadgerNotes.Views.Settings;
using BadgerNotes.Models;
using Priderel.Shared.Mobile.Framework;
using Priderel.Shared.Mobile.Framework.CustomControls.FlyoutView;
using Priderel.Shared.Mobile.Framework.EventTracker;
using Priderel.Shared.Mobile.Framework.Logging;
using Priderel.Shared.Mobile.Framework.Mvvm;
using Priderel.Shared.Mobile.Framework.Popup;
using Priderel.Shared.Mobile.Framework.Popup.Views;
using CommunityToolkit.Maui;
using HtmlAgilityPack;
using LocalizationResourceManager.Maui;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Microsoft.Extensions.Logging;
using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Hosting;
using Microsoft.Maui.LifecycleEvents;
using Microsoft.Maui.Media;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;
using Mopups.Hosting;
using Mopups.Interfaces;
using Mopups.Services;
using Newtonsoft.Json;
using Plugin.Media;
using Prism;
using Prism.DryIoc;
using Prism.Events;
using Prism.Ioc;
using Prism.Navigation;
using Prism.Navigation.Builder;
using Prism.Navigation.Regions;
using ReferenceLibraryXPlatform;
using Syncfusion.Licensing;
using Syncfusion.Maui.Core.Hosting;
using System;
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Linq;
using System.Reactive.Linq;
using System.Runtime.Versioning;
using System.Threading.Tasks;
using System.Timers;
using AnalyticsEventType = Priderel.Shared.Mobile.Framework.EventTracker.Enums.AnalyticsEventType;

namespace BadgerNotes;

public static class MauiProgram
{
    private static bool _wasOffline;
    private static bool _isEventHandlerCalled;

    public static MauiApp CreateMauiApp()
    {
        var builder = MauiApp.CreateBuilder();

        builder.UseMauiApp<App>()
            .UseMauiCommunityToolkit()
            .ConfigureSyncfusionCore()
            .UsePrism(ConfigureApp)
            .UseMauiCompatibility()
            .ConfigureMauiHandlers(handlers =>
            {
#if ANDROID
                // Maps the shared CustomVideoView control to its Android handler. Without this the
                // control has no native view.
                handlers.AddHandler(typeof(CustomVideoView), typeof(MauiVideoHandler));
#endif
            })
            .ConfigureLifecycleEvents(events =>
            {
#if ANDROID
                events.AddAndroid(android =>
                {
                    // OnStop fires each time the activity is no longer visible, so every trip to
                    // the background records a time and a flag.
                    android.OnStop(activity => OnSleep());
                });
#else
                // The phone's stand-in (stubs/Device) raises its stop as the "OnStop" event.
                events.AddEvent<Action>("OnStop", OnSleep);
#endif
            })
            .ConfigureFonts(fonts =>
            {
                fonts.AddFont("OpenSans-Regular.ttf", "OpenSansRegular");
                fonts.AddFont("OpenSans-Semibold.ttf", "OpenSansSemibold");
            })
            .UseLocalizationResourceManager(settings =>
            {
                settings.AddResource(AppResources.ResourceManager);
                // On startup, the language last chosen in the app is restored instead of the
                // device's default.
                settings.RestoreLatestCulture(true);
            })
            .ConfigureMopups()
            .ConfigureMauiHandlers(handlers =>
            {
            })
            ;

        // Custom renderers are configured before Build so that they are in place when the app is
        // constructed.
        CustomRendererService.ConfigureCustomRenderers();
        return builder.Build();
    }

    public static void ConfigureApp(PrismAppBuilder builder)
    {
        void SetupGlobalNavigationObserver(IObservable<NavigationRequestContext> observable)
        {
            observable.Subscribe(context =>
            {
                if (!context.Result.Success)
                {
                    // Navigation failures are logged without being awaited, so a logging failure
                    // cannot break the navigation pipeline. The final false argument is passed
                    // through to the log service as it is.
                    _ = ContainerLocator.Container.Resolve<ILogService>().LogExceptionAsync($"Failed to navigate to: {context.Uri}", context.Result.Exception, false);
                }
            });
        }

        void OnInitialized(IContainerProvider container)
        {
            //* Syncfusion Licence Registration
            SyncfusionLicenseProvider.RegisterLicense("YOUR_SYNCFUSION_LICENSE_KEY");
        }

        async Task OnAppStartAsync(IContainerProvider container, INavigationService navigation)
        {
            var environment = await container.Resolve<IAppInstanceService>()
                .GetEnvironmentFromBuildConfigAsync();

            // The environment is matched case-insensitively as a substring. Any name containing
            // DEV, TEST or UAT, for example "PREUAT", uses the debug analytics keys, and every
            // other name uses release.
            if (environment.ToUpper().Contains("DEV") || environment.ToUpper().Contains("TEST") || environment.ToUpper().Contains("UAT"))
            {
                // Dev Environment
                AppCenter.Start("android=YOUR_APPCENTER_DEBUG_ANDROID_KEY;ios=YOUR_APPCENTER_DEBUG_IOS_KEY",
                  typeof(Analytics), typeof(Crashes));
            }
            else
            {
                // Prod Environment
                AppCenter.Start("android=YOUR_APPCENTER_RELEASE_ANDROID_KEY;ios=YOUR_APPCENTER_RELEASE_IOS_KEY",
                  typeof(Analytics), typeof(Crashes));
            }

            // The language and theme are applied before the first navigation so that LaunchPage
            // renders with them.
            container.Resolve<ILanguageService>().OverrideSystemLanguageToPreferredLanguage();
            container.Resolve<IThemeManager>().SetTheme();

            container.Resolve<IEventAggregator>().GetEvent<ForceMobileAppLogoutMsg>().Subscribe(ForceMobileAppLogoutAsync);
            container.Resolve<IEventAggregator>().GetEvent<ForceMobileAppReauthenticateMsg>().Subscribe(ForceMobileReauthenticateAsync);
            container.Resolve<IEventAggregator>().GetEvent<IdleActivityTimeoutMsg>().Subscribe(IdleActivityTimeout);
            // This subscribes to the static Connectivity event, not the registered IConnectivity
            // instance. Because app start runs once per window, creating a second window would
            // subscribe a second time.
            Connectivity.ConnectivityChanged += Connectivity_ConnectivityChangedAsync;

            //Reset keys stored
            IPreferences preferences = container.Resolve<IPreferences>();
            // These flags are persisted, so values left over from a previous run that was killed
            // are cleared before the first page loads. Otherwise a stale IsInBackground would
            // suppress the idle lock.
            preferences.Set(SettingsKeys.OutofProcessActivity, false);
            preferences.Set(SettingsKeys.IsInBackground, false);

            // The leading slash makes LaunchPage the root of a new navigation stack.
            await navigation.NavigateAsync("/LaunchPage");
        }
        builder.RegisterTypes(RegisterTypes)
            .RegisterTypes(RegisterNavigationTypes)
            .OnInitialized(OnInitialized)
            .AddGlobalNavigationObserver(SetupGlobalNavigationObserver)
            .CreateWindow(async (container, navigation) =>
            {
                await OnAppStartAsync(container, navigation);
            });
    }

    public static void IdleActivityTimeout()
    {
        // Now IsInBackground equals true if the app is closed, we don't want to show the pin page then. It will show when the app is resumed.
        var preferences = ContainerLocator.Container.Resolve<IPreferences>();
        // IsInBackground is set true by OnSleep and reset only at app start here. The lock screen
        // is skipped while backgrounded.
        if (preferences.Get(SettingsKeys.IsInBackground, false))
        {
            return;
        }

        // The idle message may arrive off the UI thread, and navigation has to run on the main
        // thread.
        MainThread.BeginInvokeOnMainThread(async () =>
        {
            await ShowPinEntryLockScreenAsync();
        });
    }

    public static async void ForceMobileAppLogoutAsync()
    {
        // _isEventHandlerCalled is shared with ForceMobileReauthenticateAsync. While one handler
        // is running, a logout or reauthenticate message that arrives at the same time is dropped,
        // not queued.
        if (!_isEventHandlerCalled)
        {
            _isEventHandlerCalled = true;

            // Don't let a user get into the app when they are logged out EVER
            var preferences = ContainerLocator.Container.Resolve<IPreferences>();
            var isPinSetup = preferences.Get(SettingsKeys.IsPinSetup, false);
            // Logout is forced only when a PIN has been set up. Otherwise the message is ignored
            // but still clears the flag.
            if (isPinSetup)
            {
                await ContainerLocator.Container.Resolve<ILogOutService>().EndSession();
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    // Move back to login page and display message
                    NavigationParameters navigationParams = new()
                    {
                        { "animated", false }
                    };

                    // The absolute URI resets the navigation stack, so Back cannot return to pages
                    // from the ended session.
                    await ContainerLocator.Container.Resolve<INavigationService>().NavigateAsync("/NavigationPage/WelcomePage", navigationParams);
                    await ContainerLocator.Container.Resolve<IPopupService>().ShowInformationPopup(AppResources.ForceLogoutMessage, null, use_markdown: true);
                });
            }

            // The flag is cleared after EndSession has finished but before the queued main-thread
            // navigation runs. A new message can get in while the welcome page and popup are still
            // showing.
            _isEventHandlerCalled = false;
        }
    }

    public static void ForceMobileReauthenticateAsync()
    {
        if (!_isEventHandlerCalled)
        {
            _isEventHandlerCalled = true;

            var preferences = ContainerLocator.Container.Resolve<IPreferences>();
            // The RequiresReauthentication preference works as a second guard that lasts beyond
            // this call. Once it is set, later messages do nothing until it is cleared somewhere
            // else.
            if (!preferences.Get(SettingsKeys.RequiresReauthentication, false))
            {
                // Set the value here on the thread that calls OnResume, otherwise there can be a race condition when
                // multiple of these messages are sent together.
                preferences.Set(SettingsKeys.RequiresReauthentication, true);
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    // Move to the re-authenticate page and display a message
                    NavigationParameters navigationParams = new()
                    {
                       { "useModalNavigation", true },
                       { "animated", false },
                    };

                    // The page is pushed modally and not animated, so it covers the current stack
                    // without resetting it, unlike the forced logout.
                    await ContainerLocator.Container.Resolve<INavigationService>().NavigateAsync("NhsLoginPage", navigationParams);
                    await ContainerLocator.Container.Resolve<IPopupService>().ShowInformationPopup(AppResources.RequiresReauthentication, null, use_markdown: true);
                });
            }

            _isEventHandlerCalled = false;
        }
    }

    private static void OnSleep()
    {
        var preferences = ContainerLocator.Container.Resolve<IPreferences>();
        // DateTime.Now is local time. Anything comparing against LastSleep must also use local
        // time, or it will be off by the UTC offset.
        preferences.Set(SettingsKeys.AppLastSleep, DateTime.Now);
        preferences.Set(SettingsKeys.IsInBackground, true);
    }

    /// <summary>
    /// Handles registration of any services in your app
    /// </summary>
    /// <param name="containerRegistry"></param>
    private static void RegisterTypes(IContainerRegistry containerRegistry)
    {
#if ANDROID
        AndroidInitializer.RegisterTypes(containerRegistry);
#endif
        // The platform singletons are registered as instances so services resolve the same objects
        // the static accessors return. IPreferences.Default is registered under both the interface
        // and its concrete type.
        containerRegistry.RegisterInstance<IConnectivity>(Connectivity.Current);
        containerRegistry.RegisterInstance<IBattery>(Battery.Default);
        containerRegistry.RegisterInstance<IDeviceInfo>(DeviceInfo.Current);
        containerRegistry.RegisterInstance<IAppInfo>(AppInfo.Current);
        containerRegistry.RegisterInstance<IPreferences>(Preferences.Default);
        containerRegistry.RegisterInstance(Preferences.Default);
        containerRegistry.RegisterInstance(SecureStorage.Default);
        containerRegistry.RegisterInstance(Browser.Default);
        containerRegistry.Register<ICameraService, CameraService>();
        containerRegistry.Register<System.IO.Abstractions.IFileSystem, System.IO.Abstractions.FileSystem>();
        containerRegistry.Register<INavigationService, CustomPageNavigationService>();

        // TempRepository is a singleton, so temporary state lives in one instance for the whole
        // app lifetime.
        containerRegistry.RegisterSingleton<ITempRepository, TempRepository>();

        //* Priderel.Shared.Mobile.Framework - Start
        containerRegistry.Register<IBaseServiceContainer, BaseServiceContainer>();
        // PopupService and AnalyticsLogger are transient, so each resolve builds a new instance.
        // Static handlers here resolve one per call.
        containerRegistry.Register<IPopupService, PopupService>();
        containerRegistry.Register<IAnalyticsLogger, AnalyticsLogger>();
        containerRegistry.Register<IEventTrackerService, EventTrackerService>();
        containerRegistry.RegisterSingleton<ILoggerService, LoggerService>();
        containerRegistry.RegisterSingleton<IFlyoutService, FlyoutService>();
        containerRegistry.RegisterSingleton<ILanguageService, LanguageService>();
        containerRegistry.RegisterSingleton<IHttpService, HttpService>();
        containerRegistry.RegisterSingleton<IThemeManager, ThemeManager>();
        containerRegistry.RegisterSingleton<IAppInstanceService, AppInstanceService>();
        // Mopups requires its single shared instance, so IPopupNavigation is registered with that
        // instance instead of being constructed.
        containerRegistry.RegisterInstance<IPopupNavigation>(MopupService.Instance);
        containerRegistry.RegisterSingleton<IIdleActivityService, IdleActivityService>();
        containerRegistry.RegisterSingleton<IDeviceService, DeviceService>();
        //* Priderel.Shared.Mobile.Framework - End

        containerRegistry.RegisterSingleton<IDatabaseContextService, DatabaseContextService>();
        containerRegistry.RegisterSingleton<ILogService, LogService>();
        // ILogger is registered as a singleton wrapper so framework code that asks for the
        // Microsoft logging interface is routed through LoggerWrapper.
        containerRegistry.RegisterSingleton<Microsoft.Extensions.Logging.ILogger, LoggerWrapper>();

        containerRegistry.Register<IBabyDiaryRepository, BabyDiaryRepository>();
        containerRegistry.Register<IBabyRepository, BabyRepository>();
        containerRegistry.Register<IFileRepository, FileRepository>();
        containerRegistry.Register<IMobileUserRepository, MobileUserRepository>();
        containerRegistry.Register<IPregnancyPlannerRepository, PregnancyPlannerRepository>();
        containerRegistry.Register<IReferenceLibraryCache, ReferenceLibraryRepository>();
        containerRegistry.Register<ITimelineRepository, TimelineRepository>();
        containerRegistry.Register<IPreferencesRepository, PreferencesRepository>();
        containerRegistry.Register<IMotherRegistrationRepository, MotherRegistrationRepository>();
        containerRegistry.Register<IReportRepository, ReportRepository>();
        // A later registration of the same interface replaces the earlier one with DryIoc's
        // default rules. The repeated registrations here resolve to the same types either way.
        containerRegistry.Register<IFileRepository, FileRepository>();
        containerRegistry.Register<ISupportTeamRepository, SupportTeamRepository>();
        containerRegistry.Register<IOfflineLogRepository, OfflineLogRepository>();
        containerRegistry.Register<IConfigurationRepository, ConfigurationRepository>();
        containerRegistry.Register<ISnapshotRepository, SnapshotRepository>();
        containerRegistry.Register<IMessageInboxRepository, MessageInboxRepository>();
        containerRegistry.Register<IHospitalContactsRepository, HospitalContactsRepository>();
        containerRegistry.Register<ILeafletRepository, LeafletRepository>();

        containerRegistry.RegisterSingleton<IRecordingsHelper, RecordingsHelper>();

        containerRegistry.Register<IAppointmentService, AppointmentService>();
        containerRegistry.Register<IAuthService, AuthService>();
        containerRegistry.Register<IBabyService, BabyService>();
        containerRegistry.Register<IFileService, FileService>();
        containerRegistry.Register<IImageService, ImageService>();
        containerRegistry.Register<IMembershipService, MembershipService>();
        containerRegistry.Register<IPregnancyPlannerService, PregnancyPlannerService>();
        containerRegistry.Register<IReferenceLibrarySearchApi, ReferenceLibrarySearchApi>();
        containerRegistry.Register<IReferenceLibraryController, ReferenceLibraryXPlatform.ReferenceLibraryController>();
        containerRegistry.Register<IReferenceLibraryControllerService, ReferenceLibraryControllerService>();
        containerRegistry.Register<IReferenceLibraryLanguageService, ReferenceLibraryXPlatform.ReferenceLibraryLanguageService>();
        containerRegistry.Register<ISignUpService, SignUpService>();
        containerRegistry.Register<ITimelineService, TimelineService>();
        containerRegistry.Register<IConversationService, ConversationService>();
        containerRegistry.Register<IPreferencesService, PreferencesService>();
        containerRegistry.Register<IMotherRegistrationService, MotherRegistrationService>();
        containerRegistry.Register<IQuestionnaireService, QuestionnaireService>();
        containerRegistry.Register<IReportService, ReportService>();
        containerRegistry.Register<IPrivacyService, PrivacyService>();
        containerRegistry.Register<ISupportTeamService, SupportTeamService>();
        containerRegistry.Register<IHealthRecordingService, HealthRecordingService>();
        containerRegistry.Register<ISharedPushNotificationService, SharedPushNotificationService>();
        containerRegistry.Register<ILogOutService, LogOutService>();
        containerRegistry.Register<IBabyDiaryService, BabyDiaryService>();
        containerRegistry.Register<IVideoService, VideoService>();
        containerRegistry.Register<IMessageInboxService, MessageInboxService>();
        containerRegistry.Register<IHospitalContactsService, HospitalContactsService>();
        containerRegistry.Register<IHospitalContactsService, HospitalContactsService>();
        containerRegistry.Register<ILeafletService, LeafletService>();
        containerRegistry.Register<IManageCareRecordsService, ManageCareRecordsService>();

        containerRegistry.RegisterSingleton<IFileHelper, FileHelper>();

        //Migration storage service
        containerRegistry.RegisterSingleton<IMigrateSecureStorageService, MigrateSecureStorageService>();
        containerRegistry.RegisterSingleton<ILegacySecureStorage, LegacySecureStorage>();
    }

    public static void RegisterNavigationTypes(IContainerRegistry containerRegistry)
    {
        containerRegistry.RegisterForNavigation<AppFlyoutPage, AppFlyoutPageViewModel>();
        containerRegistry.RegisterForNavigation<Views.LaunchPage, LaunchPageViewModel>();
        containerRegistry.RegisterForNavigation<WelcomePage, WelcomePageViewModel>();
        containerRegistry.RegisterForNavigation<LoginPage, LoginPageViewModel>();
        containerRegistry.RegisterForNavigation<Views.MainTabsPage, MainTabsPageViewModel>();
        containerRegistry.RegisterForNavigation<NoDataPage, NoDataPageViewModel>();
        containerRegistry.RegisterForNavigation<CreateAccountPage, CreateAccountPageViewModel>();
        containerRegistry.RegisterForNavigation<VerifyNumberPage, VerifyNumberPageViewModel>();
        // MainTabsLoadingPage is registered without a view model, so no view model is bound to it
        // by this registration.
        containerRegistry.RegisterForNavigation<Views.MainTabsLoadingPage>();
        containerRegistry.RegisterForNavigation<CreatePasswordPage, CreatePasswordPageViewModel>();
        containerRegistry.RegisterForNavigation<CreatePinPage, CreatePinPageViewModel>();
        containerRegistry.RegisterForNavigation<ConversationListPage, ConversationListPageViewModel>();
        containerRegistry.RegisterForNavigation<ConversationModifyPage, ConversationModifyPageViewModel>();
        containerRegistry.RegisterForNavigation<PdfViewerPage, PdfViewerPageViewModel>();
        containerRegistry.RegisterForNavigation<AppointmentDetailPage, AppointmentDetailPageViewModel>();
        containerRegistry.RegisterForNavigation<FeedbackListPage, FeedbackListPageViewModel>();
        containerRegistry.RegisterForNavigation<FeedbackModifyPage, FeedbackModifyPageViewModel>();
        containerRegistry.RegisterForNavigation<NutshellPage, NutshellPageViewModel>();
        containerRegistry.RegisterForNavigation<ReportsPage, ReportsPageViewModel>();
        containerRegistry.RegisterForNavigation<ReportsOfSameTypePage, ReportsOfSameTypePageViewModel>();
        containerRegistry.RegisterForNavigation<ReportPage, ReportPageViewModel>();
        containerRegistry.RegisterForNavigation<PreBookingModifyPage, PreBookingModifyPageViewModel>();
        containerRegistry.RegisterForNavigation<AddCareRecordPage, AddCareRecordPageViewModel>();
        containerRegistry.RegisterForNavigation<EventDetailPage, EventDetailPageViewModel>();
        containerRegistry.RegisterForNavigation<RecommendedReadingPage, RecommendedReadingPageViewModel>();
        containerRegistry.RegisterForNavigation<DiaryPage, DiaryPageViewModel>();
        containerRegistry.RegisterForNavigation<ExternalLinkPage, ExternalLinkPageViewModel>();
        containerRegistry.RegisterForNavigation<PrivacyNoticePage, PrivacyNoticePageViewModel>();
        containerRegistry.RegisterForNavigation<CareTeamPage, CareTeamPageViewModel>();
        containerRegistry.RegisterForNavigation<AddRecordingPage, AddRecordingPageViewModel>();
        containerRegistry.RegisterForNavigation<ProfilePage, ProfilePageViewModel>();
        containerRegistry.RegisterForNavigation<FriendsAndFamilyPage, FriendsAndFamilyPageViewModel>();
        containerRegistry.RegisterForNavigation<ViewInvitePage, ViewInvitePageViewModel>();
        containerRegistry.RegisterForNavigation<ViewRegisteredUserPage, ViewRegisteredUserPageViewModel>();
        containerRegistry.RegisterForNavigation<InviteUserPage, InviteUserPageViewModel>();
        containerRegistry.RegisterForNavigation<SettingsPage, SettingsPageViewModel>();
        containerRegistry.RegisterForNavigation<ChangePasswordPage, ChangePasswordPageViewModel>();
        containerRegistry.RegisterForNavigation<NotificationModifyPage, NotificationModifyPageViewModel>();
        containerRegistry.RegisterForNavigation<AddUrinalysisAndBPRecordingPage, AddUrinalysisAndBPRecordingPageViewModel>();
        containerRegistry.RegisterForNavigation<ChangePinCodePage, ChangePinCodePageViewModel>();
        containerRegistry.RegisterForNavigation<ForgotPinPage, ForgotPinViewModel>();
        containerRegistry.RegisterForNavigation<LoginHelpPage, LoginHelpPageViewModel>();
        containerRegistry.RegisterForNavigation<SettingsColorPage, SettingsColorPageViewModel>();
        containerRegistry.RegisterForNavigation<ThemeChangePage, ThemeChangePageViewModel>();
        containerRegistry.RegisterForNavigation<VideoPlayerPage, VideoPlayerPageViewModel>();
        containerRegistry.RegisterForNavigation<ImagePage, ImagePageViewModel>();
        containerRegistry.RegisterForNavigation<LibraryPage, LibraryPageViewModel>();
        containerRegistry.RegisterForNavigation<LeafletsPage, LeafletsPageViewModel>();
        containerRegistry.RegisterForNavigation<LeafletsTreeViewPage, LeafletsTreeViewPageViewModel>();
        containerRegistry.RegisterForNavigation<SystemTourPage, SystemTourPageViewModel>();
        containerRegistry.RegisterForNavigation<NoSelectedCareRecordPage, NoSelectedCareRecordPageViewModel>();
        containerRegistry.RegisterForNavigation<MessageInboxPage, MessageInboxPageViewModel>();
        containerRegistry.RegisterForNavigation<MessagePage, MessagePageViewModel>();
        containerRegistry.RegisterForNavigation<HospitalContactsPage, HospitalContactsPageViewModel>();
        containerRegistry.RegisterForNavigation<NhsLoginPage, NhsLoginPageViewModel>();
        containerRegistry.RegisterForNavigation<NhsLoginRegisterPage, NhsLoginRegisterPageViewModel>();
        containerRegistry.RegisterForNavigation<IdentityProviderSelectionPage, IdentityProviderSelectionPageViewModel>();
        containerRegistry.RegisterForNavigation<TutorialVideoPage, TutorialVideoPageViewModel>();
        containerRegistry.RegisterForNavigation<FinishAccountCreationPage, FinishAccountCreationPageViewModel>();
        containerRegistry.RegisterForNavigation<NhsLoginErrorPage, NhsLoginErrorPageViewModel>();
        containerRegistry.RegisterForNavigation<DeleteAccountPage, DeleteAccountPageViewModel>();
        containerRegistry.RegisterForNavigation<UpgradeAppPage, UpgradeAppPageViewModel>();
        containerRegistry.RegisterForNavigation<DemographicDriftCheckPage, DemographicDriftCheckPageViewModel>();
        containerRegistry.RegisterForNavigation<NhsLoginChangeDetailsPage, NhsLoginChangeDetailsPageViewModel>();
        containerRegistry.RegisterForNavigation<ComingSoonPage, ComingSoonPageViewModel>();
        // EnterPinViewModel and ForgotPinViewModel each serve both a full page and a popup view.
        containerRegistry.RegisterForNavigation<EnterPinPage, EnterPinViewModel>();
        containerRegistry.RegisterForNavigation<CarePlanPage, CarePlanPageViewModel>();
        containerRegistry.RegisterForNavigation<ManageCareRecordsPage, ManageCareRecordsViewModel>();
        containerRegistry.RegisterForNavigation<SelectedCarePlanLoadingPage, SelectedCarePlanLoadingPageViewModel>();

        /* POPUPS */
        containerRegistry.RegisterForNavigation<AccountExistsPopup, AccountExistsPopupViewModel>();
        containerRegistry.RegisterForNavigation<CareRecordSelectPopup, CareRecordSelectPopupViewModel>();
        containerRegistry.RegisterForNavigation<ConfirmGpLocationPopup, ConfirmGpLocationPopupViewModel>();
        // This registration name is the one ShowPinEntryLockScreenAsync navigates to, so renaming
        // the view breaks the idle lock.
        containerRegistry.RegisterForNavigation<EnterPinPopup, EnterPinViewModel>();
        containerRegistry.RegisterForNavigation<ForgotPinPopup, ForgotPinViewModel>();
        containerRegistry.RegisterForNavigation<GlossarySectionPopup, GlossarySectionPopupViewModel>();
        containerRegistry.RegisterForNavigation<HealthRecordingPopup, HealthRecordingPopupViewModel>();
        containerRegistry.RegisterForNavigation<LanguagePickerPopup, LanguagePickerPopupViewModel>();

        // ImageCropPopup is shown through the dialog service, not through navigation, so it has no
        // view model mapping.
        containerRegistry.RegisterDialog<ImageCropPopup>();
    }

    public static async Task ShowPinEntryLockScreenAsync()
    {
        var preferences = ContainerLocator.Container.Resolve<IPreferences>();
        var isPinSetup = preferences.Get(SettingsKeys.IsPinSetup, false);
        var isOnPinPage = preferences.Get(SettingsKeys.IsOnPinPage, false);
        // IsOnPinPage stops a second PIN popup from being stacked on top of one that is already
        // open.
        if (isPinSetup && !isOnPinPage)
        {
            NavigationParameters navigationParams = new()
            {
                { "isPopup", true },
                { "animated", false },
                { "useModalNavigation", true }
            };

            // The relative URI pushes the popup onto the current stack, so dismissing it returns
            // to the page that was locked.
            await ContainerLocator.Container.Resolve<INavigationService>().NavigateAsync("EnterPinPopup", navigationParams);
        }
    }

    /// <summary>
    /// This is async void because it is an event handler. Exceptions that escape it are not
    /// observed by the caller, so the awaited method catches its own.
    /// </summary>
    private static async void Connectivity_ConnectivityChangedAsync(object sender, ConnectivityChangedEventArgs e)
    {
        // A flush runs only on a change that reaches Internet access after an earlier change that
        // did not. The first event after startup cannot trigger a flush because _wasOffline starts
        // false.
        if (Connectivity.NetworkAccess == NetworkAccess.Internet && _wasOffline)
        {
            _wasOffline = false;
            await SendPendingOfflineActivityAsync();
        }
        else
        {
            // Any change that does not reach full Internet access marks the app as offline,
            // including a change between two Internet states while already online.
            _wasOffline = true;
        }
    }

    private static async Task SendPendingOfflineActivityAsync()
    {
        try
        {
            IPreferences preference = ContainerLocator.Container.Resolve<IPreferences>();
            // The queue holds a JSON array of Message objects under this literal key. It must
            // match the key used wherever offline reads are recorded.
            string offlineReadMessages = preference.Get("OfflineReadMessages", string.Empty);

            if (offlineReadMessages is not null && offlineReadMessages != string.Empty)
            {
                // All queued reads are sent against the currently selected entity, whichever
                // entity was selected when they were read offline.
                IMobileUser user = await ContainerLocator.Container.Resolve<IAuthService>().GetCurrentUserCredentials().ConfigureAwait(false);

                List<Message>? offlineReadMessagesList = JsonConvert.DeserializeObject<List<Message>>(offlineReadMessages);
                // tempOfflineReadMessagesList is the same list object as offlineReadMessagesList,
                // not a copy. Looping over a ToArray snapshot is what lets items be removed inside
                // the loop without breaking the enumeration.
                List<Message> tempOfflineReadMessagesList = offlineReadMessagesList;
                IMessageInboxService messageInboxService = ContainerLocator.Container.Resolve<IMessageInboxService>();

                foreach (Message message in offlineReadMessagesList.ToArray())
                {
                    bool apiSuccess = await messageInboxService.MarkAsRead(user.SelectedEntityId, message, CancellationToken.None);
                    // A message whose send failed stays in the stored queue and is retried on the
                    // next reconnect.
                    if (apiSuccess && tempOfflineReadMessagesList.Count > 0)
                    {
                        // Remove matches by Message equality. Unless Message overrides Equals,
                        // this is a reference match, which holds here because each item comes from
                        // the same deserialized list.
                        tempOfflineReadMessagesList.Remove(message);
                        // The remaining list is saved again after every successful send. If a
                        // later send fails or throws, the messages already sent are not queued a
                        // second time.
                        if (tempOfflineReadMessagesList.Count > 0)
                        {
                            offlineReadMessages = JsonConvert.SerializeObject(tempOfflineReadMessagesList);
                            preference.Set("OfflineReadMessages", offlineReadMessages);
                        }
                        else
                        {
                            // An empty queue is stored as an empty string, not "[]", because the
                            // check at the top treats an empty string as nothing pending.
                            preference.Set("OfflineReadMessages", string.Empty);
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            ContainerLocator.Container.Resolve<IAnalyticsLogger>().LogEvent(AnalyticsEventType.ErrorOccurred.ToString(),
            new Dictionary<string, string> { { "Offline Read Message failed with", ex.Message } });
        }
    }
}
