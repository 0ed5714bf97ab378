/*
 * Every test installs AppLook over preferences in a new temporary folder, so no theme stored by
 * another test is met. The themes are then checked through what Application.Current's resources
 * resolve to. Because all tests share that Application, the class is in the App collection, which
 * runs alone.
 */
using System.Globalization;
using BadgerNotes.Device;
using BadgerNotes.Helpers;
using BadgerNotes.Tests.Framework;
using BadgerNotes.Themes;
using Priderel.Shared.Mobile.Framework.CustomControls.EForms.DataTemplates;

namespace BadgerNotes.Tests.App;

/// <summary>
/// The app's look: ThemeManager's rules over the theme dictionaries, and every resource key the
/// pages and controls of 001 and 005 look up.
/// </summary>
[Collection(AppCollection.Name)]
public class AppLookTests
{
    // The keys 001's and 005's XAML and code look up ({StaticResource}, {DynamicResource},
    // SetDynamicResource, FindStaticResource, Resources[...]), by the type their users need.
    private static readonly string[] Colours =
    [
        "ActionHighlightColor", "AlertInfoBackground", "AlertInfoText", "BirthTextColor", "BorderColor", "BuddyContent",
        "BuddyInputGrey", "BuddySecondary", "BuddySecondaryBold", "BuddySecondaryLight", "DefaultBackgroundColor", "DividerGrey",
        "EFormActionHighlightColor", "EFormActionHighlightDisabledColor", "EFormCellBackgroundColor", "EFormCellBorderColor",
        "EFormGray2-PlaceholderText", "EFormGray4-Input", "EFormInputTextColor", "EFormSelectionIndicatorColor", "EFormSeparatorColor",
        "EntryColour", "ErrorRed", "FlyoutContentBackgroundDark", "Gray5-Label", "Grey3", "Grey4", "GreyLabel", "HeaderGrey",
        "Highlight", "HighlightAlt", "Info", "LabelColour", "LaunchPrimary", "LightBlueText", "NavigationBarBackgroundColor",
        "OpaqueWhite", "PopupBaseBlackColor", "PopupBaseWhiteColor", "PopupBorderShadowColor", "PopupContentBackgroundColor",
        "PopupScrollViewBackgroundColor", "QuestionGrey", "ScrollViewBackgroundColor", "SectionSeparatorBackgroundColor",
        "SevereWarning", "TextGrey", "TimelineBadge", "TransparentModalBackground", "Warning", "White0"
    ];
    /// <summary>
    /// Each of these must resolve to a Style in every theme.
    /// </summary>
    private static readonly string[] Styles =
    [
        "ActionFlatButtonStyle", "AppointmentDetailLabelStyle", "BaseHeaderLabelStyle", "BaseLabelStyle", "BaseSubHeaderLabelStyle",
        "BuddyContentHeaderLabelStyle", "BuddyContentLabelStyle", "ContentPageStyle", "DiaryActionComboLabel", "EFormDigGroupLabelStyle",
        "EFormDigGroupSubHeaderLabelStyle", "EFormEntryStyle", "EFormGuidanceLabelStyle", "EFormRegularLabelStyle",
        "EFormSeparatorBoxViewStyle", "EFormValueLabelStyle", "EFormWarningLabelStyle", "ErrorLabel", "FlatButtonLabelStyle",
        "FlatButtonStyle", "FontSize16Style", "HelpLabel", "LeafletTitle", "MoreImagesIconStyle", "NavigationBarButtonStyle",
        "NoResultsFoundLabelStyle", "NonSfPopupActionFlatButtonStyle", "PopupBusyStyle", "PopupHeaderStyle", "RadioButtonLabel",
        "SectionHeaderLabel", "SectionLabel", "SeparatorBoxViewStyle", "SfButtonStyle", "SfFlatButtonStyle", "SpinnerStyle",
        "TabLabel", "TextLabel", "TimelineHeaderLabelStyle", "TimelineLabel", "TitleLabel", "VerticalSeparatorBoxViewStyle",
        "WarningLabelStyle"
    ];
    // Icon font families and FontAwesome glyphs.
    private static readonly string[] Texts =
    [
        "FontAwesomeProLight", "FontAwesomeProRegular", "FontAwesomeProSolid", "PopupFontAwesomeProLight", "PopupFontAwesomeProSolid",
        "Bars", "Bell", "BookOpen", "CalendarAlt", "CalendarCheck", "Camera", "CheckCircle", "ChevronDown", "ChevronLeft",
        "ChevronRight", "Comment", "CommentAltLines", "CommentCheck", "CommentLines", "CommentSmile", "EFormChevronRight", "EllipsisAlt",
        "ExclamationCircle", "ExclamationTriangle", "ExternalLink", "Eye", "EyeSlash", "FileAlt", "FileSignature", "Globe",
        "HomeAlt", "InfoCircle", "Language", "Map", "PhoneAlt", "PopupFontSelectedIcon", "ShareAlt", "SolidCircle", "Times"
    ];
    /// <summary>
    /// Each of these must resolve to an IValueConverter; the last test calls three of them.
    /// </summary>
    private static readonly string[] Converters =
    [
        "BooleanToColorConverter", "BooleanToThicknessConverter", "ImagePathToVisibilityConverter", "InverseBoolConverter",
        "MessageTypeToColorConverter", "NotNullToTrueConverter", "TrimParenthesesConverter", "TruncateTitleConverter"
    ];

    /// <summary>
    /// xUnit makes a new instance for each test, so the phone is ensured before that test's
    /// AppLook.Install reads preferences.
    /// </summary>
    public AppLookTests() => FrameworkTestKit.EnsurePhone();

    /// <summary>Preferences of a phone of the test's own, so no stored theme is met.</summary>
    private static FilePreferences NewPreferences() =>
        new(Path.Combine(Path.GetTempPath(), "badgernotes-look-tests", Guid.NewGuid().ToString("N")));

    /// <summary>
    /// The dictionary indexer also searches merged dictionaries, and it throws when a key is
    /// missing, which fails the test rather than giving null.
    /// </summary>
    private static object Resource(string key) => Application.Current!.Resources[key];

    [Fact]
    public void TheStoredThemeIsAppliedAtStartAndLightUntilOneIsChosen()
    {
        // With fresh preferences nothing is stored, so Install must fall back to the light theme.
        var preferences = NewPreferences();
        var first = AppLook.Install(preferences);
        Assert.Equal(ThemeType.Light, first.CurrentTheme);
        Assert.Equal(Colors.White, Resource("DefaultBackgroundColor"));
        // SetTheme with a value stores the choice in these preferences as well as applying it.
        first.SetTheme(ThemeType.Green);

        // A second ThemeManager over the same preferences stands in for a restart: the
        // parameterless SetTheme reads back Green.
        var restarted = new ThemeManager(preferences);
        restarted.SetTheme();

        Assert.Equal(ThemeType.Green, restarted.CurrentTheme);
        Assert.Equal(Color.FromArgb("#E4F4EF"), Resource("DefaultBackgroundColor"));
        // The earlier theme's dictionary went, so only one theme is in the app's resources.
        Assert.Single(Application.Current!.Resources.MergedDictionaries, d => d.MergedDictionaries.Any(m => m is BaseTheme));
    }

    [Fact]
    public void SwitchingTheThemeChangesWhatAnOpenEFormRowsDynamicResourcesResolveAndTellsListeners()
    {
        var themes = AppLook.Install(NewPreferences());
        var changes = 0;
        themes.AppThemeChanged += (_, _) => changes++;
        // The separator row's background comes from a dynamic resource, which only resolves once
        // the row sits under the app's resources through the page's Parent.
        var row = (Grid)new SeparatorTemplate().CreateContent();
        var page = new ContentPage { Content = row, Parent = Application.Current };
        // Before any switch, the row shows the light theme's value.
        Assert.Equal(Color.FromArgb("#FAFAFA"), row.BackgroundColor);

        Assert.True(themes.SetTheme(ThemeType.Dark));
        Assert.Equal(Color.FromArgb("#121212"), row.BackgroundColor);
        Assert.True(themes.SetTheme(ThemeType.Yellow));
        Assert.Equal(Color.FromArgb("#FFFEEB"), row.BackgroundColor);
        // Each accepted switch raises AppThemeChanged once: two switches give two events.
        Assert.Equal(2, changes);

        // A number that is no theme (a stale stored value) is not applied and changes nothing.
        Assert.False(themes.SetTheme((ThemeType)42));
        Assert.Equal(ThemeType.Yellow, themes.CurrentTheme);
        Assert.Equal(2, changes);
        // Detaching the page takes the row out of the shared Application's tree before later tests
        // run.
        page.Parent = null;
    }

    [Fact]
    public void TheThemeListNamesTheSixThemesAndMarksTheSelectedOne()
    {
        var themes = AppLook.Install(NewPreferences());
        themes.SetTheme(ThemeType.Pink);

        var list = themes.GetThemes();

        // The list is in this fixed order, and the indexes used below rely on it.
        Assert.Equal(["Light", "Dark", "Green", "Blue", "Pink", "Yellow"], list.Select(t => t.ThemeName));
        Assert.Equal(ThemeType.Pink, Assert.Single(list, t => t.IsSelected).ThemeId);
        // Index 4 is Pink and index 1 is Dark, following the order asserted above.
        Assert.Equal(Color.FromArgb("#FDF2FB"), list[4].ThemeColor);
        Assert.Equal(Color.FromArgb("#121212"), list[1].ThemeColor);
        // Yellow is the only theme whose cells have no separator.
        Assert.Equal([true, true, true, true, true, false], list.Select(t => t.HasCellSeparator));
    }

    [Fact]
    public void EveryKeyThePagesAndControlsLookUpResolvesToItsTypeInEveryTheme()
    {
        var themes = AppLook.Install(NewPreferences());
        // Each key is paired with the type its users cast it to. The query is lazy, so it is
        // enumerated again for each theme.
        var keys = Colours.Select(k => (k, typeof(Color))).Concat(Styles.Select(k => (k, typeof(Style))))
            .Concat(Texts.Select(k => (k, typeof(string)))).Concat(Converters.Select(k => (k, typeof(IValueConverter))));

        // All values of the enum are checked, so a theme added to ThemeType is tested without
        // changing this loop.
        foreach (var theme in Enum.GetValues<ThemeType>())
        {
            Assert.True(themes.SetTheme(theme));
            // A key counts as missing if it is absent or holds another type. This runs only when
            // the next line enumerates it, after this theme is set.
            var missing = keys.Where(k => !(Application.Current!.Resources.TryGetValue(k.Item1, out var value) && k.Item2.IsInstanceOfType(value)));
            // Naming the theme and key makes a failure list exactly which lookups broke in which
            // theme.
            Assert.Empty(missing.Select(k => $"{theme}: {k.Item1}"));
        }
        // MainTabsPage reads its tab icons' font through this helper; the other pages cast it to string.
        Assert.Equal("FontAwesomeProLight", ResourceHelper.GetOnPlatformNamedResourceString("FontAwesomeProLight"));
    }

    [Fact]
    public void TheConvertersTheXamlNamesTrimSubtitlesAndCutTitlesToTheScreen()
    {
        AppLook.Install(NewPreferences());
        // The local helper converts with the invariant culture and string as the target type, as a
        // label's text binding would.
        object Convert(string key, object value, string? parameter = null) =>
            ((IValueConverter)Resource(key)).Convert(value, typeof(string), parameter, CultureInfo.InvariantCulture);

        // In these cases, a value wholly in parentheses loses them, while one with text before the
        // parentheses comes back unchanged.
        Assert.Equal("English", Convert("TrimParenthesesConverter", "(English)"));
        Assert.Equal("Leaflets (English)", Convert("TrimParenthesesConverter", "Leaflets (English)"));
        // The phone's screen is 1080 pixels at 2.625 a unit: half of it holds 24 title characters.
        Assert.Equal(new string('a', 24), Convert("TruncateTitleConverter", new string('a', 40), "0.5"));
        // A title shorter than the limit for the same fraction is returned as it is.
        Assert.Equal("Short title", Convert("TruncateTitleConverter", "Short title", "0.5"));
        // Only null gives false: an empty string still counts as a value.
        Assert.Equal(false, Convert("NotNullToTrueConverter", null!));
        Assert.Equal(true, Convert("NotNullToTrueConverter", ""));
    }
}
