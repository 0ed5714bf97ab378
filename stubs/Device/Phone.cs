// Stand-in for the phone itself: holds one instance of each Essentials stand-in and installs them
// as Essentials' defaults, and the phone's web view, carousel and push messaging. The only place that reaches
// Essentials' internal SetDefault/SetCurrent.
using System.Reflection;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;

namespace BadgerNotes.Device;

public static class Phone
{
    public static string AppDataFolder { get; private set; } = "";
    public static FilePreferences Preferences { get; private set; } = null!;
    public static FileSecureStorage SecureStorage { get; private set; } = null!;
    public static PhoneConnectivity Connectivity { get; private set; } = null!;
    public static AndroidPhoneInfo DeviceInfo { get; } = new();
    public static PhoneDisplay Display { get; } = new();
    public static PhoneBattery Battery { get; } = new();
    public static PhoneAppInfo AppInfo { get; } = new();
    public static PhoneFileSystem FileSystem { get; private set; } = null!;
    public static PhoneBrowser Browser { get; private set; } = null!;
    public static PhoneLauncher Launcher { get; private set; } = null!;
    public static PhoneShare Share { get; private set; } = null!;
    public static PhonePermissions Permissions { get; private set; } = null!;
    public static PhoneKeyboard Keyboard { get; private set; } = null!;
    public static PhoneStatusBar StatusBar { get; private set; } = null!;
    public static PhoneWebView WebView { get; private set; } = null!;
    public static PhoneMessaging Messaging { get; private set; } = null!;
    public static InlineDispatcherProvider DispatcherProvider { get; } = new();

    /// <summary>The picture the camera takes and the gallery picks (Plugin.Media); null = the user cancels.</summary>
    public static string? PictureFile { get; set; }

    /// <summary>
    /// Makes a fresh phone whose stored state lives under <paramref name="appDataFolder"/> and installs it as
    /// Essentials' defaults and MAUI's dispatcher. Call before building the app; calling again replaces the phone
    /// (an app running on the old one is gone with it: its UI thread ends).
    /// </summary>
    public static void Install(string appDataFolder)
    {
        DispatcherProvider.Dispatcher.EndUiThread();
        AppDataFolder = Path.GetFullPath(appDataFolder);
        Directory.CreateDirectory(AppDataFolder);
        Preferences = new FilePreferences(Path.Combine(AppDataFolder, "Preferences"));
        SecureStorage = new FileSecureStorage(Path.Combine(AppDataFolder, "SecureStorage.json"));
        Connectivity = new PhoneConnectivity();
        FileSystem = new PhoneFileSystem(AppDataFolder);
        Browser = new PhoneBrowser();
        Launcher = new PhoneLauncher();
        Share = new PhoneShare();
        Permissions = new PhonePermissions();
        Keyboard = new PhoneKeyboard();
        StatusBar = new PhoneStatusBar();
        WebView = new PhoneWebView();
        WebView.Install();
        PhoneCarousel.Install();
        Messaging = new PhoneMessaging(AppDataFolder);
        PictureFile = null;

        Set(typeof(Microsoft.Maui.Storage.Preferences), Preferences);
        Set(typeof(Microsoft.Maui.Storage.SecureStorage), SecureStorage);
        Set(typeof(Microsoft.Maui.Networking.Connectivity), Connectivity);
        Set(typeof(Microsoft.Maui.Devices.DeviceInfo), DeviceInfo);
        Set(typeof(DeviceDisplay), Display);
        Set(typeof(Microsoft.Maui.Devices.Battery), Battery);
        Set(typeof(Microsoft.Maui.ApplicationModel.AppInfo), AppInfo);
        Set(typeof(Microsoft.Maui.Storage.FileSystem), FileSystem);
        Set(typeof(Microsoft.Maui.ApplicationModel.Browser), Browser);
        Set(typeof(Microsoft.Maui.ApplicationModel.Launcher), Launcher);
        Set(typeof(Microsoft.Maui.ApplicationModel.DataTransfer.Share), Share);

        Microsoft.Maui.Dispatching.DispatcherProvider.SetCurrent(DispatcherProvider);
        // MainThread has no dispatcher fallback on plain net10.0: it is the dispatcher's UI thread.
        var dispatcher = DispatcherProvider.Dispatcher;
        typeof(MainThread).GetMethod("SetCustomImplementation", BindingFlags.Static | BindingFlags.NonPublic)!
            .Invoke(null, [(Func<bool>)(() => dispatcher.UiThread.IsCurrent), (Action<Action>)(action => dispatcher.UiThread.Run(action))]);
    }

    static void Set(Type essentialsClass, object implementation)
    {
        var setter = essentialsClass.GetMethods(BindingFlags.Static | BindingFlags.NonPublic)
            .Single(m => m.Name is "SetDefault" or "SetCurrent" && m.GetParameters().Length == 1);
        setter.Invoke(null, [implementation]);
    }
}
