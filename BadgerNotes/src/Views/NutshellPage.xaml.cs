using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
namespace BadgerNotes.Views;


[global::Microsoft.Maui.Controls.Xaml.XamlFilePathAttribute("Views/NutshellPage.xaml")]
public partial class NutshellPage : ContentPage
{
	[GeneratedCode("Microsoft.Maui.Controls.SourceGen", "1.0.0.0")]
	private  ContentPage RootView;

	public NutshellPage()
	{
		InitializeComponent();
	}
}
