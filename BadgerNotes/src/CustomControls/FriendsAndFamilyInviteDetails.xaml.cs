/*
 * Defines a content view with two one-way bindable properties, an invite record and a care record
 * name, that a parent can set or bind.
 */
using Priderel.PatientPortal.ServiceModels.Membership;
using BadgerNotes.Resources.Strings;

namespace BadgerNotes.CustomControls;

public partial class FriendsAndFamilyInviteDetails : ContentView
{
	/// <summary>
	/// Defaults to null, so InviteDetails reads null until a value or binding supplies one.
	/// </summary>
	public static readonly BindableProperty InviteDetailsProperty =
		BindableProperty.Create(nameof(InviteDetails), typeof(FriendsAndFamilyBase), typeof(FriendsAndFamilyInviteDetails), null, BindingMode.OneWay);
	public FriendsAndFamilyBase InviteDetails
	{
		get => (FriendsAndFamilyBase)GetValue(InviteDetailsProperty);
		set => SetValue(InviteDetailsProperty, value);
	}

	public static readonly BindableProperty CareRecordNameProperty =
		BindableProperty.Create(nameof(CareRecordName), typeof(string), typeof(FriendsAndFamilyInviteDetails), null, BindingMode.OneWay);
	public string CareRecordName
	{
		get => (string)GetValue(CareRecordNameProperty);
		set => SetValue(CareRecordNameProperty, value);
	}

	public FriendsAndFamilyInviteDetails()
	{
		// Builds the view's children from its XAML partial before anything touches them.
		InitializeComponent();
	}
}
