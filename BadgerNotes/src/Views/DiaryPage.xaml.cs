/*
 * Code-behind for a .NET MAUI page whose layout is defined in its paired XAML markup.
 */
namespace BadgerNotes.Views;
using System.Runtime.CompilerServices;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Compatibility;
using Microsoft.Maui.Controls.Xaml;
using Priderel.Shared.Mobile.Framework.CustomControls;
using global::BadgerNotes.ViewModels;
using global::BadgerNotes.Resources.Strings;
using global::Syncfusion.Maui.Buttons;

public partial class DiaryPage : ContentPage
{
	public DiaryPage()
	{
		// Loads the XAML markup; controls named there stay null until this call runs.
		InitializeComponent();
	}
}
