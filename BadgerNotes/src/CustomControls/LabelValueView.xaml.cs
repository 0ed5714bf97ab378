namespace BadgerNotes.CustomControls;

/// <summary>
/// One row of details: a label, its value on the right, and a line under it when ShowBorder is set.
/// </summary>
public partial class LabelValueView : ContentView
{
	public static readonly BindableProperty LabelProperty =
		BindableProperty.Create(nameof(Label), typeof(string), typeof(LabelValueView), null, BindingMode.OneWay);
	public string Label
	{
		get => (string)GetValue(LabelProperty);
		set => SetValue(LabelProperty, value);
	}

	public static readonly BindableProperty ValueProperty =
		BindableProperty.Create(nameof(Value), typeof(string), typeof(LabelValueView), null, BindingMode.OneWay);
	public string Value
	{
		get => (string)GetValue(ValueProperty);
		set => SetValue(ValueProperty, value);
	}

	public static readonly BindableProperty ShowBorderProperty =
		BindableProperty.Create(nameof(ShowBorder), typeof(bool), typeof(LabelValueView), false, BindingMode.OneWay);
	public bool ShowBorder
	{
		get => (bool)GetValue(ShowBorderProperty);
		set => SetValue(ShowBorderProperty, value);
	}

	public LabelValueView()
	{
		InitializeComponent();
	}
}
