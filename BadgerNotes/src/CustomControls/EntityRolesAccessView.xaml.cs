namespace BadgerNotes.CustomControls;

/// <summary>
/// The access a friend or family member has to one care record: a diary switch and a reports
/// switch, each bound two way so the page's row follows the user's choice.
/// </summary>
public partial class EntityRolesAccessView : ContentView
{
	public static readonly BindableProperty AccessSectionTitleProperty =
		BindableProperty.Create(nameof(AccessSectionTitle), typeof(string), typeof(EntityRolesAccessView), null, BindingMode.OneWay);
	public string AccessSectionTitle
	{
		get => (string)GetValue(AccessSectionTitleProperty);
		set => SetValue(AccessSectionTitleProperty, value);
	}

	public static readonly BindableProperty IsDiaryAccessToggledProperty =
		BindableProperty.Create(nameof(IsDiaryAccessToggled), typeof(bool), typeof(EntityRolesAccessView), false, BindingMode.TwoWay);
	public bool IsDiaryAccessToggled
	{
		get => (bool)GetValue(IsDiaryAccessToggledProperty);
		set => SetValue(IsDiaryAccessToggledProperty, value);
	}

	public static readonly BindableProperty IsReportsAccessToggledProperty =
		BindableProperty.Create(nameof(IsReportsAccessToggled), typeof(bool), typeof(EntityRolesAccessView), false, BindingMode.TwoWay);
	public bool IsReportsAccessToggled
	{
		get => (bool)GetValue(IsReportsAccessToggledProperty);
		set => SetValue(IsReportsAccessToggledProperty, value);
	}

	/// <summary>
	/// When false the reports switch shows its state but cannot be changed.
	/// </summary>
	public static readonly BindableProperty IsReportsAccessToggleEnabledProperty =
		BindableProperty.Create(nameof(IsReportsAccessToggleEnabled), typeof(bool), typeof(EntityRolesAccessView), true, BindingMode.OneWay);
	public bool IsReportsAccessToggleEnabled
	{
		get => (bool)GetValue(IsReportsAccessToggleEnabledProperty);
		set => SetValue(IsReportsAccessToggleEnabledProperty, value);
	}

	public EntityRolesAccessView()
	{
		InitializeComponent();
	}
}
