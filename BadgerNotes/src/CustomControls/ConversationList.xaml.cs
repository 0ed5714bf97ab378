/*
 * Builds the control's layout in code as a three-row grid: a header, a bound list of
 * conversations, and a footer of separators. Header labels switch text through triggers that watch
 * the control's ConversationType and the current conversation's EditMode. Every binding uses the
 * control itself as its source. Tapping the header row sends the current conversation to
 * ModifyCommand.
 */
using BadgerNotes.Enums;
using BadgerNotes.Resources.Strings;
using Microsoft.Maui.Controls.Internals;

namespace BadgerNotes.CustomControls;

public partial class ConversationList : ContentView
{
    public ConversationList()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        var nameScope = NameScope.GetNameScope(this) ?? new NameScope();
        NameScope.SetNameScope(this, nameScope);
        nameScope.RegisterName("RootControl", this);
        if (StyleId == null)
        {
            StyleId = "RootControl";
        }
        RootControl = this;

        SetDynamicResource(BackgroundColorProperty, "HighlightAlt");

        var layout = new Grid
        {
            RowSpacing = 0,
            RowDefinitions =
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto)
            }
        };

        var header = new Grid
        {
            RowSpacing = 0,
            Margin = new Thickness(10, 0, 0, 0),
            RowDefinitions =
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(new GridLength(1)),
                new RowDefinition(GridLength.Auto)
            }
        };

        var sectionLabel = new Label
        {
            Margin = new Thickness(0, 5, 0, 15),
            Style = (Style)GetStaticResource("BuddyContentHeaderLabelStyle")
        };
        sectionLabel.Triggers.Add(CreateSectionTrigger(ConversationType.Antenatal, AppResources.ConversationSectionAntenatal));
        sectionLabel.Triggers.Add(CreateSectionTrigger(ConversationType.Birth, AppResources.ConversationSectionBirth));
        sectionLabel.Triggers.Add(CreateSectionTrigger(ConversationType.Postnatal, AppResources.ConversationSectionPostnatal));
        header.Children.Add(sectionLabel);

        var headerLine = new BoxView
        {
            HeightRequest = 1
        };
        Grid.SetRow(headerLine, 1);
        headerLine.SetDynamicResource(BoxView.ColorProperty, "BorderColor");
        header.Children.Add(headerLine);

        var modifyRow = new StackLayout
        {
            Spacing = 0,
            Margin = new Thickness(0, 10, 0, 10),
            Orientation = StackOrientation.Horizontal
        };
        Grid.SetRow(modifyRow, 2);

        var modifyTap = new TapGestureRecognizer();
        modifyTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ModifyCommand", source: this));
        modifyTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("Conversation.CurrentConversation", source: this));
        modifyRow.GestureRecognizers.Add(modifyTap);

        var indicatorSource = new FontImageSource
        {
            Size = 30,
            FontFamily = (string)GetStaticResource("FontAwesomeProLight")
        };
        indicatorSource.SetDynamicResource(FontImageSource.ColorProperty, "Highlight");
        indicatorSource.SetBinding(FontImageSource.GlyphProperty, new Binding("Conversation.CurrentConversation.IndicatorImage", source: this));

        var indicatorImage = new Image
        {
            HeightRequest = 25,
            WidthRequest = 25,
            Margin = new Thickness(0, 0, 16, 0),
            VerticalOptions = LayoutOptions.Center,
            HorizontalOptions = LayoutOptions.Start,
            Source = indicatorSource
        };
        modifyRow.Children.Add(indicatorImage);

        var titleLabel = new Label
        {
            InputTransparent = true,
            FontAttributes = FontAttributes.None
        };
        titleLabel.SetDynamicResource(Label.TextColorProperty, "Highlight");
        titleLabel.SetDynamicResource(StyleProperty, "BaseHeaderLabelStyle");
        titleLabel.Triggers.Add(CreateNewHeaderTrigger(ConversationType.Antenatal, AppResources.ConversationHeaderNewAntenatal));
        titleLabel.Triggers.Add(CreateNewHeaderTrigger(ConversationType.Birth, AppResources.ConversationHeaderNewBirth));
        titleLabel.Triggers.Add(CreateNewHeaderTrigger(ConversationType.Postnatal, AppResources.ConversationHeaderNewPostnatal));

        var editTrigger = new MultiTrigger(typeof(Label))
        {
            Conditions =
            {
                new BindingCondition
                {
                    Binding = new Binding("Conversation.CurrentConversation.EditMode", source: this),
                    Value = DigEditMode.EditDig
                }
            },
            Setters =
            {
                new Setter
                {
                    Property = Label.TextProperty,
                    Value = new Binding("Conversation.CurrentConversation.PageTitle", stringFormat: AppResources.ConversationHeaderEdit, source: this)
                }
            }
        };
        titleLabel.Triggers.Add(editTrigger);
        modifyRow.Children.Add(titleLabel);

        var chevronSource = new FontImageSource
        {
            Size = 30,
            FontFamily = (string)GetStaticResource("FontAwesomeProLight")
        };
        chevronSource.SetDynamicResource(FontImageSource.ColorProperty, "Highlight");
        chevronSource.SetDynamicResource(FontImageSource.GlyphProperty, "ChevronRight");

        var chevronImage = new Image
        {
            HeightRequest = 20,
            WidthRequest = 20,
            Margin = new Thickness(0, 0, 10, 0),
            InputTransparent = true,
            VerticalOptions = LayoutOptions.Center,
            HorizontalOptions = LayoutOptions.Start,
            Source = chevronSource
        };
        modifyRow.Children.Add(chevronImage);

        header.Children.Add(modifyRow);
        layout.Children.Add(header);

        var conversations = new StackLayout
        {
            Spacing = 0,
            Margin = new Thickness(10, 0, 0, 12)
        };
        Grid.SetRow(conversations, 1);
        conversations.SetDynamicResource(BackgroundColorProperty, "HighlightAlt");
        conversations.SetBinding(IsVisibleProperty, new Binding("Conversation.HasConversations", source: this));
        conversations.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("Conversation.Conversations", source: this));
        BindableLayout.SetItemTemplate(conversations, new DataTemplate(CreateConversationItem));
        layout.Children.Add(conversations);

        var footer = new Grid
        {
            HeightRequest = 20,
            RowDefinitions =
            {
                new RowDefinition(new GridLength(2)),
                new RowDefinition(GridLength.Star),
                new RowDefinition(new GridLength(1))
            }
        };
        Grid.SetRow(footer, 2);
        footer.SetDynamicResource(BackgroundColorProperty, "ScrollViewBackgroundColor");

        var topSeparator = new BoxView
        {
            HeightRequest = 2
        };
        topSeparator.SetDynamicResource(BackgroundColorProperty, "EFormSeparatorColor");
        footer.Children.Add(topSeparator);

        var bottomSeparator = new BoxView
        {
            HeightRequest = 1
        };
        Grid.SetRow(bottomSeparator, 2);
        bottomSeparator.SetDynamicResource(BackgroundColorProperty, "EFormSeparatorColor");
        bottomSeparator.SetBinding(IsVisibleProperty, new Binding("HasSeparator", source: this));
        footer.Children.Add(bottomSeparator);

        layout.Children.Add(footer);

        Content = layout;
    }

    /// <summary>
    /// The value is read once, so unlike SetDynamicResource it does not follow later changes to the
    /// resource.
    /// </summary>
    private static object GetStaticResource(string key)
    {
        return Application.Current.Resources[key];
    }

    private DataTrigger CreateSectionTrigger(ConversationType conversationType, string text)
    {
        return new DataTrigger(typeof(Label))
        {
            Binding = new Binding("ConversationType", source: this),
            Value = conversationType,
            Setters =
            {
                new Setter { Property = Label.TextProperty, Value = text }
            }
        };
    }

    /// <summary>
    /// Both conditions must hold, so this text appears only when the type matches and EditMode is
    /// NewDig.
    /// </summary>
    private MultiTrigger CreateNewHeaderTrigger(ConversationType conversationType, string text)
    {
        return new MultiTrigger(typeof(Label))
        {
            Conditions =
            {
                new BindingCondition
                {
                    Binding = new Binding("ConversationType", source: this),
                    Value = conversationType
                },
                new BindingCondition
                {
                    Binding = new Binding("Conversation.CurrentConversation.EditMode", source: this),
                    Value = DigEditMode.NewDig
                }
            },
            Setters =
            {
                new Setter { Property = Label.TextProperty, Value = text }
            }
        };
    }
}
