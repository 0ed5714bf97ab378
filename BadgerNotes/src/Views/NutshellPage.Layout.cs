/*
 * Builds the page's view tree in code: a title bar with a back button, then a scrolling body of
 * summary, birth cards and timeline entries, with no-data, error and busy states bound to the
 * binding context.
 */
using BadgerNotes.Converters;
using BadgerNotes.CustomControls;
using BadgerNotes.Resources.Strings;
using Priderel.Shared.Mobile.Framework.CustomControls;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Syncfusion.Maui.Buttons;

namespace BadgerNotes.Views
{
    public partial class NutshellPage : ContentPage
    {
        /// <summary>
        /// Resources is replaced before any FindStaticResource call, so page-level keys resolve
        /// here.
        /// </summary>
        private void InitializeComponent()
        {
            var nameScope = NameScope.GetNameScope(this) ?? new NameScope();
            NameScope.SetNameScope(this, nameScope);
            nameScope.RegisterName("RootView", this);
            if (StyleId == null)
            {
                StyleId = "RootView";
            }
            RootView = this;

            Resources = new ResourceDictionary
            {
                { "HtmlHyperLinkLabelConverter", new HtmlHyperLinkLabelConverter() }
            };
            SetValue(Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);
            NavigationPage.SetHasNavigationBar(this, false);

            var rootGrid = new Grid
            {
                RowSpacing = 0,
                ColumnSpacing = 0,
                Padding = new Thickness(0),
                RowDefinitions =
                {
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Star)
                }
            };
            rootGrid.SetDynamicResource(VisualElement.BackgroundColorProperty, "ScrollViewBackgroundColor");

            // Title bar
            var titleView = new TitleView();
            Grid.SetRow(titleView, 0);

            var backButton = new SfButton();
            backButton.SetBinding(SfButton.CommandProperty, "BackCommand");
            backButton.Style = (Style)FindStaticResource("NavigationBarButtonStyle");
            backButton.Text = (string)FindStaticResource("ChevronLeft");
            backButton.AutomationId = "Button_Back";
            AutomationProperties.SetIsInAccessibleTree(backButton, true);
            titleView.SetValue(TitleView.LeadingViewProperty, backButton);

            var titleStack = new StackLayout();

            var titleLabel = new Label();
            titleLabel.SetBinding(Label.TextProperty, "Overview.Title");
            titleLabel.Style = (Style)FindStaticResource("BaseHeaderLabelStyle");
            titleLabel.FontSize = 17d;
            titleLabel.HorizontalOptions = LayoutOptions.Center;
            AutomationProperties.SetIsInAccessibleTree(titleLabel, true);
            titleLabel.AutomationId = "Label_Title";
            titleStack.Children.Add(titleLabel);

            var subTitleOneLabel = new Label();
            subTitleOneLabel.SetBinding(Label.TextProperty, new Binding("Overview.SubTitleOne", converter: (IValueConverter)FindStaticResource("TrimParenthesesConverter")));
            subTitleOneLabel.Style = (Style)FindStaticResource("BaseHeaderLabelStyle");
            subTitleOneLabel.FontSize = 14d;
            subTitleOneLabel.HorizontalOptions = LayoutOptions.Center;
            AutomationProperties.SetIsInAccessibleTree(subTitleOneLabel, true);
            subTitleOneLabel.AutomationId = "Label_SubTitleOne";
            titleStack.Children.Add(subTitleOneLabel);

            titleView.SetValue(TitleView.ContentProperty, titleStack);
            rootGrid.Children.Add(titleView);

            // Body
            var bodyStack = new StackLayout();
            Grid.SetRow(bodyStack, 1);

            var scrollView = new CustomScrollView();
            scrollView.SetDynamicResource(VisualElement.BackgroundColorProperty, "ScrollViewBackgroundColor");
            scrollView.SetBinding(VisualElement.IsVisibleProperty, "IsContentVisible");
            scrollView.VerticalOptions = LayoutOptions.FillAndExpand;

            var scrollContent = new StackLayout();

            // Summary frame
            var summaryFrame = new FrameWithShadow
            {
                Padding = new Thickness(0),
                Margin = new Thickness(0d, 0d, 0d, 20d),
                CornerRadius = 0f,
                HasShadow = true
            };
            summaryFrame.SetDynamicResource(VisualElement.BackgroundColorProperty, "HighlightAlt");

            var summaryStack = new StackLayout
            {
                Spacing = 12d,
                Padding = new Thickness(12d)
            };

            var summaryTitleLabel = new Label();
            summaryTitleLabel.Style = (Style)FindStaticResource("SectionHeaderLabel");
            summaryTitleLabel.SetBinding(Label.TextProperty, "Overview.SummaryTitle");
            AutomationProperties.SetIsInAccessibleTree(summaryTitleLabel, true);
            summaryTitleLabel.AutomationId = "Label_SummaryTitle";
            summaryStack.Children.Add(summaryTitleLabel);

            var subTitleTwoLabel = new Label();
            subTitleTwoLabel.Style = (Style)FindStaticResource("BaseLabelStyle");
            subTitleTwoLabel.SetDynamicResource(Label.TextColorProperty, "LabelColour");
            subTitleTwoLabel.FontSize = 14d;
            subTitleTwoLabel.FontAttributes = FontAttributes.Bold;
            subTitleTwoLabel.SetBinding(Label.TextProperty, "Overview.SubTitleTwo");
            subTitleTwoLabel.SetBinding(VisualElement.IsVisibleProperty, "HasSubTitleTwo");
            AutomationProperties.SetIsInAccessibleTree(subTitleTwoLabel, true);
            subTitleTwoLabel.AutomationId = "Label_SubTitleTwo";
            summaryStack.Children.Add(subTitleTwoLabel);

            var summaryLabel = new Label();
            summaryLabel.Style = (Style)FindStaticResource("BaseLabelStyle");
            summaryLabel.SetBinding(Label.TextProperty, "Overview.Summary");
            summaryLabel.SetDynamicResource(Label.TextColorProperty, "BuddyContent");
            summaryLabel.LineHeight = 1.2;
            AutomationProperties.SetIsInAccessibleTree(summaryLabel, true);
            summaryLabel.AutomationId = "Label_Summary";
            summaryStack.Children.Add(summaryLabel);

            var linkGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition(new GridLength(15d)),
                    new ColumnDefinition(GridLength.Star)
                },
                Margin = new Thickness(0d)
            };
            linkGrid.SetBinding(VisualElement.IsVisibleProperty, "HasExternalLink");

            var linkTap = new TapGestureRecognizer();
            linkTap.SetBinding(TapGestureRecognizer.CommandProperty, "OpenLinkCommand");
            linkTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, "Overview.SummaryURL");
            linkGrid.GestureRecognizers.Add(linkTap);

            var linkImage = new Image();
            linkImage.SetBinding(VisualElement.IsVisibleProperty, "IsContentVisible");
            Grid.SetColumn(linkImage, 0);
            linkImage.AutomationId = "Image_ExternalLink";

            var linkIcon = new FontImageSource { Size = 15d };
            linkIcon.SetDynamicResource(FontImageSource.ColorProperty, "Highlight");
            linkIcon.FontFamily = (string)FindStaticResource("FontAwesomeProRegular");
            linkIcon.Glyph = (string)FindStaticResource("ExternalLink");
            linkImage.Source = linkIcon;
            linkGrid.Children.Add(linkImage);

            var linkLabel = new Label();
            Grid.SetColumn(linkLabel, 1);
            linkLabel.SetBinding(Label.TextProperty, "Overview.SummaryURLLinkText");
            linkLabel.FontSize = 16d;
            linkLabel.Margin = new Thickness(5d, 0d);
            linkLabel.SetDynamicResource(Label.TextColorProperty, "Highlight");
            linkLabel.AutomationId = "Label_OpenInBrowserLink";
            AutomationProperties.SetIsInAccessibleTree(linkLabel, true);
            linkLabel.LineBreakMode = LineBreakMode.TailTruncation;
            linkGrid.Children.Add(linkLabel);

            summaryStack.Children.Add(linkGrid);
            summaryFrame.Content = summaryStack;
            scrollContent.Children.Add(summaryFrame);

            // Births
            var birthsStack = new StackLayout
            {
                Spacing = 0d,
                Margin = new Thickness(0d)
            };
            birthsStack.SetBinding(BindableLayout.ItemsSourceProperty, "Overview.ListOfBirths");
            BindableLayout.SetItemTemplate(birthsStack, new DataTemplate(new BirthCardTemplate { root = this }.LoadDataTemplate));
            scrollContent.Children.Add(birthsStack);

            // Timeline entries
            var entryFrame = new FrameWithShadow();
            entryFrame.SetBinding(VisualElement.IsVisibleProperty, "ShowEntryFrame");

            var entryStack = new StackLayout { Spacing = 25d };

            var readingDiaryRow = new HorizontalStackLayout
            {
                HorizontalOptions = LayoutOptions.Start,
                Spacing = 16d
            };
            readingDiaryRow.SetBinding(VisualElement.IsVisibleProperty, "EntryModel.HasReadingOrDiaryWithoutFilter");

            var readingView = new ReadingView();
            readingView.SetBinding(VisualElement.IsVisibleProperty, "EntryModel.HasReading");
            readingView.SetBinding(ReadingView.PregnancyEntityIdProperty, "PregnancyEntityId");
            readingView.SetBinding(ReadingView.EntryModelProperty, "EntryModel");
            readingDiaryRow.Children.Add(readingView);

            var separator = new BoxView();
            separator.SetDynamicResource(VisualElement.StyleProperty, "VerticalSeparatorBoxViewStyle");
            separator.SetBinding(VisualElement.IsVisibleProperty, "EntryModel.HasReadingAndDiaryWithoutFilter");
            readingDiaryRow.Children.Add(separator);

            var diaryView = new DiaryView();
            diaryView.SetBinding(VisualElement.IsVisibleProperty, "EntryModel.HasDiary");
            diaryView.SetBinding(DiaryView.PregnancyEntityIdProperty, "PregnancyEntityId");
            diaryView.SetBinding(DiaryView.TimelineTypeProperty, "TimelineType");
            diaryView.SetBinding(DiaryView.BabyEntityIdProperty, "BabyEntityId");
            diaryView.SetBinding(DiaryView.EntryModelProperty, "EntryModel");
            readingDiaryRow.Children.Add(diaryView);

            entryStack.Children.Add(readingDiaryRow);

            var appointmentView = new AppointmentView();
            appointmentView.SetBinding(VisualElement.IsVisibleProperty, "EntryModel.HasAppointment");
            appointmentView.SetBinding(AppointmentView.PregnancyEntityIdProperty, "PregnancyEntityId");
            appointmentView.SetBinding(AppointmentView.EntryModelProperty, "EntryModel");
            entryStack.Children.Add(appointmentView);

            var recordingView = new EventView();
            recordingView.SetBinding(VisualElement.IsVisibleProperty, "EntryModel.HasRecording");
            recordingView.SetValue(EventView.IsRecordingProperty, true);
            recordingView.SetBinding(EventView.EntryModelProperty, "EntryModel");
            entryStack.Children.Add(recordingView);

            var eventView = new EventView();
            eventView.SetBinding(VisualElement.IsVisibleProperty, "EntryModel.HasEvent");
            eventView.SetBinding(EventView.EntryModelProperty, "EntryModel");
            entryStack.Children.Add(eventView);

            entryFrame.Content = entryStack;
            scrollContent.Children.Add(entryFrame);

            scrollView.Content = scrollContent;
            bodyStack.Children.Add(scrollView);

            // No data / error / busy states
            var noDataLabel = new Label { Text = AppResources.TimelineNoDataExists };
            noDataLabel.SetBinding(VisualElement.IsVisibleProperty, "HasNoData");
            noDataLabel.SetDynamicResource(VisualElement.StyleProperty, "BaseHeaderLabelStyle");
            noDataLabel.HorizontalTextAlignment = TextAlignment.Center;
            noDataLabel.Margin = new Thickness(20d);
            AutomationProperties.SetIsInAccessibleTree(noDataLabel, true);
            bodyStack.Children.Add(noDataLabel);

            var errorLabel = new Label { Text = AppResources.TimelineErrorRetrievingData };
            errorLabel.SetBinding(VisualElement.IsVisibleProperty, "HasError");
            errorLabel.SetDynamicResource(VisualElement.StyleProperty, "WarningLabelStyle");
            AutomationProperties.SetIsInAccessibleTree(errorLabel, true);
            bodyStack.Children.Add(errorLabel);

            var busyStack = new StackLayout
            {
                Padding = new Thickness(12d),
                VerticalOptions = LayoutOptions.Start
            };
            busyStack.SetBinding(VisualElement.IsVisibleProperty, "Busy");

            var spinner = new ActivityIndicator();
            spinner.SetDynamicResource(VisualElement.StyleProperty, "SpinnerStyle");
            spinner.SetBinding(ActivityIndicator.IsRunningProperty, "Busy");
            spinner.SetBinding(VisualElement.IsVisibleProperty, "Busy");
            busyStack.Children.Add(spinner);

            bodyStack.Children.Add(busyStack);
            rootGrid.Children.Add(bodyStack);

            Content = rootGrid;
        }

        private object FindStaticResource(string key)
        {
            // Page resources are checked first, so a key defined here shadows the application-wide
            // one; otherwise the application dictionary lookup throws when the key is missing.
            if (Resources.TryGetValue(key, out var value))
            {
                return value;
            }
            return Application.Current.Resources[key];
        }
    }
}
