/*
 * Bundles seven services into one object that view models take as a single constructor argument;
 * BaseViewModel then exposes each one as its own property. The class only stores what is passed
 * in, so each property returns exactly the instance given at construction, null included.
 */
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;
using Priderel.Shared.Mobile.Framework.EventTracker;
using Priderel.Shared.Mobile.Framework.Logging;
using Priderel.Shared.Mobile.Framework.Popup;
using Prism.Navigation;

namespace Priderel.Shared.Mobile.Framework.Mvvm
{
    /// <summary>
    /// The services every view model gets in one constructor argument. It is resolved for the
    /// page being built, so NavigationService navigates from that page.
    /// </summary>
    public interface IBaseServiceContainer
    {
        INavigationService NavigationService { get; }
        IPopupService PopupService { get; }
        IDeviceService DeviceService { get; }
        IConnectivity ConnectivityService { get; }
        /// <summary>
        /// Named SettingsService here but typed as MAUI's IPreferences; BaseViewModel exposes it as
        /// PreferencesService.
        /// </summary>
        IPreferences SettingsService { get; }
        IEventTrackerService EventTracker { get; }
        ILoggerService LoggerService { get; }
    }

    public class BaseServiceContainer : IBaseServiceContainer
    {
        /// <summary>
        /// Arguments are stored without checks, and the properties are get-only, so the set never
        /// changes after construction.
        /// </summary>
        public BaseServiceContainer(INavigationService navigationService, IPopupService popupService, IDeviceService deviceService,
            IConnectivity connectivityService, IPreferences settingsService, IEventTrackerService eventTracker, ILoggerService loggerService)
        {
            NavigationService = navigationService;
            PopupService = popupService;
            DeviceService = deviceService;
            ConnectivityService = connectivityService;
            SettingsService = settingsService;
            EventTracker = eventTracker;
            LoggerService = loggerService;
        }

        public INavigationService NavigationService { get; }
        public IPopupService PopupService { get; }
        public IDeviceService DeviceService { get; }
        public IConnectivity ConnectivityService { get; }
        public IPreferences SettingsService { get; }
        public IEventTrackerService EventTracker { get; }
        public ILoggerService LoggerService { get; }
    }
}
