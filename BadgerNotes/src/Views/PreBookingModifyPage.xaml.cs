namespace BadgerNotes.Views;

/// <summary>
/// The pre-booking questionnaire: the mother's registration details as an editable form.
/// </summary>
public partial class PreBookingModifyPage : ContentPage
{
    public PreBookingModifyPage()
    {
        // Builds the XAML tree; bindings resolve once a BindingContext is set.
        InitializeComponent();
    }
}
