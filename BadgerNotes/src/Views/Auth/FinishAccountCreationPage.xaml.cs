using LocalizationResourceManager.Maui;

namespace BadgerNotes.Views.Auth;

/// <summary>
/// Finish account creation page XAML.
/// </summary>
public partial class FinishAccountCreationPage : ContentPage
{
    /// <summary>
    /// Initializes a new instance of the <see cref="FinishAccountCreationPage"/> class.
    /// </summary>
    public FinishAccountCreationPage()
    {
        // Cancel and create commands bind to a BindingContext this page never sets.
        InitializeComponent();
    }
}
