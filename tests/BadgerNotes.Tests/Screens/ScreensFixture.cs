using System.Runtime.ExceptionServices;
using BadgerNotes.Data.Repositories;
using BadgerNotes.Data.Repositories.Interfaces;
using BadgerNotes.Device;
using BadgerNotes.Migrations;
using BadgerNotes.Migrations.Helpers;
using BadgerNotes.Resources.Strings;
using BadgerNotes.Services;
using BadgerNotes.Services.Core;
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.Services.Interfaces;
using BadgerNotes.Tests.App;
using BadgerNotes.Tests.Server;
using BadgerNotes.Themes;
using LocalizationResourceManager.Maui;
using Mopups.Services;
using Priderel.Shared.Mobile.Framework;
using Priderel.Shared.Mobile.Framework.CustomControls.FlyoutView;
using Priderel.Shared.Mobile.Framework.Mvvm;
using Prism;
using Prism.Ioc;
using Prism.Navigation;
using ReferenceLibraryXPlatform;

namespace BadgerNotes.Tests.Screens;

/// <summary>The screens share the app's one window and the popup stack, so their tests run alone.</summary>
[CollectionDefinition(Name, DisableParallelization = true)]
public class ScreensCollection : ICollectionFixture<ScreensFixture>
{
    public const string Name = "Screens";
}

/// <summary>
/// The screens' kit: PortalFixture's server and services, the rest of what MauiProgram registers
/// for the view models, and the app's window on Application.Current, made as Prism's CreateWindow
/// makes it. A test registers its pages for navigation as MauiProgram does, opens them with the
/// app's own navigation (pages made and bound to their view models, the lifecycle calls run) and
/// reads what the user sees: the pages, modal pages and popups, and the top page's view model.
/// </summary>
public sealed class ScreensFixture : PortalFixture
{
    public Window Window { get; private set; } = null!;

    public override async Task InitializeAsync()
    {
        await base.InitializeAsync();
        // MauiProgram's builder calls that pages need here (UseMauiCompatibility for the pages'
        // compatibility RelativeLayout).
        Builder.UseMauiCompatibility();
        Builder.UseLocalizationResourceManager(settings => settings.AddResource(AppResources.ResourceManager).RestoreLatestCulture(true));
        Register(r => r.RegisterInstance<ILocalizationResourceManager>(LocalizationManager.Current));
        // The app's dictionaries and stored theme on Application.Current, before any page opens.
        AppLook.Install();
        var activation = new ActivationState(new MauiContext(Builder.Services.BuildServiceProvider()));
        Window = (Window)((IApplication)Application.Current!).CreateWindow(activation);
        // The phone's screen gives the pages the app's services, as animating a page needs.
        Window.Handler = new PhoneWindowHandler(activation.Context);
    }

    /// <summary>The app's window, empty as the CreateWindow callback leaves it until a test navigates.</summary>
    protected override void Configure(PrismAppBuilder prism) =>
        prism.RegisterTypes(RegisterForScreens).CreateWindow((_, _) => Task.CompletedTask);

    /// <summary>MauiProgram.RegisterTypes' lines the fixture lacks that build now, and the phone's helpers and camera.</summary>
    private static void RegisterForScreens(IContainerRegistry r)
    {
        r.RegisterInstance<IBrowser>(Phone.Browser);
        r.Register<ICameraService, CameraService>();
        r.RegisterSingleton<ITempRepository, TempRepository>();
        r.Register<IBaseServiceContainer, BaseServiceContainer>();
        r.RegisterSingleton<IFlyoutService, FlyoutService>();
        r.RegisterSingleton<ILanguageService, LanguageService>();
        r.RegisterSingleton<IIdleActivityService, IdleActivityService>();
        r.RegisterSingleton<IDeviceService, DeviceService>();
        r.Register<IMotherRegistrationRepository, MotherRegistrationRepository>();
        r.Register<ISnapshotRepository, SnapshotRepository>();
        r.Register<IReferenceLibraryController, ReferenceLibraryController>();
        r.Register<IReferenceLibraryLanguageService, ReferenceLibraryLanguageService>();
        r.Register<IMotherRegistrationService, MotherRegistrationService>();
        r.Register<ILogOutService, LogOutService>();
        r.Register<IVideoService, VideoService>();
        r.Register<IManageCareRecordsService, ManageCareRecordsService>();
        r.RegisterSingleton<IThemeManager, ThemeManager>();
        r.RegisterSingleton<IMigrateSecureStorageService, MigrateSecureStorageService>();
        r.RegisterSingleton<ILegacySecureStorage, LegacySecureStorage>();
        r.RegisterSingleton<Microsoft.Extensions.Logging.ILogger, LoggerWrapper>();
        // The phone's stand-ins (keyboard, status bar, camera...) come after the app's registrations, as in the host.
        AndroidHead.RegisterTypes(r);
    }

    /// <summary>Registers pages (RegisterForNavigation&lt;TPage, TViewModel&gt;) or services in the app's container.</summary>
    public void Register(Action<IContainerRegistry> register) => register(Get<IContainerRegistry>());

    /// <summary>Navigates from the page on top, as its view model would; a failed navigation throws its exception.</summary>
    public async Task NavigateAsync(string uri, INavigationParameters? parameters = null) =>
        Check(await Get<INavigationService>().NavigateAsync(uri, parameters));

    /// <summary>Goes back from the page on top, as its view model would.</summary>
    public async Task GoBackAsync(INavigationParameters? parameters = null) => Check(await Get<INavigationService>().GoBackAsync(parameters));

    /// <summary>
    /// What the user sees, bottom to top: the window's page, then each modal page (a NavigationPage
    /// as its stack, a FlyoutPage as its detail, a TabbedPage with its current tab), then the popups.
    /// </summary>
    public IReadOnlyList<Page> Pages =>
        Shown(Window.Page).Concat(Window.Navigation.ModalStack.SelectMany(Shown)).Concat(MopupService.Instance.PopupStack).ToList();

    public Page? TopPage => Pages.LastOrDefault();

    public T TopViewModel<T>() => Assert.IsType<T>(TopPage?.BindingContext);

    /// <summary>No popups and no modal pages left from an earlier test.</summary>
    public async Task ResetAsync()
    {
        await MopupService.Instance.PopAllAsync(false);
        while (Window.Navigation.ModalStack.Count > 0)
            await Window.Navigation.PopModalAsync(false);
    }

    public override string ToString() => string.Join(" > ", Pages.Select(page => page.GetType().Name));

    private static IEnumerable<Page> Shown(Page? page) => page switch
    {
        null => [],
        NavigationPage navigationPage => navigationPage.Navigation.NavigationStack.SelectMany(Shown),
        FlyoutPage flyoutPage => Shown(flyoutPage.Detail),
        TabbedPage tabbedPage => Shown(tabbedPage.CurrentPage).Prepend(tabbedPage),
        _ => [page],
    };

    private static void Check(INavigationResult result)
    {
        if (!result.Success)
            ExceptionDispatchInfo.Throw(result.Exception);
    }
}
