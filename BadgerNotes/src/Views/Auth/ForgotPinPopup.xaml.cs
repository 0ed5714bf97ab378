/*
 * Mopups popup page with no logic of its own; its constructor only builds the XAML-defined layout.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Mopups.Pages;
using Mopups.Services;
using Prism.Events;
using Prism.Navigation;

namespace BadgerNotes.Views.Auth;

public partial class ForgotPinPopup : PopupPage
{
	public ForgotPinPopup()
	{
		InitializeComponent();
	}
}
