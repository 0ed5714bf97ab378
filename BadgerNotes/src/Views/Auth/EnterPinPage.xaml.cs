/*
 * Page code that forwards its appearing event to the EnterPin element and sets the status bar
 * color from a named app resource.
 */
using BadgerNotes.Helpers;
using CommunityToolkit.Maui.Core.Platform;

namespace BadgerNotes.Views.Auth;

public partial class EnterPinPage : ContentPage
{
    public EnterPinPage() => InitializeComponent();

    protected override void OnAppearing()
    {
        base.OnAppearing();

        EnterPin.OnAppearing();
    }

    protected override void OnSizeAllocated(double width, double height)
    {
        base.OnSizeAllocated(width, height);

        // This runs on every size allocation, so the color is applied again after each layout
        // change.
        StatusBar.SetColor(ResourceHelper.GetNamedResourceColor("NavigationBarBackgroundColor"));
    }
}
