/*
 * A content page whose only behavior is loading its XAML layout.
 */
namespace BadgerNotes.Views;

public partial class NoSelectedCareRecordPage : ContentPage
{
	public NoSelectedCareRecordPage()
	{
		InitializeComponent();
	}
}
