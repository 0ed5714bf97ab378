/*
 * Bindable properties feed a header, a list of rows and an empty-state label from the page's view
 * model. A tapped row's binding context is the item handed on to SelectCommand.
 */
using System.Collections.Generic;
using System.Windows.Input;
using BadgerNotes.Models.Shared;

namespace BadgerNotes.CustomControls;

/// <summary>
/// A titled group of tappable rows (settings, invites, people with access). A tapped row's item
/// is handed to SelectCommand; the empty label shows only while ShowEmptyLabel is set.
/// </summary>
public partial class SettingsGroupView : ContentView
{
	public static readonly BindableProperty HeaderProperty =
		BindableProperty.Create(nameof(Header), typeof(string), typeof(SettingsGroupView), null, BindingMode.OneWay);
	public string Header
	{
		get => (string)GetValue(HeaderProperty);
		set => SetValue(HeaderProperty, value);
	}

	public static readonly BindableProperty ItemsProperty =
		BindableProperty.Create(nameof(Items), typeof(List<GenericListViewItem>), typeof(SettingsGroupView), null, BindingMode.OneWay);
	public List<GenericListViewItem> Items
	{
		get => (List<GenericListViewItem>)GetValue(ItemsProperty);
		set => SetValue(ItemsProperty, value);
	}

	public static readonly BindableProperty SelectCommandProperty =
		BindableProperty.Create(nameof(SelectCommand), typeof(ICommand), typeof(SettingsGroupView), null, BindingMode.OneWay);
	public ICommand SelectCommand
	{
		get => (ICommand)GetValue(SelectCommandProperty);
		set => SetValue(SelectCommandProperty, value);
	}

	public static readonly BindableProperty EmptyLabelTextProperty =
		BindableProperty.Create(nameof(EmptyLabelText), typeof(string), typeof(SettingsGroupView), null, BindingMode.OneWay);
	public string EmptyLabelText
	{
		get => (string)GetValue(EmptyLabelTextProperty);
		set => SetValue(EmptyLabelTextProperty, value);
	}

	/// <summary>
	/// Set by the caller; nothing here works it out from Items being empty.
	/// </summary>
	public static readonly BindableProperty ShowEmptyLabelProperty =
		BindableProperty.Create(nameof(ShowEmptyLabel), typeof(bool), typeof(SettingsGroupView), false, BindingMode.OneWay);
	public bool ShowEmptyLabel
	{
		get => (bool)GetValue(ShowEmptyLabelProperty);
		set => SetValue(ShowEmptyLabelProperty, value);
	}

	public SettingsGroupView()
	{
		InitializeComponent();
	}

	/// <summary>
	/// The sender is the tapped row, whose binding context is the item it shows.
	/// </summary>
	private void Item_OnTapped(object sender, TappedEventArgs e)
	{
		// A sender that is not a BindableObject gives a null item, which is still offered to the
		// command.
		var item = (sender as BindableObject)?.BindingContext;
		// A null command makes the comparison false, so nothing runs; the command also decides
		// through CanExecute whether this item may be opened.
		if (SelectCommand?.CanExecute(item) == true)
			SelectCommand.Execute(item);
	}
}
