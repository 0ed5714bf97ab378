/*
 * When the app resumes, it marks itself as in the foreground and then either consumes a one-time
 * "OutofProcessActivity" flag or runs its resume checks. When online, it first checks for a forced
 * upgrade and may navigate to the upgrade page and stop. Otherwise it shows the PIN lock screen
 * once the time since the last sleep exceeds the timeout.
 */
using BadgerNotes.Models;
using BadgerNotes.Services.Core.Interfaces;
using Priderel.Shared.Mobile.Framework.EventTracker.Enums;
using Prism.Ioc;
using Prism.Navigation;

namespace BadgerNotes;

public partial class App
{
	public App()
	{
		InitializeComponent();
	}

    protected override async void OnResume()
    {
        // Set IsInBackground to false here
        var preference = Prism.Ioc.ContainerLocator.Container.Resolve<IPreferences>();
        preference.Set("IsInBackground", false);

        // The flag is cleared so only one resume is skipped; this branch also skips base.OnResume.
        if (preference.Get("OutofProcessActivity", false))
        {
            preference.Set("OutofProcessActivity", false);
        }
        else
        {
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                try
                {
                    var forceUpgrade = await Prism.Ioc.ContainerLocator.Container.Resolve<IAppInstanceService>().ForceUpgradeRequired();
                    if (forceUpgrade)
                    {
                        // Avoids navigating to the upgrade page again when it is already showing;
                        // the return skips the PIN check.
                        if (!preference.Get("IsOnAppUpgradePage", false))
                        {
                            await Prism.Ioc.ContainerLocator.Container.Resolve<INavigationService>().NavigateAsync("/UpgradeAppPage", new NavigationParameters { { "animated", false } });
                        }
                        return;
                    }
                }
                catch (Exception e)
                {
                    // A failed upgrade check is only logged, and the PIN check still runs.
                    await Prism.Ioc.ContainerLocator.Container.Resolve<ILogService>().LogExceptionAsync(AnalyticsEventType.Other.ToString(), e).ConfigureAwait(false);
                }
            }

            if(TimeElapsedSinceSleep() > SettingsKeys.PinTimeoutInSeconds)
            {
                await MauiProgram.ShowPinEntryLockScreenAsync();
            }

            base.OnResume();
        }
    }

    private double TimeElapsedSinceSleep()
    {
        var prefs = Prism.Ioc.ContainerLocator.Container.Resolve<IPreferences>();
        // With no stored "LastSleep", the default is now, so the elapsed time is about zero and no
        // lock screen appears.
        DateTime lastSleep = prefs.Get("LastSleep", DateTime.Now);
        return (DateTime.Now - lastSleep).TotalSeconds;
    }
}
