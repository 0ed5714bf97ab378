/*
 * Code-behind whose constructor builds the reports page from its XAML markup.
 */
using CommunityToolkit.Maui.Primitives;
using ReferenceLibraryXPlatform.Models;

namespace BadgerNotes.Views;

public partial class ReportsPage : ContentPage
{
	public ReportsPage()
	{
		InitializeComponent();
	}
}
