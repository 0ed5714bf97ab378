/*
 * Builds the row for one earlier conversation entry in code, to the same layout as the XAML
 * template. The entry itself is the row's binding context, so each binding reads the entry's
 * members, while the tap reaches back to the list control for its command. The remaining members
 * are typed wrappers over the bindable properties the page sets on the list.
 */
using System.Windows.Input;
using BadgerNotes.Enums;
using BadgerNotes.Models.Conversation;
using BadgerNotes.Resources.Strings;

namespace BadgerNotes.CustomControls;

/// <summary>
/// The members ConversationListPage sets on each stage's list, and the row of an earlier entry
/// (the code version of ConversationList.xaml's LoadDataTemplate).
/// </summary>
public partial class ConversationList
{
    public static readonly BindableProperty ConversationProperty =
        BindableProperty.Create(nameof(Conversation), typeof(ConversationModel), typeof(ConversationList));

    public static readonly BindableProperty ModifyCommandProperty =
        BindableProperty.Create(nameof(ModifyCommand), typeof(ICommand), typeof(ConversationList));

    public static readonly BindableProperty ConversationTypeProperty =
        BindableProperty.Create(nameof(ConversationType), typeof(ConversationType), typeof(ConversationList));

    public static readonly BindableProperty HasSeparatorProperty =
        BindableProperty.Create(nameof(HasSeparator), typeof(bool), typeof(ConversationList));

    /// <summary>
    /// The control the tap binding reads SelectCommand from; the row's own binding context is the
    /// entry, not this control.
    /// </summary>
    private ConversationList RootControl;

    public ConversationModel Conversation
    {
        get => (ConversationModel)GetValue(ConversationProperty);
        set => SetValue(ConversationProperty, value);
    }

    public ICommand SelectCommand
    {
        get => (ICommand)GetValue(SelectCommandProperty);
        set => SetValue(SelectCommandProperty, value);
    }

    public ICommand ModifyCommand
    {
        get => (ICommand)GetValue(ModifyCommandProperty);
        set => SetValue(ModifyCommandProperty, value);
    }

    public ConversationType ConversationType
    {
        get => (ConversationType)GetValue(ConversationTypeProperty);
        set => SetValue(ConversationTypeProperty, value);
    }

    public bool HasSeparator
    {
        get => (bool)GetValue(HasSeparatorProperty);
        set => SetValue(HasSeparatorProperty, value);
    }

    /// <summary>
    /// An earlier entry: its date and review date; a tap runs SelectCommand with the entry.
    /// </summary>
    private View CreateConversationItem()
    {
        // Three columns (icon, text that takes the spare width, chevron) by two rows (created
        // date, then reviewed date under it); the icon and chevron sit in row 0 only.
        var row = new Grid
        {
            ColumnSpacing = 0,
            Margin = new Thickness(0, 10, 0, 0),
            ColumnDefinitions = { new ColumnDefinition(GridLength.Auto), new ColumnDefinition(GridLength.Star), new ColumnDefinition(GridLength.Auto) },
            RowDefinitions = { new RowDefinition(GridLength.Auto), new RowDefinition(GridLength.Auto) }
        };
        // The whole row is the tap target, so every image and label below is InputTransparent and
        // lets the touch through to this recognizer.
        var tap = new TapGestureRecognizer();
        tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(nameof(SelectCommand), source: RootControl));
        // Binding "." hands the row's binding context, the entry itself, to the command as its
        // parameter.
        tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
        row.GestureRecognizers.Add(tap);

        // Colour and glyph are dynamic resources, so a theme change updates the icon without
        // rebuilding the row; only the font family is read once.
        var iconSource = new FontImageSource { Size = 30, FontFamily = (string)GetStaticResource("FontAwesomeProSolid") };
        iconSource.SetDynamicResource(FontImageSource.ColorProperty, "Grey3");
        iconSource.SetDynamicResource(FontImageSource.GlyphProperty, "CommentCheck");
        row.Add(new Image
        {
            HeightRequest = 25,
            WidthRequest = 25,
            Margin = new Thickness(0, 0, 16, 0),
            InputTransparent = true,
            VerticalOptions = LayoutOptions.Center,
            HorizontalOptions = LayoutOptions.Start,
            Source = iconSource
        });

        var createdLabel = new Label { InputTransparent = true };
        createdLabel.SetDynamicResource(StyleProperty, "BaseHeaderLabelStyle");
        // The stringFormat is a format string from AppResources with the readable creation date
        // placed into it.
        createdLabel.SetBinding(Label.TextProperty, new Binding(nameof(ConversationItemModel.NoteCreatedOnLocalReadable), stringFormat: AppResources.ConversationView));
        AutomationProperties.SetIsInAccessibleTree(createdLabel, true);
        row.Add(createdLabel, 1);

        var chevronSource = new FontImageSource { Size = 30, FontFamily = (string)GetStaticResource("FontAwesomeProLight") };
        chevronSource.SetDynamicResource(FontImageSource.ColorProperty, "BuddyContent");
        chevronSource.SetDynamicResource(FontImageSource.GlyphProperty, "ChevronRight");
        row.Add(new Image
        {
            HeightRequest = 20,
            WidthRequest = 20,
            Margin = new Thickness(0, 0, 10, 0),
            InputTransparent = true,
            VerticalOptions = LayoutOptions.Center,
            HorizontalOptions = LayoutOptions.Start,
            Source = chevronSource
        }, 2);

        // The negative top margin pulls the review date up against the creation date above it, and
        // the bottom margin keeps space before the next row.
        var reviewedLabel = new Label
        {
            FontSize = 14,
            Margin = new Thickness(0, -5, 0, 5),
            InputTransparent = true,
            TextColor = (Color)GetStaticResource("QuestionGrey")
        };
        reviewedLabel.SetBinding(Label.TextProperty, new Binding(nameof(ConversationItemModel.ReviewedOnLocalReadable), stringFormat: AppResources.ConversationReviewedDate));
        AutomationProperties.SetIsInAccessibleTree(reviewedLabel, true);
        // Placed in column 1, row 1: under the creation date and between the icon and chevron
        // columns.
        row.Add(reviewedLabel, 1, 1);

        return row;
    }
}
