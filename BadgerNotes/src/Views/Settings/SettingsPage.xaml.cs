namespace BadgerNotes.Views.Settings;

/// <summary>
/// Used for displaying current Badgernote app settings
/// </summary>
public partial class SettingsPage : ContentPage
{
    /// <summary>
    /// Constructor, cheap part of View Loading
    /// </summary>
    public SettingsPage()
    {
        // Builds the XAML layout; this constructor never sets the BindingContext.
        InitializeComponent();
    }
}
