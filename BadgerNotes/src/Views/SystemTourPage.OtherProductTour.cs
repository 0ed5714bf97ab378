/*
 * Builds the startup system tour by filling the page's `tour` control with nine fixed slides and a
 * slide layout made in code. The constructor creates the XAML-built controls, installs the
 * template and then assigns the slide list. Each slide's look comes only from bindings to its
 * SystemTourItem properties, so a slide changes by setting different properties rather than by
 * altering the layout. The sixth and ninth slides carry commands that leave the tour through Shell
 * navigation to the client search page.
 */
using BadgerNotes.Models.SystemTour;
using BadgerNotes.Utilities;
using CommunityToolkit.Maui.Converters;
using Microsoft.Maui.Controls.Shapes;
using Prism.Commands;
using System.Reflection.Metadata;

namespace BadgerNotes.Views;

/// <summary>
/// System tour page, displays a carousel of information to be shown upon startup if not disabled
/// </summary>
public partial class SystemTourPage : ContentPage
{
  public SystemTourPage()
  {
    // Must run first, because it creates the `tour` control that the next two statements use.
    InitializeComponent();
    // The template is installed before the items are assigned, so the slides use this code-built
    // layout when they are shown.
    tour.ItemTemplate = CreateTourItemTemplate();
    // Slide order in this list is the order shown in the carousel. A slide without ButtonCommand
    // or SupplementaryIcon just leaves those properties unset; the bindings on HasButton and
    // HasSupplementaryIcon control whether the button and icon are shown.
    tour.ItemsSource = new List<SystemTourItem>()
    {
        // Slide 1
        new()
        {
            // Only this slide sets IsFullWidthImage and gives no MainImageSource, so it switches
            // to the full-width image slot. Its Details text embeds the running version taken from
            // GlobalSettings.
            Name = "Slide One",
            SupplementaryIcon = "Assets/help_white.png",
            Title = "Welcome To BadgerNotes! \nHere's A Quick Tour...",
            Description = "BadgerNotes helps physical therapy practitioners, and other health care providers, manage their clinic and client data from a smartphone or tablet. Customize your clinic settings, track client contact info, add case history, plan treatments, and consult an illustrated anatomy reference during sessions.",
            Details = $"System Tour (page 1) - BadgerNotes {GlobalSettings.BadgerNotesVersion()}",
            IsFullWidthImage = true,
        },
        new()
        {
            Name = "Slide Two",
            MainImageSource = "Assets/undraw_succesful_payment.png",
            SupplementaryIcon  = "ic_badge_node_add.png",
            Title = "Manage The Clinic's Badge Ledger",
            Description = "With BadgerNotes, it's easy to track badge purchases, sales and campaign credits for each client.",
        },
        new()
        {
            Name = "Slide Three",
            MainImageSource = "Assets/undraw_best_place.png",
            SupplementaryIcon = "ic_note_add.png",
            Title = "Plan And Record Treatment Notes",
            Description = "With BadgerNotes, you won’t need to fumble with pen and paper when charting your notes. Print or email visit notes, or export your client data as XML files.",
        },
        new()
        {
            Name = "Slide Four",
            MainImageSource = "Assets/undraw_medical_care.png",
            SupplementaryIcon = "as-figure-arms",
            Title = "Interactive Anatomical Imagery",
            Description = "With BadgerNotes, you'll have access to finely detailed anatomical images to guide you through treatment.",
        },
        new()
        {
            Name = "Slide Five",
            MainImageSource = "Assets/undraw_quick_tour.png",
            SupplementaryIcon = "ic_settings_gears.png",
            Title = "Let's Take A Tour of the Settings Panel",
            Description = "<b>Maintain Your Clinic Data\n\n</b>Customize your clinic settings, including your clinic logo.\n\n Update and review clinic policies, and send your Welcome packet as a PDF by email\n\n<b>Records Options:\n\n</b>Save your clients as Contacts\n\n<b>Note Plan Options:\n\n</b>Speed up your notes by adding Preset Note Plan Items\n\n<b>Anatomy:</b>\n\nView high quality anatomical images",
        },
        new()
        {
            Name = "Slide Six",
            MainImageSource = "Assets/undraw_the_search_is_on.png",
            SupplementaryIcon = "ic_search_large_human.png",
            Title = "Let's Find A Client",
            Description = "Let’s use the search panel to find some client records!\n\nTap this icon to begin searching clients",
            ButtonCommand = new DelegateCommand(async () =>
            {
                // Navigate to ClientSearchPage
                await Shell.Current.GoToAsync(nameof(ClientSearchPage));
              }),
              ButtonText = "List All Clients",
        },
        new()
        {
            Name = "Slide Seven",
            MainImageSource = "Assets/undraw_driven.png",
            Title = "The Help Button",
            Description = "Look for the help button (?) when viewing a screen you’re not too familiar with.\n\nTapping this button will lead you through a interactive guided tour.",
        },
        new()
        {
            Name = "Slide Eight",
            MainImageSource = "Assets/undraw_on_the_way.png",
            Title = "Last Thing, We'll Get You Started Quick...",
            Description = "To help you get started, we have pre-loaded your client list with three fictitious clients. Two of them have nothing at all on their account, but one of them has several notes already. Once you dismiss this welcome screen you'll be free to explore BadgerNotes and all our pre-fabricated data.\n\nWhen you're done, simply use the settings panel to erase all the clients and start fresh.",
        },
        new()
        {
            Name = "Slide Nine",
            MainImageSource = "Assets/undraw_friendship_wrap.png",
            Title = "One Last Thing",
            Description = "We\'ve reached the end of system tour. Dismiss this screen and start using BadgerNotes today. We think you'll find it a valuable tool to improve your practice.\n\nWe are here to support you if you have any further questions. Email support@badgernotes.example\n\n-Your BadgerNotes Team",
            ButtonText = "Go To Client Search Panel",
            ButtonCommand = new DelegateCommand(async () =>
            {
                // Navigate to ClientSearchPage
                await Shell.Current.GoToAsync(nameof(ClientSearchPage));
                }),
        },
};
  }

  /// <summary>
  /// Builds the layout of a single tour slide
  /// </summary>
  private static DataTemplate CreateTourItemTemplate()
  {
    // The factory runs for each slide the carousel realizes, so every slide gets its own controls.
    // Their bindings resolve against that slide's SystemTourItem.
    return new DataTemplate(() =>
    {
      // AspectFill crops the image so it fills the slot, where the main image below scales to fit
      // inside 200 units of height.
      var fullWidthImage = new Image { Aspect = Aspect.AspectFill };
      // The image scale comes from the slide's ImageScale, so the zoom can differ per slide.
      fullWidthImage.SetBinding(VisualElement.ScaleProperty, nameof(SystemTourItem.ImageScale));
      fullWidthImage.SetBinding(Image.SourceProperty, nameof(SystemTourItem.MainImageSource));
      // This image and the main image share one source, and opposite visibility bindings show only
      // one of them. For example, a slide with IsFullWidthImage true shows this image and hides
      // the main image, while a slide leaving it false does the reverse.
      fullWidthImage.SetBinding(VisualElement.IsVisibleProperty, nameof(SystemTourItem.IsFullWidthImage));

      var mainImage = new Image { Aspect = Aspect.AspectFit, HeightRequest = 200 };
      mainImage.SetBinding(Image.SourceProperty, nameof(SystemTourItem.MainImageSource));
      // InvertedBoolConverter turns true into false and false into true, which gives the mutually
      // exclusive visibility.
      mainImage.SetBinding(VisualElement.IsVisibleProperty, nameof(SystemTourItem.IsFullWidthImage), converter: new InvertedBoolConverter());

      var titleLabel = new Label
      {
        FontAttributes = FontAttributes.Bold,
        FontSize = 22,
        HorizontalTextAlignment = TextAlignment.Center,
      };
      titleLabel.SetBinding(Label.TextProperty, nameof(SystemTourItem.Title));

      // Html text type lets markup in a description, such as the bold headings on the fifth slide,
      // render as formatting.
      var descriptionLabel = new Label
      {
        TextType = TextType.Html,
        HorizontalTextAlignment = TextAlignment.Center,
      };
      descriptionLabel.SetBinding(Label.TextProperty, nameof(SystemTourItem.Description));
      // The semantic description carries the same text, so screen readers announce the description
      // along with the visible label.
      descriptionLabel.SetBinding(SemanticProperties.DescriptionProperty, nameof(SystemTourItem.Description));

      // The fixed 48 by 48 size keeps icons of different source sizes uniform.
      var supplementaryIcon = new Image { HeightRequest = 48, WidthRequest = 48 };
      supplementaryIcon.SetBinding(VisualElement.IsVisibleProperty, nameof(SystemTourItem.HasSupplementaryIcon));
      supplementaryIcon.SetBinding(Image.SourceProperty, nameof(SystemTourItem.SupplementaryIcon));

      var actionButton = new Button();
      // Tapping runs the slide's command. On the sixth and ninth slides this navigates by the
      // route string nameof(ClientSearchPage), so the route must be registered under that page's
      // type name.
      actionButton.SetBinding(Button.CommandProperty, nameof(SystemTourItem.ButtonCommand));
      actionButton.SetBinding(Button.TextProperty, nameof(SystemTourItem.ButtonText));
      // Visibility follows HasButton, so slides without a button show no empty control.
      actionButton.SetBinding(VisualElement.IsVisibleProperty, nameof(SystemTourItem.HasButton));

      // The scroll view lets long descriptions, such as the fifth slide's, scroll within the
      // slide. The child order sets the top-to-bottom order of the images, title, description,
      // icon and button.
      return new ScrollView
      {
        Content = new VerticalStackLayout
        {
          Padding = 20,
          Spacing = 16,
          Children =
          {
            fullWidthImage,
            mainImage,
            titleLabel,
            descriptionLabel,
            supplementaryIcon,
            actionButton,
          },
        },
      };
    });
  }
}
