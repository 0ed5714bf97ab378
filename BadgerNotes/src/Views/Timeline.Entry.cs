using BadgerNotes.CustomControls;
using BadgerNotes.ViewModels;
using BadgerNotes.ViewModels.BaseViewModels;
using Priderel.Shared.Mobile.Framework.CustomControls;
using Prism.Navigation;

namespace BadgerNotes.Views;

public partial class Timeline : ContentView, IDestructible
{
    /// <summary>
    /// One entry of the timeline (a week, or a baby's day) as a card: its number and description,
    /// which open it in a nutshell, its photo, then the entry views of what it holds, each shown
    /// while the entry's filters leave it something to show. The card's BindingContext is the
    /// TimelineEntryDisplayModel; the timeline's ids and commands are reached through RootView.
    /// </summary>
    private object LoadTimelineEntryTemplate()
    {
        var card = new FrameWithShadow
        {
            Padding = new Thickness(0),
            Margin = new Thickness(0, 0, 0, 12),
            CornerRadius = 0,
            HasShadow = true
        };
        card.SetDynamicResource(VisualElement.BackgroundColorProperty, "HighlightAlt");

        var entryStack = new VerticalStackLayout { Padding = new Thickness(12), Spacing = 16 };

        var header = new HorizontalStackLayout { Spacing = 8 };
        var headerTap = new TapGestureRecognizer();
        headerTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.ViewNutshellCommand", source: RootView));
        headerTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
        header.GestureRecognizers.Add(headerTap);
        var numberLabel = new Label { VerticalOptions = LayoutOptions.Center };
        numberLabel.SetDynamicResource(VisualElement.StyleProperty, "TimelineHeaderLabelStyle");
        numberLabel.SetBinding(Label.TextProperty, "EntryNumberDisplay");
        numberLabel.SetBinding(Element.AutomationIdProperty, new Binding("AutomationId", stringFormat: "Label_EntryNumber_{0:A}"));
        header.Children.Add(numberLabel);
        var descriptorLabel = new Label { VerticalOptions = LayoutOptions.Center };
        descriptorLabel.SetDynamicResource(VisualElement.StyleProperty, "TimelineLabel");
        descriptorLabel.SetBinding(Label.TextProperty, "EntryDescriptor");
        header.Children.Add(descriptorLabel);
        entryStack.Children.Add(header);

        var image = new Image { Aspect = Aspect.AspectFill, HeightRequest = 200 };
        image.SetBinding(Image.SourceProperty, "ImageEntry.Image");
        image.SetBinding(VisualElement.IsVisibleProperty, "ShowImage");
        entryStack.Children.Add(image);

        // The diary view opens the same page whether the entry has a diary entry or is offered one.
        var readingDiaryRow = new HorizontalStackLayout { HorizontalOptions = LayoutOptions.Start, Spacing = 16 };
        readingDiaryRow.Children.Add(EntryView<ReadingView, ReadingViewModel>(new ReadingView(), "ShowRecommendedReading"));
        readingDiaryRow.Children.Add(EntryView<DiaryView, DiaryViewModel>(new DiaryView(), "ShowDiaryEntry"));
        readingDiaryRow.Children.Add(EntryView<DiaryView, DiaryViewModel>(new DiaryView(), "ShowAddDiaryOrImageLink"));
        entryStack.Children.Add(readingDiaryRow);

        entryStack.Children.Add(EntryView<AppointmentView, AppointmentViewModel>(new AppointmentView(), "ShowAppointments"));
        entryStack.Children.Add(EntryView<EventView, EventViewModel>(new EventView { IsRecording = true }, "ShowRecordings"));
        entryStack.Children.Add(EntryView<EventView, EventViewModel>(new EventView(), "ShowLikelyEvents"));

        var babyDiaryEntries = new VerticalStackLayout { Spacing = 12 };
        babyDiaryEntries.SetBinding(VisualElement.IsVisibleProperty, "ShowBabyDiaryEntries");
        babyDiaryEntries.SetBinding(BindableLayout.ItemsSourceProperty, "BabyDiaryEntries");
        BindableLayout.SetItemTemplate(babyDiaryEntries, new DataTemplate(CreateBabyDiaryEntryView));
        entryStack.Children.Add(babyDiaryEntries);

        card.Content = entryStack;
        return card;
    }

    /// <summary>
    /// An entry view bound to the card's entry and to the timeline's ids, shown while the entry's
    /// flag at visibilityPath is set.
    /// </summary>
    private TView EntryView<TView, TViewModel>(TView view, string visibilityPath)
        where TView : TimelineEntryViewBase<TViewModel>
        where TViewModel : ITimelineEntryViewModel
    {
        view.SetBinding(VisualElement.IsVisibleProperty, visibilityPath);
        view.SetBinding(TimelineEntryViewBase<TViewModel>.PregnancyEntityIdProperty, new Binding("BindingContext.PregnancyEntityId", source: RootView));
        view.SetBinding(TimelineEntryViewBase<TViewModel>.TimelineTypeProperty, new Binding("BindingContext.TimelineType", source: RootView));
        view.SetBinding(TimelineEntryViewBase<TViewModel>.BabyEntityIdProperty, new Binding("BindingContext.BabyEntityId", source: RootView));
        view.SetBinding(TimelineEntryViewBase<TViewModel>.EntryModelProperty, new Binding("."));
        return view;
    }
}
