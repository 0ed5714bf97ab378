/*
 * Builds the flyout shell once the XAML is loaded, applies theme colours, and hosts a SecurePage
 * inside a NavigationPage as the detail pane, with begin and end log entries around the work.
 */
using BadgerNotes.Data.Services.Preferences;
using BadgerNotes.Managers.UserManager;
using BadgerNotes.Resources.Theme;
using BadgerNotes.ViewModels.Base;
using Priderel.Shared.Mobile.Framework.CustomControls.FlyoutView;
using Priderel.Shared.Mobile.Framework.Helpers;
using Syncfusion.Maui.Core.Extensions;


namespace BadgerNotes.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class AppFlyoutPage : FlyoutPage
{

    public AppFlyoutPage()
    {
        Logger.Instance.LogMethodBegin(GetType(), nameof(AppFlyoutPage));

        // Runs first so that the background and detail set below replace any values the XAML
        // assigned.
        InitializeComponent();
        BackgroundColor = ThemeStyle.THEME_PAGE_BACKGROUND_COLOUR;
        Detail = new NavigationPage(new SecurePage())
        {
            BarBackgroundColor = ThemeStyle.THEME_FLYOUT_HEADER_COLOUR
        };

        Logger.Instance.LogMethodEnd(GetType(), nameof(AppFlyoutPage));

    }

}
