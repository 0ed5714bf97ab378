/*
 * Code-behind for a MAUI content page whose layout comes from XAML.
 */
namespace BadgerNotes.Views;

public partial class AppointmentDetailPage : ContentPage
{
    private AppointmentDetailPage RootPage;

    public AppointmentDetailPage()
    {
        // Builds the XAML-declared controls, so it must run before code touches them.
        InitializeComponent();
    }
}
