// Stand-ins for the phone's fixed facts (Essentials IDeviceInfo, IDeviceDisplay, IBattery, IAppInfo):
// an Android phone with a 1080x2400 screen and a full battery, running BadgerNotes 1.0.0.
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;

namespace BadgerNotes.Device;

public sealed class AndroidPhoneInfo : IDeviceInfo
{
    public string Model => "Pixel 7";
    public string Manufacturer => "Google";
    public string Name => "Pixel 7";
    public string VersionString => "14";
    public Version Version => new(14, 0);
    public DevicePlatform Platform => DevicePlatform.Android;
    public DeviceIdiom Idiom => DeviceIdiom.Phone;
    public DeviceType DeviceType => DeviceType.Virtual;
}

public sealed class PhoneDisplay : IDeviceDisplay
{
    public bool KeepScreenOn { get; set; }
    public DisplayInfo MainDisplayInfo { get; } = new(1080, 2400, 2.625, DisplayOrientation.Portrait, DisplayRotation.Rotation0);
    /// <summary>
    /// The handlers are dropped, so this event is never raised, unlike Essentials, which raises it
    /// when the display changes.
    /// </summary>
    public event EventHandler<DisplayInfoChangedEventArgs>? MainDisplayInfoChanged { add { } remove { } }
}

public sealed class PhoneBattery : IBattery
{
    public double ChargeLevel => 1.0;
    public BatteryState State => BatteryState.Full;
    public BatteryPowerSource PowerSource => BatteryPowerSource.AC;
    public EnergySaverStatus EnergySaverStatus => EnergySaverStatus.Off;
    public event EventHandler<BatteryInfoChangedEventArgs>? BatteryInfoChanged { add { } remove { } }
    public event EventHandler<EnergySaverStatusChangedEventArgs>? EnergySaverStatusChanged { add { } remove { } }
}

public sealed class PhoneAppInfo : IAppInfo
{
    public string PackageName => "uk.co.priderel.badgernotes";
    public string Name => "BadgerNotes";
    public string VersionString => Version.ToString(3);
    public Version Version => new(1, 0, 0);
    public string BuildString => "1";
    public AppTheme RequestedTheme => AppTheme.Light;
    public AppPackagingModel PackagingModel => AppPackagingModel.Packaged;
    public LayoutDirection RequestedLayoutDirection => LayoutDirection.LeftToRight;
    /// <summary>How often the app opened the phone's settings page for itself.</summary>
    public int SettingsShown { get; private set; }
    /// <summary>
    /// Only counts the call; Essentials opens the app's settings page.
    /// </summary>
    public void ShowSettingsUI() => SettingsShown++;
}
