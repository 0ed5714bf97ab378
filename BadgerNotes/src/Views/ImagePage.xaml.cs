/*
 * A MAUI page whose constructor only builds the layout declared in its XAML markup.
 */
using Microsoft.Maui.Controls;

namespace BadgerNotes.Views;

public partial class ImagePage : ContentPage
{
	public ImagePage()
	{
		InitializeComponent();
	}
}
