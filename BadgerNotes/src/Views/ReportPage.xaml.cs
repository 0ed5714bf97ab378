/*
 * Hosts a web view report, keeping the page's view model from appearing until Destroy, and turns
 * web view links containing a marker into view model calls, cancelling the navigation and passing
 * the GUID found in the URL.
 */
using System;
using BadgerNotes.ViewModels.Reports;
using Microsoft.Maui.Controls;
using Prism.Navigation;

namespace BadgerNotes.Views;

public partial class ReportPage : ContentPage, IDestructible
{
	private ReportPageViewModel _vm;

	public ReportPage()
	{
		InitializeComponent();
	}

	public void Destroy()
	{
		this._vm = null;
	}
	protected override void OnAppearing()
	{
		base.OnAppearing();
		this._vm = BindingContext as ReportPageViewModel;
	}

	private async void WebView_Navigating(object sender, WebNavigatingEventArgs e)
	{
		if (e.Url.Contains("csharp.gridviewopenrow"))
		{
			e.Cancel = true;
			// The GUID is the text after the first "rowid", with trailing slashes trimmed;
			// Guid.Parse throws if that text is not a GUID.
			var rowId = Guid.Parse(e.Url.Split(new string[] { "rowid" }, StringSplitOptions.RemoveEmptyEntries)[1].TrimEnd('/'));
			await _vm.ShowGridViewRowDetailsAsync(rowId);
		}
		else if (e.Url.Contains("csharp.openglossary"))
        {
			e.Cancel = true;
			var knibbletId = Guid.Parse(e.Url.Split(new string[] { "knibbletid" }, StringSplitOptions.RemoveEmptyEntries)[1].TrimEnd('/'));
			await _vm.OpenGlossaryAsync(knibbletId);
		}
	}
}
