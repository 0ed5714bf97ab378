/*
 * Keeps the status bar at the LaunchPrimary resource color while the welcome page is shown,
 * reapplying it on navigation, appearance and each size allocation, and restores
 * NavigationBarBackgroundColor when the page disappears; on appearing it also slides LayoutGrid to
 * its resting position while fading it in.
 */
using Priderel.Shared.Mobile.Framework.Helpers;
using BadgerNotes.Helpers;
using BadgerNotes.ViewModels.Auth;
using CommunityToolkit.Maui.Core.Platform;

namespace BadgerNotes.Views.Auth;

public partial class WelcomePage : ContentPage
{
	private readonly IStatusBarHelper _statusBarHelper;

	/// <summary>
	/// Constructor
	/// </summary>
	/// <param name="statusBarHelper"></param>
    public WelcomePage(IStatusBarHelper statusBarHelper)
	{
		InitializeComponent();

		_statusBarHelper = statusBarHelper;
	}

    protected override void OnNavigatedTo(NavigatedToEventArgs args)
    {
        base.OnNavigatedTo(args);

        //Set the status bar color
        StatusBar.SetColor(ResourceHelper.GetNamedResourceColor("LaunchPrimary"));
    }

    protected override async void OnAppearing() 
	{
		StatusBar.SetColor(ResourceHelper.GetNamedResourceColor("LaunchPrimary"));

		// Slide duration in milliseconds: 1200 on Android, 600 elsewhere; the fade runs 500 ms
		// alongside it.
		var extraTime = DeviceInfo.Platform == DevicePlatform.Android ? 1200 : 600;
        var taskTranslateTo = LayoutGrid.TranslateTo(0, 0, (uint)extraTime, Easing.SinIn);
        var taskFadeTo = LayoutGrid.FadeTo(1.0, 500, Easing.SinInOut);
        // Both animations run together, so base.OnAppearing is reached only after the longer one
        // ends, about 1.2 s on Android.
        await Task.WhenAll(taskTranslateTo, taskFadeTo);

		base.OnAppearing();
    }

    protected override void OnSizeAllocated(double width, double height)
    {
        base.OnSizeAllocated(width, height);

        //Set the status bar
        StatusBar.SetColor(ResourceHelper.GetNamedResourceColor("LaunchPrimary"));
    }

    /// <summary>
    /// Set status bar color to previous
    /// </summary>
    protected override void OnDisappearing()
    {
        base.OnDisappearing();

        //Reset the status bar to the theme color
        StatusBar.SetColor(ResourceHelper.GetNamedResourceColor("NavigationBarBackgroundColor"));
    }
}
