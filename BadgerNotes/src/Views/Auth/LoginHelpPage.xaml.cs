/*
 * Help page that sets the status bar to the named NavigationBarBackgroundColor resource whenever
 * its size is allocated.
 */
using BadgerNotes.Helpers;

namespace BadgerNotes.Views.Auth;

public partial class LoginHelpPage : ContentPage
{
    public LoginHelpPage()
    {
        InitializeComponent();
    }

    protected override void OnSizeAllocated(double width, double height)
    {
        base.OnSizeAllocated(width, height);

        // Runs on every size allocation, so the color is applied again after each layout change.
        CommunityToolkit.Maui.Core.Platform.StatusBar.SetColor(ResourceHelper.GetNamedResourceColor("NavigationBarBackgroundColor"));
    }
}
