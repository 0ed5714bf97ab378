/*
 * Code-behind for a settings page that only loads its XAML layout.
 */
using BadgerNotes.ViewModels.Settings;
using System.Diagnostics.CodeAnalysis;

namespace BadgerNotes.Views.Settings;

public partial class SettingsColorPage : ContentPage
{
	public SettingsColorPage()
	{
		InitializeComponent();
	}
}
