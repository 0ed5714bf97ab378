using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;
using Priderel.Shared.Mobile.Framework.EventTracker;
using Priderel.Shared.Mobile.Framework.Logging;
using Priderel.Shared.Mobile.Framework.Popup;
using Prism.Mvvm;
using Prism.Navigation;
using NavigationMode = Prism.Navigation.NavigationMode;

namespace Priderel.Shared.Mobile.Framework.Mvvm
{
    /// <summary>
    /// Base of the app's view models: the shared services, the Busy flag the commands observe
    /// through CanExecute, one cancellation token at a time, and Prism's page lifecycle.
    /// </summary>
    public class BaseViewModel : BindableBase, IInitialize, INavigationAware, IDestructible
    {
        private readonly object _tokenLock = new object();
        private CancellationTokenSource _cancellationTokenSource;
        private bool _busy;
        private string _title;

        public BaseViewModel(IBaseServiceContainer baseServiceContainer)
        {
            BaseServiceContainer = baseServiceContainer;
            Logger = baseServiceContainer.LoggerService.GetLogger(GetType().Name);
        }

        public IBaseServiceContainer BaseServiceContainer { get; }
        public INavigationService Navigation => BaseServiceContainer.NavigationService;
        public IPopupService PopupService => BaseServiceContainer.PopupService;
        public IDeviceService DeviceService => BaseServiceContainer.DeviceService;
        public IConnectivity ConnectivityService => BaseServiceContainer.ConnectivityService;
        public IPreferences PreferencesService => BaseServiceContainer.SettingsService;
        public IEventTrackerService EventTracker => BaseServiceContainer.EventTracker;
        public ILogger Logger { get; }

        /// <summary>
        /// Shown to the user when InvokeAsync catches an exception; null or empty shows nothing.
        /// </summary>
        public string ManagedExceptionMessage { get; set; }

        public string Title { get => _title; set => SetProperty(ref _title, value); }

        /// <summary>
        /// Every change also raises CanExecute, which the commands observe.
        /// </summary>
        public bool Busy
        {
            get => _busy;
            set
            {
                if (SetProperty(ref _busy, value))
                    RaisePropertyChanged(nameof(CanExecute));
            }
        }

        public bool CanExecute => !Busy;

        /// <summary>
        /// Runs the action. A cancelled operation ends quietly; any other exception clears Busy,
        /// goes to LogExceptionToExternalProvider and shows ManagedExceptionMessage, so the
        /// returned task itself never faults.
        /// </summary>
        protected async Task InvokeAsync(Func<Task> action)
        {
            try
            {
                await action();
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                Busy = false;
                await LogExceptionToExternalProvider($"{GetType().Name}: {ex.Message}", ex);
                if (!string.IsNullOrEmpty(ManagedExceptionMessage))
                    await PopupService.ShowInformationPopup(ManagedExceptionMessage);
            }
        }

        protected virtual Task LogExceptionToExternalProvider(string errorMessage, Exception ex, Guid? userId = null, Guid? contextId = null)
        {
            Logger.Error(errorMessage, ex);
            return Task.CompletedTask;
        }

        /// <summary>
        /// The token of the work this view model has running; the same token until it is
        /// released, then a fresh one.
        /// </summary>
        protected CancellationToken GetCurrentCancellationToken()
        {
            lock (_tokenLock)
            {
                _cancellationTokenSource ??= new CancellationTokenSource();
                return _cancellationTokenSource.Token;
            }
        }

        /// <summary>
        /// Cancels the current token, so work still holding it can drop its results.
        /// </summary>
        protected void ReleaseCurrentCancellationToken()
        {
            CancellationTokenSource source;
            lock (_tokenLock)
            {
                source = _cancellationTokenSource;
                _cancellationTokenSource = null;
            }

            source?.Cancel();
        }

        protected string GetCurrentMethod([CallerMemberName] string method = "") => method;

        public virtual void Initialize(INavigationParameters parameters)
        {
        }

        /// <summary>
        /// A page reached by a new navigation gets OnNavigatedToNewAsync first; every arrival,
        /// new or back, then gets OnNavigatedToAsync.
        /// </summary>
        public async void OnNavigatedTo(INavigationParameters parameters)
        {
            await InvokeAsync(async () =>
            {
                if (parameters.GetNavigationMode() == NavigationMode.New)
                    await OnNavigatedToNewAsync(parameters);
                await OnNavigatedToAsync(parameters);
            });
        }

        public virtual Task OnNavigatedToNewAsync(INavigationParameters parameters) => Task.CompletedTask;

        public virtual Task OnNavigatedToAsync(INavigationParameters parameters) => Task.CompletedTask;

        public virtual void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        /// <summary>
        /// The page is gone for good: work still running for it is cancelled.
        /// </summary>
        public virtual void Destroy() => ReleaseCurrentCancellationToken();
    }
}
