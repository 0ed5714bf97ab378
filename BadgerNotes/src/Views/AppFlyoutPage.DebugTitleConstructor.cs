using BadgerNotes.IOC;
using BadgerNotes.ViewModels;

namespace BadgerNotes.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class AppFlyoutPage : FlyoutPage
{
    public AppFlyoutPage() : base()
    {
        InitializeComponent();

#if DEBUG
        this.Title = $"{Title} {DeviceInfo.Current.Idiom} Debug";
#endif
    }
}
