/*
 * Builds the page's overview screen in code as a header, summary content, a single timeline entry
 * and a status view, stacked vertically inside a ScrollView. No element reads data directly: each
 * one is wired by bindings to paths on its inherited BindingContext, using NutshellPageViewModel
 * member names or nested paths under Overview and EntryModel. View-model flags decide which
 * sections are visible, and the timeline subviews all receive the same EntryModel and ids.
 * IsLoading and LoadingLabel keep no state of their own and pass through to the _loadingBar field.
 */
using BadgerNotes.ViewModels;
using Priderel.Shared.Mobile.Framework;
using Prism.Commands;
using Prism.Events;

namespace BadgerNotes.Views;

public partial class NutshellPage : ContentPage
{
    #region public properties
    // ===================================================================================
    // Class properties
    // ===================================================================================
    // -------------------------------------------------------------------------
    // loading bar

    public bool IsLoading
    {
        // Pass-through to the loading bar, so the page and its loading bar always report the same
        // value.
        get => _loadingBar.IsLoading;
        set => _loadingBar.IsLoading = value;
    }

    public string LoadingLabel
    {
        get => _loadingBar.LoadingLabel;
        set => _loadingBar.LoadingIndicatorText = value;
    }

    #endregion

    #region layout

    /// <summary>
    /// None of these bindings sets a Source, so each path resolves against the element's inherited
    /// BindingContext. Paths built with nameof are checked when the code is built. String paths
    /// such as "Overview.Title" are not checked, so a renamed property there leaves the element
    /// empty without an exception.
    /// </summary>
    private View BuildOverviewLayout()
    {
        // -------------------------------------------------------------------------
        // header

        var backButton = new Button();
        backButton.SetBinding(Button.CommandProperty, nameof(NutshellPageViewModel.BackCommand));

        var titleLabel = new Label();
        titleLabel.SetBinding(Label.TextProperty, "Overview.Title");

        var subTitleOneLabel = new Label();
        subTitleOneLabel.SetBinding(Label.TextProperty, "Overview.SubTitleOne");

        // -------------------------------------------------------------------------
        // overview

        var contentLayout = new VerticalStackLayout();
        // When IsContentVisible is false, this hides the whole summary block (all five children
        // added below) in one step.
        contentLayout.SetBinding(VisualElement.IsVisibleProperty, nameof(NutshellPageViewModel.IsContentVisible));

        var summaryTitleLabel = new Label();
        summaryTitleLabel.SetBinding(Label.TextProperty, "Overview.SummaryTitle");

        var subTitleTwoLabel = new Label();
        subTitleTwoLabel.SetBinding(Label.TextProperty, "Overview.SubTitleTwo");
        // The label shows only when HasSubTitleTwo is true, so an absent second subtitle takes no
        // space.
        subTitleTwoLabel.SetBinding(VisualElement.IsVisibleProperty, nameof(NutshellPageViewModel.HasSubTitleTwo));

        var summaryLabel = new Label();
        summaryLabel.SetBinding(Label.TextProperty, "Overview.Summary");

        var linkLayout = new HorizontalStackLayout();
        // The link row needs two flags to appear. HasExternalLink must be true for this row, and
        // IsContentVisible must be true for the enclosing contentLayout.
        linkLayout.SetBinding(VisualElement.IsVisibleProperty, nameof(NutshellPageViewModel.HasExternalLink));

        var linkTap = new TapGestureRecognizer();
        // The recognizer sits on the row rather than the label, so a tap anywhere in the row runs
        // OpenLinkCommand with Overview.SummaryURL as its parameter.
        linkTap.SetBinding(TapGestureRecognizer.CommandProperty, nameof(NutshellPageViewModel.OpenLinkCommand));
        linkTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, "Overview.SummaryURL");
        linkLayout.GestureRecognizers.Add(linkTap);

        var linkLabel = new Label();
        linkLabel.SetBinding(VisualElement.IsVisibleProperty, nameof(NutshellPageViewModel.IsContentVisible));
        linkLabel.SetBinding(Label.TextProperty, "Overview.SummaryURLLinkText");
        linkLayout.Children.Add(linkLabel);

        var birthsLayout = new VerticalStackLayout();
        // The births list fills this stack through BindableLayout, one child per item in
        // Overview.ListOfBirths.
        birthsLayout.SetBinding(BindableLayout.ItemsSourceProperty, "Overview.ListOfBirths");

        contentLayout.Children.Add(summaryTitleLabel);
        contentLayout.Children.Add(subTitleTwoLabel);
        contentLayout.Children.Add(summaryLabel);
        contentLayout.Children.Add(linkLayout);
        contentLayout.Children.Add(birthsLayout);

        // -------------------------------------------------------------------------
        // timeline entry

        var entryFrame = new Border();
        // ShowEntryFrame controls the whole entry card. Inside it, each subview also checks its
        // own EntryModel flag, so the card shows only the parts the entry actually has.
        entryFrame.SetBinding(VisualElement.IsVisibleProperty, nameof(NutshellPageViewModel.ShowEntryFrame));

        var entryLayout = new VerticalStackLayout();

        var readingOrDiaryLayout = new VerticalStackLayout();
        // Reading and diary are grouped under one flag so that the container collapses when
        // neither is present.
        readingOrDiaryLayout.SetBinding(VisualElement.IsVisibleProperty, "EntryModel.HasReadingOrDiaryWithoutFilter");

        var readingView = new TimelineReadingView();
        readingView.SetBinding(VisualElement.IsVisibleProperty, "EntryModel.HasReading");
        readingView.SetBinding(TimelineReadingView.PregnancyEntityIdProperty, nameof(NutshellPageViewModel.PregnancyEntityId));
        readingView.SetBinding(TimelineReadingView.EntryModelProperty, nameof(NutshellPageViewModel.EntryModel));

        var readingDiarySeparator = new BoxView();
        // The separator needs both a reading and a diary. For example, with HasReading true and
        // HasDiary false, the outer group shows but this line stays hidden.
        readingDiarySeparator.SetBinding(VisualElement.IsVisibleProperty, "EntryModel.HasReadingAndDiaryWithoutFilter");

        var diaryView = new TimelineDiaryView();
        diaryView.SetBinding(VisualElement.IsVisibleProperty, "EntryModel.HasDiary");
        diaryView.SetBinding(TimelineDiaryView.PregnancyEntityIdProperty, nameof(NutshellPageViewModel.PregnancyEntityId));
        diaryView.SetBinding(TimelineDiaryView.TimelineTypeProperty, nameof(NutshellPageViewModel.TimelineType));
        diaryView.SetBinding(TimelineDiaryView.BabyEntityIdProperty, nameof(NutshellPageViewModel.BabyEntityId));
        // Every timeline subview gets the same EntryModel object. The reading, diary and
        // appointment views also get PregnancyEntityId, and the diary view alone gets TimelineType
        // and BabyEntityId.
        diaryView.SetBinding(TimelineDiaryView.EntryModelProperty, nameof(NutshellPageViewModel.EntryModel));

        readingOrDiaryLayout.Children.Add(readingView);
        readingOrDiaryLayout.Children.Add(readingDiarySeparator);
        readingOrDiaryLayout.Children.Add(diaryView);

        var appointmentView = new TimelineAppointmentView();
        appointmentView.SetBinding(VisualElement.IsVisibleProperty, "EntryModel.HasAppointment");
        appointmentView.SetBinding(TimelineAppointmentView.PregnancyEntityIdProperty, nameof(NutshellPageViewModel.PregnancyEntityId));
        appointmentView.SetBinding(TimelineAppointmentView.EntryModelProperty, nameof(NutshellPageViewModel.EntryModel));

        var recordingView = new TimelineRecordingView();
        recordingView.SetBinding(VisualElement.IsVisibleProperty, "EntryModel.HasRecording");
        recordingView.SetBinding(TimelineRecordingView.EntryModelProperty, nameof(NutshellPageViewModel.EntryModel));

        var eventView = new TimelineEventView();
        eventView.SetBinding(VisualElement.IsVisibleProperty, "EntryModel.HasEvent");
        eventView.SetBinding(TimelineEventView.EntryModelProperty, nameof(NutshellPageViewModel.EntryModel));

        entryLayout.Children.Add(readingOrDiaryLayout);
        entryLayout.Children.Add(appointmentView);
        entryLayout.Children.Add(recordingView);
        entryLayout.Children.Add(eventView);
        entryFrame.Content = entryLayout;

        // -------------------------------------------------------------------------
        // page state

        var statusView = new PageStatusView();
        // HasNoData and HasError are bound TwoWay, so the status view can write these flags back
        // to the view model. Busy uses the property's default binding mode.
        statusView.SetBinding(PageStatusView.HasNoDataProperty, nameof(NutshellPageViewModel.HasNoData), BindingMode.TwoWay);
        statusView.SetBinding(PageStatusView.HasErrorProperty, nameof(NutshellPageViewModel.HasError), BindingMode.TwoWay);
        statusView.SetBinding(PageStatusView.IsBusyProperty, nameof(NutshellPageViewModel.Busy));

        // Children appear top to bottom in the order they are added, which puts the status view
        // below the entry card.
        var pageLayout = new VerticalStackLayout();
        pageLayout.Children.Add(backButton);
        pageLayout.Children.Add(titleLabel);
        pageLayout.Children.Add(subTitleOneLabel);
        pageLayout.Children.Add(contentLayout);
        pageLayout.Children.Add(entryFrame);
        pageLayout.Children.Add(statusView);

        // The ScrollView wrapper lets the whole page scroll when the summary and entry are taller
        // than the screen.
        return new ScrollView { Content = pageLayout };
    }

    #endregion
}
