/*
 * Code-behind for a MAUI page whose constructor only loads its XAML layout.
 */
using CommunityToolkit.Maui.Behaviors;
using LocalizationResourceManager.Maui;
using Microsoft.Maui.Platform;
namespace BadgerNotes.Views.Auth;

public partial class ForgotPinPage : ContentPage
{
	public ForgotPinPage()
	{
		InitializeComponent();
	}
}
