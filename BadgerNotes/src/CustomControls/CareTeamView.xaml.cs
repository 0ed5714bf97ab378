using System.Collections.Generic;
using BadgerNotes.Models.Shared;

namespace BadgerNotes.CustomControls;

/// <summary>
/// One section of the care team (consultant, midwife, team): its header, then each person's
/// photo, name and biography.
/// </summary>
public partial class CareTeamView : ContentView
{
	public static readonly BindableProperty HeaderProperty =
		BindableProperty.Create(nameof(Header), typeof(string), typeof(CareTeamView), null, BindingMode.OneWay);
	public string Header
	{
		get => (string)GetValue(HeaderProperty);
		set => SetValue(HeaderProperty, value);
	}

	public static readonly BindableProperty ItemsProperty =
		BindableProperty.Create(nameof(Items), typeof(List<GenericListViewItem>), typeof(CareTeamView), null, BindingMode.OneWay);
	public List<GenericListViewItem> Items
	{
		get => (List<GenericListViewItem>)GetValue(ItemsProperty);
		set => SetValue(ItemsProperty, value);
	}

	public CareTeamView()
	{
		InitializeComponent();
	}
}
