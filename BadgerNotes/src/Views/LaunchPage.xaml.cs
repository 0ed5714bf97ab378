/*
 * Hides the status bar while this launch page is on screen and shows it again once the page goes
 * away, resolving the helper from the Prism container on each call.
 */
using System;

using Priderel.Shared.Mobile.Framework.Helpers;

using Microsoft.Maui.Controls;

using Prism.Ioc;

namespace BadgerNotes.Views;

public partial class LaunchPage : ContentPage
{
    public LaunchPage()
    {
        InitializeComponent();
    }

    protected override void OnAppearing()
    {
        ContainerLocator.Container.Resolve<IStatusBarHelper>().HideStatusBar();
        base.OnAppearing();
    }

    protected override void OnDisappearing()
    {
        // Undoes the hide done in OnAppearing, so the pages shown after this one keep the status
        // bar visible.
        ContainerLocator.Container.Resolve<IStatusBarHelper>().ShowStatusBar();
        base.OnDisappearing();
    }

    private void ContentPage_Loaded(object sender, EventArgs e)
    {
    }

    private void ContentPage_Unloaded(object sender, EventArgs e)
    {
    }
}
