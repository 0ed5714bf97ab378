/*
 * Page code that only builds its markup-defined layout when constructed.
 */
using BadgerNotes.Resources.Strings;
using BadgerNotes.ViewModels;
using BadgerNotes.ViewModels.Settings;
using Priderel.Shared.Mobile.Framework;
using Prism;

namespace BadgerNotes.Views.Settings;

public partial class NotificationModifyPage : ContentPage
{
	public NotificationModifyPage()
	{
		// Creates the controls declared in the page's XAML; otherwise the page stays empty.
		this.InitializeComponent();
	}
}
