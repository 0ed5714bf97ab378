/*
 * Hosts the Android entry activity. On creation it resolves the idle-session service, sets up
 * Firebase push messaging when Google Play services and an internet connection are present, and
 * asks for the notification permission. The Firebase token arrives later through OnSuccess and is
 * passed to the shared push notification service. Every user interaction extends the idle session.
 * Back presses go through popup, modal, navigation and flyout checks, asking the current view
 * model before leaving a page, and a second press within two seconds is needed to exit. Errors are
 * written to trace output and the log service rather than thrown.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Gms.Tasks;
using Android.OS;
using Android.Runtime;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using BadgerNotes.Helpers;
using BadgerNotes.Platforms.Android;
using BadgerNotes.Platforms.Android.Models.PushNotifications;
using BadgerNotes.Resources.Strings;
using BadgerNotes.Services.Core.Interfaces;
using Priderel.Shared.Mobile.Framework.Helpers;
using Priderel.Shared.Mobile.Framework.Logging;
using CommunityToolkit.Maui.Alerts;
using Firebase;
using Firebase.Messaging;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Networking;
using Mopups.Interfaces;
using Prism.Common;
using Prism.Ioc;
using Prism.Navigation;
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

namespace BadgerNotes
{
    [Activity(Theme = "@style/Maui.SplashTheme", MainLauncher = true, ResizeableActivity = false, ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize | ConfigChanges.Density)]
    public class MainActivity : MauiAppCompatActivity, IOnSuccessListener
    {
        /// <summary>
        /// Id of the posted notification that InitialiseAndroidPushNotifications cancels once
        /// Firebase has been set up.
        /// </summary>
        public static int NOTIFICATION_ID = 100;

        /// <summary>
        /// Set when the user taps Install, so this activity instance does not show the Play
        /// services prompt again.
        /// </summary>
        private bool _googleServicesInstallationRequested;
        /// <summary>
        /// Guards InitialiseFirebase so the options are built and the app is initialised only once
        /// per activity instance; later calls only request the token.
        /// </summary>
        private bool _firebaseInitialised;
        /// <summary>
        /// True for two seconds after a back press at the root; a second press in that window
        /// closes the activity.
        /// </summary>
        private bool _backToExitPressedOnce;

        /// <summary>
        /// Resolved in OnCreate and kept so that OnUserInteraction can extend the session on every
        /// interaction.
        /// </summary>
        private IIdleActivityService _idleActivityService;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Applies the splash theme before base.OnCreate; passing false keeps attributes
            // already set on the theme.
            Theme?.ApplyStyle(Resource.Style.Maui_SplashTheme, false);
            base.OnCreate(savedInstanceState);

            _idleActivityService = ContainerLocator.Container.Resolve<IIdleActivityService>();

            //for push notifications
            InitialiseAndroidPushNotifications();
            // Runs straight after the Firebase setup starts; because InitialiseFirebase is async
            // void, the permission dialog can appear before the token is obtained.
            RequestPushNotificationPermission();
        }

        private void RequestPushNotificationPermission()
        {
            // Asks only when the permission is not already granted; request code 0 identifies the
            // request.
            if (ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.PostNotifications) != Permission.Granted)
                ActivityCompat.RequestPermissions(this, new string[] { Android.Manifest.Permission.PostNotifications }, 0);
        }

        private void InitialiseAndroidPushNotifications()
        {
            try
            {
                // Firebase needs Play services, so without them the user is offered an install
                // instead; with them but offline, setup is skipped for this creation.
                if (IsPlayServicesAvailable())
                {
                    if (ContainerLocator.Container.Resolve<IConnectivity>().NetworkAccess == NetworkAccess.Internet)
                    {
                        InitialiseFirebase();
                    }
                }
                else
                {
                    // Prompt user to update their device's Google Play services app
                    if (!_googleServicesInstallationRequested)
                    {
                        // The dialog has a single Install button, which opens the Play services
                        // store page through an ActionView intent.
                        var alert = new AlertDialog.Builder(this).Create();
                        alert.SetTitle("Information");
                        alert.SetMessage("Google Play Services is required by your device in order to receive push notifications. \n\nWould you like to install this now?");
                        alert.SetButton("Install", (c, ev) =>
                        {
                            _googleServicesInstallationRequested = true;
                            Intent intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse("http://play.google.com/store/apps/details?id=com.google.android.gms"));
                            StartActivity(intent);
                        });
                        alert.Show();
                    }
                }

                // Cancel the posted notification
                if (_firebaseInitialised)
                    NotificationManager.FromContext(this).Cancel(NOTIFICATION_ID);
            }
            catch (Exception ex)
            {
                // Any failure here, including resolving IConnectivity, is logged and swallowed so
                // that activity creation continues.
                LogException("Push Notifications - An error has occurred whilst setting up the Firebase app instance", ex);
            }
        }

        private bool IsPlayServicesAvailable()
        {
            // Any result other than Success, for example a missing, outdated or disabled Play
            // services install, counts as unavailable.
            var googleServicesAvailable = Android.Gms.Common.GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(this);
            if (googleServicesAvailable != Android.Gms.Common.ConnectionResult.Success)
            {
                System.Diagnostics.Trace.WriteLine("The current device does not support Google Play Services");
                return false;
            }
            System.Diagnostics.Trace.WriteLine("Google Play Services is available on this device.");
            return true;
        }

        /// <summary>
        /// Async void: callers do not wait, so _firebaseInitialised may still be false in
        /// InitialiseAndroidPushNotifications; the token is requested here once the Firebase app exists.
        /// </summary>
        private async void InitialiseFirebase()
        {
            try
            {

                if (!_firebaseInitialised)
                {
                    var environment = await ContainerLocator.Container.Resolve<IAppInstanceService>().GetEnvironmentFromBuildConfigAsync();
                    PushConfiguration configuration;
                    // Worked example: an environment of NZ_LIVE gives country NZ and key
                    // PUSH_LIVE_NZ, and UK_UAT gives PUSH_TEST_UK. A name without LIVE, TEST or
                    // UAT uses PUSH_DEV whatever its country. The NZ prefix check is
                    // case-sensitive, while the LIVE, TEST and UAT checks are not.
                    var country = environment.StartsWith("NZ") ? "NZ" : "UK";
                    if (environment.ToUpper().Contains("LIVE"))
                        configuration = PushConfigurationsHandler.Instance.GetConfiguration($"PUSH_LIVE_{country}");
                    else if (environment.ToUpper().Contains("TEST") || environment.ToUpper().Contains("UAT"))
                        configuration = PushConfigurationsHandler.Instance.GetConfiguration($"PUSH_TEST_{country}");
                    else
                        configuration = PushConfigurationsHandler.Instance.GetConfiguration("PUSH_DEV");

                    // Builds Firebase options from the selected configuration's API key, project,
                    // sender id, application id and storage bucket.
                    var optionsBuilder = new FirebaseOptions.Builder().SetApiKey(configuration.APIKey).SetProjectId(configuration.ProjectId)
                        .SetGcmSenderId(configuration.DefaultSenderId)
                        .SetApplicationId(configuration.ApplicationId)
                        .SetStorageBucket(configuration.StorageBucket);

                    // Initialises the app only when none exists yet for this context, so a
                    // recreated activity reuses the existing app instead of initialising a second
                    // default one.
                    if (FirebaseApp.GetApps(this).ToList().Count == 0)
                        FirebaseApp.InitializeApp(this, optionsBuilder.Build());

                    _firebaseInitialised = true;
                }

                // The token request completes asynchronously, and this activity receives the
                // result in OnSuccess as its success listener.
                FirebaseMessaging.Instance.GetToken().AddOnSuccessListener(this);
            }
            catch (Exception ex)
            {
                LogException("Failed to initialise firebase.", ex);
            }
        }

        public void OnSuccess(Java.Lang.Object result)
        {
            try
            {
                // The string form of the returned Java object is the token that gets saved.
                var token = result.ToString();
                var sharedPushNotificationService = ContainerLocator.Container.Resolve<ISharedPushNotificationService>();
                sharedPushNotificationService.SaveToken(token);
            }
            catch (Exception ex)
            {
                LogException("Failed to save firebase token.", ex);
            }
        }

        /// <summary>
        /// Writes to trace output first, so the message is still recorded if resolving or calling
        /// the log service fails; the async log call is not awaited.
        /// </summary>
        private void LogException(string message, Exception ex)
        {
            try
            {
                System.Diagnostics.Trace.WriteLine($"{message} - ex: {ex}");
                var logService = ContainerLocator.Container.Resolve<ILogService>();
                _ = logService.LogExceptionAsync(message, ex);
            }
            catch (Exception ex2)
            {
                // Falls back to trace output for both the logging failure and the original
                // exception's message.
                System.Diagnostics.Trace.WriteLine("Failed to log error in " + CompilerHelpers.GetCurrentMethod() + ":" + ex2);
                System.Diagnostics.Trace.WriteLine("Original error: " + ex.Message);
            }
        }

        #region Device Backbutton Press
        /// <summary>
        /// Called for touch and key interactions, each of which extends the idle session.
        /// </summary>
        public override void OnUserInteraction()
        {
            base.OnUserInteraction();

            _idleActivityService.ExtendSession();
        }

        /// <summary>
        /// Checks run in this order: popups, modals, the main page's navigation stack, a pushed
        /// page inside a tab of the flyout detail, then the flyout detail's stack. Anything left
        /// falls through to the double-press exit. Because this is async void, the framework does
        /// not wait for the awaited checks.
        /// </summary>
        public override async void OnBackPressed()
        {
            try
            {
                //very low level
                if (ContainerLocator.Container.Resolve<IPopupNavigation>().PopupStack.Any())
                    return; //should have  been handled already

                // Without a main page there is nothing to veto, so the default back behaviour
                // runs.
                var currentPage = Microsoft.Maui.Controls.Application.Current?.MainPage;
                if (currentPage == null)
                {
                    base.OnBackPressed();
                    return;
                }
                //at modal layer
                if (currentPage.Navigation.ModalStack.Any())
                {
                    // A veto from the current view model cancels the press entirely.
                    if (!await PrismAllowBackNavigation())
                        return;

                    base.OnBackPressed();
                    return;
                }

                //at navigation stack level, this is a fail-safe. naviation stack contents will not be accessable as a navigation
                //page type because our curring page is already on there
                if (currentPage.Navigation.NavigationStack.Count > 0)
                {
                    if (!await PrismAllowBackNavigation())
                        return;

                    base.OnBackPressed();
                    return;
                }

                if (currentPage is FlyoutPage flp)
                {
                    if (flp.Detail is NavigationPage nav)
                    {
                        if (nav.CurrentPage is TabbedPage tb)
                        {
                            // Inside a tab with a pushed page, a veto stops the press; if allowed the
                            // press goes back within the tab.
                            if (tb.CurrentPage is NavigationPage tabNav && tabNav.Navigation.NavigationStack.Count > 1)
                            {
                                if (!await PrismAllowBackNavigation())
                                    return;

                                base.OnBackPressed();
                                return;
                            }
                        }
                        else if (nav.Navigation.NavigationStack.Count > 0) //below prism navigation stack level
                        {
                            // Unlike the other branches, a veto here does not return; it falls
                            // through to the double-press exit logic.
                            if (await PrismAllowBackNavigation())
                            {
                                base.OnBackPressed();
                                return;
                            }
                        }
                    }
                }

                // A second press within the window runs the default behaviour, which finishes the
                // activity.
                if (_backToExitPressedOnce)
                {
                    base.OnBackPressed();
                    return;
                }

                _backToExitPressedOnce = true;

                // Shows the tap-again hint; 14 is passed as the text size.
                var toast = Toast.Make(AppResources.ToastTapAgainToExit, CommunityToolkit.Maui.Core.ToastDuration.Short, 14);
                toast?.Show();

                // Clears the flag after 2000 ms, so a press later than two seconds after the first
                // starts the cycle again.
                new Handler().PostDelayed(() =>
                {
                    _backToExitPressedOnce = false;
                }, 2000);
            }
            catch (Exception ex)
            {
                // On any failure the error is reported and the flag reset, and the default back
                // behaviour still runs.
                ContainerLocator.Container.Resolve<IAnalyticsLogger>().LogException(ex);
                _backToExitPressedOnce = false;
                base.OnBackPressed();
            }
        }

        /// <summary>
        /// Returns true when there is no current page or its view model does not implement
        /// IConfirmNavigationAsync. Otherwise it returns Prism's CanNavigateAsync answer, evaluated
        /// on the main thread with the navigation mode set to Back.
        /// </summary>
        private async Task<bool> PrismAllowBackNavigation()
        {
            // The parameters carry NavigationMode.Back so the view model can tell that this is a
            // back request.
            INavigationParametersInternal internalParams = new NavigationParameters();

            if (!internalParams.ContainsKey(KnownNavigationParameters.NavigationMode))
                internalParams.Add(KnownNavigationParameters.NavigationMode, NavigationMode.Back);

            Page current = PrismHelpers.GetCurrentPage(Microsoft.Maui.Controls.Application.Current?.MainPage);
            if (Equals(current, null))
                return true;

            if (current.BindingContext is IConfirmNavigationAsync confirmAsync)
                return await MainThread.InvokeOnMainThreadAsync(() => Prism.Common.MvvmHelpers.CanNavigateAsync(current, (INavigationParameters)internalParams));

            return true;
        }
        #endregion
    }
}
