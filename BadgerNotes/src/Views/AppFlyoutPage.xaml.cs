using BadgerNotes.Helpers;
using BadgerNotes.ViewModels;

namespace BadgerNotes.Views;

/// <summary>
/// AppFlyoutPage hosts the application's flyout navigation.
/// It manages the flyout menu and its behavior, including refreshing data when needed.
/// </summary>
public partial class AppFlyoutPage : FlyoutPage
{
    /// <summary>
    /// Needed so the XAML-defined flyout and detail are built.
    /// </summary>
    public AppFlyoutPage()
    {
        InitializeComponent();
        BindableLayout.SetItemTemplate(CareRecordsLayout, new DataTemplate(CreateCareRecordItem));
    }

    /// <summary>
    /// Called when the page appears. Checks if the data needs to be refreshed
    /// and reloads the care record if required.
    /// </summary>
    protected override async void OnAppearing()
    {
        base.OnAppearing();
        // RequireRefresh is static, so the flag is shared by every instance; it is cleared only
        // after the load completes, so a load that throws leaves it set and the next appearance
        // retries.
        if (AppFlyoutPageViewModel.RequireRefresh)
        {
            // Display the flyout page
            IsPresented = true;

            // Load the care record data
            await (BindingContext as AppFlyoutPageViewModel).LoadCareRecordAsync();

            // Reset the refresh flag
            AppFlyoutPageViewModel.RequireRefresh = false;
        }
    }

    /// <summary>
    /// Called when the page size changes. Adjusts the status bar color
    /// based on the named resource color.
    /// </summary>
    /// <param name="width">The new width of the page.</param>
    /// <param name="height">The new height of the page.</param>
    protected override void OnSizeAllocated(double width, double height)
    {
        base.OnSizeAllocated(width, height);
        // Runs on every resize, so the status bar colour is reapplied after rotation or window
        // changes; the colour comes from the named application resource.
        CommunityToolkit.Maui.Core.Platform.StatusBar.SetColor(Helpers.ResourceHelper.GetNamedResourceColor("NavigationBarBackgroundColor"));
    }
}
