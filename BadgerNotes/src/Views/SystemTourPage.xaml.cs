/*
 * Code-behind for a carousel tour page. It takes its view model when the page appears, and the
 * scroll and button handlers use that model's item count to move the carousel and to show or hide
 * the navigation controls.
 */
using BadgerNotes.Resources.Strings;
using BadgerNotes.ViewModels;
using Syncfusion.Maui.Buttons;

namespace BadgerNotes.Views;
public partial class SystemTourPage : ContentPage
{
    private SystemTourPageViewModel? _vm;

    public SystemTourPage()
    {
        InitializeComponent();
    }

    public void Destroy()
    {
        _vm = null;
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        // The handlers below dereference _vm, so the binding context must be a
        // SystemTourPageViewModel by the time the page appears.
        _vm = BindingContext as SystemTourPageViewModel;
    }

    private void CarouselView_OnScrolled(object? sender, ItemsViewScrolledEventArgs e)
    {
        // With 3 items, position 2 is the last one: the button reads Close and Next fades out.
        SkipButton.Text = Carousel.Position < _vm!.SystemTourItems.Count - 1
            ? AppResources.GenericSkip
            : AppResources.Close;

        NextButton.Opacity = Carousel.Position < _vm.SystemTourItems.Count - 1 ? 1 : 0;
        BackButton.Opacity = Carousel.Position != 0 ? 1 : 0;
    }

    private void Next_OnClicked(object? sender, EventArgs e)
    {
        // Together with the guard in Back_OnClicked, this keeps ScrollTo within 0 to Count - 1.
        if (Carousel.Position < _vm!.SystemTourItems.Count - 1)
        {
            Carousel.ScrollTo(Carousel.Position + 1);
        }
    }

    private void Back_OnClicked(object? sender, EventArgs e)
    {
        if (Carousel.Position > 0)
        {
            Carousel.ScrollTo(Carousel.Position - 1);
        }
    }
}
