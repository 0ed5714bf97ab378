/*
 * MAUI page code-behind whose constructor only builds the controls declared in its XAML.
 */
using System.CodeDom.Compiler;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Controls;
using Syncfusion.Maui.ListView;

namespace BadgerNotes.Views;


public partial class AddUrinalysisAndBPRecordingPage : ContentPage
{
	public AddUrinalysisAndBPRecordingPage()
	{
		// Loads the XAML layout; named elements stay null until this runs.
		InitializeComponent();
	}
}
