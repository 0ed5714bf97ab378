/*
 * Hosts the Xamarin.Forms app on Android. It starts the native libraries, Forms and the Prism app,
 * then sets up Firebase push notifications and resolves an idle-session service from the Prism
 * container. Back presses pass through a chain: an open popup swallows the key, modal and
 * navigation stacks first ask the current view model through Prism's confirmation interfaces, and
 * at the root a second press within two seconds exits. Firebase is set up only when Play Services
 * and internet access are present, and the resulting token arrives in OnSuccess and is saved
 * through the shared push service. Several members resolve services from the container on
 * Application.Current, so they rely on LoadApplication having run in OnCreate.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using BadgerNotes.Droid.Models.PushNotifications;
using BadgerNotes.Models.Entities;
using BadgerNotes.Services.Interfaces;
using Xamarin.Essentials.Interfaces;
using Firebase;
using Firebase.Messaging;
using Microsoft.AppCenter.Crashes;
using Prism.DryIoc;
using Prism.Ioc;
using Rg.Plugins.Popup.Services;
using System;
using System.Linq;
using System.Threading.Tasks;
using Android;
using Java.Lang;
using Prism.Common;
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Connectivity = Xamarin.Essentials.Connectivity;

namespace BadgerNotes.Droid
{
	/// <summary>
	/// SingleTop reuses the running instance when it is already on top, and the listed
	/// configuration changes are handled without recreating the activity.
	/// </summary>
	[Activity(Icon = "@mipmap/ic_launcher", Theme = "@style/MainTheme"
						, MainLauncher = false, LaunchMode = LaunchMode.SingleTop
						, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize)]
	public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity, Android.Gms.Tasks.IOnSuccessListener
	{
		/// <summary>
		/// Set when the user taps Install in the Play Services dialog, so later calls in this
		/// instance skip the prompt.
		/// </summary>
		private bool _googleServicesInstallationRequested;
		/// <summary>
		/// Set once InitialiseFirebase has applied options or found an existing Firebase app; it
		/// guards against repeat setup and gates cancelling the notification balloon.
		/// </summary>
		private bool _firebaseInitialised;
		/// <summary>
		/// True only during the two seconds after a root-level back press that showed the exit
		/// toast.
		/// </summary>
		private bool _backToExitPressedOnce;
		/// <summary>
		/// Assigned at the end of OnCreate and used on every user interaction.
		/// </summary>
		private IIdleActivityService _idleActivityService;
		/// <summary>
		/// Id of the notification that is cancelled once Firebase setup is complete.
		/// </summary>
		public static int NOTIFICATION_ID = 100;


		public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
		{
			// Forwarding to Xamarin.Essentials lets its pending permission requests complete their
			// awaited tasks.
			Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
			base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
		}

		public override void OnUserInteraction()
		{
			base.OnUserInteraction();

			// Each touch, key or trackball event pushes back the idle timeout.
			_idleActivityService.ExtendSession();
		}

		/// <summary>
		/// Declared async void so it can await view-model confirmation; any exception is tracked
		/// and the default back behaviour still runs, so the key never becomes dead.
		/// </summary>
		public override async void OnBackPressed()
		{
			try
			{
				// handle popups
				if (PopupNavigation.Instance.PopupStack.Any())
				{
					// The press is ignored while any popup is on the stack, so the popup stays
					// open.
					return;
				}
				// if the app is invalid, just call back pressed to close the app
				if (Xamarin.Forms.Application.Current.MainPage == null)
				{
					// Without a main page there is nothing to navigate, so the default behaviour
					// finishes the activity.
					base.OnBackPressed();
					return;
				}
				// handle modal pages
				if (Xamarin.Forms.Application.Current.MainPage.Navigation.ModalStack.Count > 0)
				{
					// A false answer from the view model cancels the press and leaves the modal
					// open.
					var result = await PrismAllowBackNavigation();

					if (!result)
					{
						return;
					}

					// The press reaches the base activity only after the view model has agreed.
					base.OnBackPressed();
					return;
				}
				// handle Xamarin Navigation backpress
				if (Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack.Count > 0)
				{
					var result = await PrismAllowBackNavigation();

					if (!result)
					{
						return;
					}

					base.OnBackPressed();
					return;
				}
				// lastly what others didn't do
				// handle the pop if already deeper within navigation, but not at lowest point (-tabs pages; && they are also in the navstack && no modals)
				if (Xamarin.Forms.Application.Current.MainPage is MasterDetailPage mainPage)
				{
					// The matching shape is a master-detail page whose detail navigation page
					// shows a tabbed page with a navigation page as the current tab. When the
					// detail stack is deeper than one, the view model is asked, and an approval
					// falls through to the exit logic below.
					if (mainPage.Detail is NavigationPage navigationPage)
					{
						if (navigationPage.CurrentPage is TabbedPage tabbedPage)
						{
							if (tabbedPage.CurrentPage is NavigationPage currentPage)
							{
								if (navigationPage.Navigation.NavigationStack.Count > 1)
								{
									var result = await PrismAllowBackNavigation();

									if (!result)
									{
										return;
									}
								}
							}
						}
					}
				}

				// Second press inside the window exits.
				if (_backToExitPressedOnce)
				{
					base.OnBackPressed();
					return;
				}

				this._backToExitPressedOnce = true;
				Android.Widget.Toast.MakeText(this, "Tap again to exit", Android.Widget.ToastLength.Short)?.Show();

				// The flag resets after 2000 ms, e.g. presses at 0 s and 1.5 s exit, but presses
				// at 0 s and 2.5 s both just show the toast.
				new Android.OS.Handler().PostDelayed(() => { _backToExitPressedOnce = false; }, 2000);
			}
			catch (System.Exception ex)
			{
				Crashes.TrackError(ex);
				// The flag is cleared so the next press starts the two-press cycle afresh.
				this._backToExitPressedOnce = false;
				base.OnBackPressed();
			}
		}

		/// <summary>
		/// Called by the Firebase token task registered in InitialiseAndroidPushNotifications; the
		/// result's string form is the registration token, and failures are logged rather than
		/// thrown.
		/// </summary>
		public void OnSuccess(Java.Lang.Object result)
		{
			try
			{
				var firebaseToken = result.ToString();
				PrismApplication currentApp = (PrismApplication)Xamarin.Forms.Application.Current;
				IContainerProvider containerProvider = currentApp.Container;

				ISharedPushNotificationService pushService = containerProvider.Resolve<ISharedPushNotificationService>(); //Service is shared between iOS and Android
				pushService.SaveToken(firebaseToken);
			}
			catch (System.Exception ex)
			{
				LogException("Failed to save firebase token.", ex);
			}
		}

		protected override void OnCreate(Bundle savedInstanceState)
		{
			// Both layouts must be set before base.OnCreate so Forms uses them for tabs and
			// toolbar.
			TabLayoutResource = Resource.Layout.Tabbar;
			ToolbarResource = Resource.Layout.Toolbar;

			base.OnCreate(savedInstanceState);
			// SQLite native providers are registered before the app loads so data services can
			// open databases.
			SQLitePCL.lib.embedded.Init();
			SQLitePCL.Batteries_V2.Init();
			Rg.Plugins.Popup.Popup.Init(this);
			Xamarin.Essentials.Platform.Init(this, savedInstanceState);
			global::Xamarin.Forms.Forms.Init(this, savedInstanceState);
			// After this call Application.Current is the Prism app whose container every later
			// Resolve in this class uses.
			base.LoadApplication(new App(new AndroidInitializer()));
			Xamarin.Forms.Application.Current?.On<Xamarin.Forms.PlatformConfiguration.Android>()
				.UseWindowSoftInputModeAdjust(WindowSoftInputModeAdjust.Resize); // resize the screen when keyboard viewing

			///We wait for the app to finish running before configuring/resolving push notification services
			InitialiseAndroidPushNotifications();
			// Resolved only after LoadApplication, because the container does not exist before it.
			PrismApplication currentApp = (PrismApplication)Xamarin.Forms.Application.Current;
			IContainerProvider containerProvider = currentApp.Container;
			_idleActivityService = containerProvider.Resolve<IIdleActivityService>();
		}

		/// <summary>
		/// Applies Prism's confirmation step to hardware back presses, returning true when there is
		/// no current page or its view model implements neither confirmation interface. The
		/// parameters carry NavigationMode.Back so the view model can tell this is a back
		/// navigation.
		/// </summary>
		private async Task<bool> PrismAllowBackNavigation()
		{
			INavigationParametersInternal internalParams = new NavigationParameters();
			if (!internalParams.ContainsKey(KnownNavigationParameters.NavigationMode))
			{
				internalParams.Add(KnownNavigationParameters.NavigationMode, NavigationMode.Back);
			}

			// Walks into the main page to find the page the user is looking at.
			var currentPage = PageUtilities.GetCurrentPage(Xamarin.Forms.Application.Current.MainPage);

			if (object.Equals(currentPage, null))
			{
				return true;
			}

			// Navigation can be confirmed asyncronously if the ViewModel implements IConfirmNavigationAsync
			if (currentPage.BindingContext is IConfirmNavigationAsync)
			{
				// The async check is run on the main thread and awaited, so its answer is returned
				// directly.
				var goBack = await Xamarin.Essentials.MainThread.InvokeOnMainThreadAsync(async () =>
				{
					var ok = await PageUtilities.CanNavigateAsync(currentPage, (NavigationParameters)internalParams);
					return ok;
				});

				return goBack;
			}

			// Navigation can be confirmed syncronously if the ViewModel implements IConfirmNavigation
			if (currentPage.BindingContext is IConfirmNavigation)
			{
				var goBack = false;

				// When called on the main thread, as from OnBackPressed, Xamarin.Essentials runs
				// the action at once, so goBack holds the view model's answer by the return below.
				Xamarin.Essentials.MainThread.BeginInvokeOnMainThread(() =>
				{
					goBack = PageUtilities.CanNavigate(currentPage, (NavigationParameters)internalParams);
				});

				return goBack;
			}

			// if we pass both if statements above, return true.
			return true;
		}

		/// <summary>
		/// Called from OnCreate. With Play Services and internet it sets up Firebase and requests a
		/// token that arrives in OnSuccess; without internet nothing happens; without Play Services
		/// it offers an install dialog unless the user already chose Install.
		/// </summary>
		private void InitialiseAndroidPushNotifications()
		{
			try
			{
				if (IsPlayServicesAvailable())
				{
					PrismApplication currentApp = (PrismApplication)Xamarin.Forms.Application.Current;
					IContainerProvider containerProvider = currentApp.Container;
					IConnectivity connectivity = containerProvider.Resolve<IConnectivity>();
					if (connectivity.NetworkAccess == Xamarin.Essentials.NetworkAccess.Internet)
					{
						InitialiseFirebase();
						// Passing this registers the activity's OnSuccess as the listener for the
						// token.
						Firebase.Messaging.FirebaseMessaging.Instance.GetToken().AddOnSuccessListener(this);
					}
				}
				else if (!_googleServicesInstallationRequested)
				{
					//If Google Play Services are not installed on the device, prompt the user with a confirmation to install

					var builder = new Android.App.AlertDialog.Builder(this);
					// The dialog has only an Install button; closing it any other way leaves the
					// flag false.
					var alert = builder.Create();
					alert.SetTitle("Information");
					alert.SetMessage("Google Play Services is required by your device in order to receive push notifications. \n\nWould you like to install this now?");

					alert.SetButton("Install", (_, args) =>
					{
						// Setting this to true ensures that main activity doesn't keep opening new prompts every time the app comes into the foreground
						_googleServicesInstallationRequested = true;
						Android.Content.Intent intent = new Android.Content.Intent(
							Android.Content.Intent.ActionView,
							Android.Net.Uri.Parse("http://play.google.com/store/apps/details?id=com.google.android.gms"));
						StartActivity(intent);
					});

					alert.Show();
				}

				if (_firebaseInitialised)
				{
					//Push notification setup is complete, remove any in app notification balloon that might have been shown if app was opened by tapping the notification
					Android.App.NotificationManager manager = Android.App.NotificationManager.FromContext(this);
					manager.Cancel(NOTIFICATION_ID);
				}
			}
			catch (System.Exception ex)
			{
				//Log this exception anyhow. This is important in tracking push notifications down the line and also managing their functioning across platforms
				LogException("Push Notifications - An error has occurred whilst setting up the Firebase app instance", ex);
			}
		}

		private bool IsPlayServicesAvailable()
		{
			// Any result other than Success, such as missing, disabled or outdated services,
			// counts as unavailable.
			int resultCode = Android.Gms.Common.GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(this);
			if (resultCode != Android.Gms.Common.ConnectionResult.Success)
			{
				return false;
			}
			else
			{
				return true;
			}
		}

		/// <summary>
		/// Being async void, the caller does not wait for it and requests the token straight after
		/// the call; its exceptions are caught and logged here. The push configuration is chosen
		/// from the build environment name.
		/// </summary>
		private async void InitialiseFirebase()
		{
			try
			{
				if (!_firebaseInitialised)
				{
					PrismApplication currentApp = (PrismApplication)Xamarin.Forms.Application.Current;
					IContainerProvider containerProvider = currentApp.Container;
					IAppInstanceService appInstanceService = containerProvider.Resolve<IAppInstanceService>();

					var environment = await appInstanceService.GetEnvironmentFromBuildConfigAsync();
					PushConfiguration pushConfiguration;
					// StartsWith is case-sensitive while the checks below upper-case the name:
					// "NZ_LIVE" gives "PUSH_LIVE_NZ", "UK_UAT" gives "PUSH_TEST_UK", "nz_live"
					// gives "PUSH_LIVE_UK", and any name without LIVE, TEST or UAT gives
					// "PUSH_DEV".
					var country = environment.StartsWith("NZ") ? "NZ" : "UK";

					if (environment.ToUpper().Contains("LIVE"))
					{
						pushConfiguration = PushConfigurationsHandler.Instance.GetConfiguration("PUSH_LIVE_" + country);
					}
					else if (environment.ToUpper().Contains("TEST") || environment.ToUpper().Contains("UAT"))
					{
						pushConfiguration = PushConfigurationsHandler.Instance.GetConfiguration("PUSH_TEST_" + country);
					}
					else
					{
						pushConfiguration = PushConfigurationsHandler.Instance.GetConfiguration("PUSH_DEV");
					}

					var firebaseOptions = new FirebaseOptions.Builder()
						.SetApiKey(pushConfiguration.APIKey)
						.SetProjectId(pushConfiguration.ProjectId)
						.SetGcmSenderId(pushConfiguration.DefaultSenderId)
						.SetApplicationId(pushConfiguration.ApplicationId)
						.SetStorageBucket(pushConfiguration.StorageBucket);

					// Skipped when any Firebase app already exists for this context; the flag is
					// still set, so later calls do nothing.
					if (FirebaseApp.GetApps(this).ToList().Count == 0)///Another instance of an app
					{
						FirebaseApp.InitializeApp(this, firebaseOptions.Build());
					}
					_firebaseInitialised = true;
				}
			}
			catch (System.Exception ex)
			{
				LogException("Failed to initialise firebase.", ex);
			}
		}

		/// <summary>
		/// Best effort: failures while resolving or calling the log service are swallowed, and
		/// LogExceptionAsync is not awaited, so its asynchronous errors are not seen here.
		/// </summary>
		private void LogException(string message, System.Exception ex)
		{
			try
			{
				PrismApplication currentApp = (PrismApplication)Xamarin.Forms.Application.Current;
				IContainerProvider containerProvider = currentApp.Container;
				ILogService logService = containerProvider.Resolve<ILogService>();
				logService.LogExceptionAsync(message, ex);
			}
			catch (System.Exception)
			{
			}
		}
	}

	/// <summary>
	/// The launcher entry point; NoHistory keeps it off the back stack once it is left.
	/// </summary>
	[Activity(Theme = "@style/MainTheme.Splash", MainLauncher = true, NoHistory = true)]
	public class SplashActivity : AndroidX.AppCompat.App.AppCompatActivity
	{
		public override void OnCreate(Bundle savedInstanceState, PersistableBundle persistentState)
		{
			base.OnCreate(savedInstanceState, persistentState);
		}

		/// <summary>
		/// Back is ignored while the splash screen shows.
		/// </summary>
		public override void OnBackPressed() { }

		protected override void OnResume()
		{
			base.OnResume();
			// Every resume starts MainActivity and then finishes the splash, with the splash theme
			// showing until then.
			StartActivity(new Android.Content.Intent(global::Android.App.Application.Context, typeof(MainActivity)));
			Finish();
		}
	}
}
