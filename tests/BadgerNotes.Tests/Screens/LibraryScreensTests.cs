/*
 * Opens the reports, library and leaflets pages through Prism navigation on a signed-in app and
 * drives their view models directly. Asynchronous loads are awaited with the polling helper Until.
 * Every test goes through OpenAsync, which registers the three pages, resets, signs in, clears the
 * app's record of last refreshes and navigates with parameters built by Record. The glossary test
 * adds a knibblet to the shared server state and removes it in a finally block, locking the state
 * both times.
 */
using BadgerNotes.Device;
using BadgerNotes.Models.CareRecord;
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.Services.Interfaces;
using BadgerNotes.Tests.Server;
using BadgerNotes.ViewModels;
using BadgerNotes.Views;
using Prism.Ioc;
using Prism.Navigation;
using ReferenceLibraryXPlatform;
using Syncfusion.Maui.TabView;

namespace BadgerNotes.Tests.Screens;

/// <summary>
/// The rules of the reports and library screens (area 5), through the app's pages against the
/// server stand-in: which report types a baby record shows, the leaflets in a language and a search emptied,
/// and the glossary's search and its grouping by first letter.
/// </summary>
[Collection(ScreensCollection.Name)]
public class LibraryScreensTests(ScreensFixture screens)
{
    /// <summary>
    /// Library ids: the first is passed as the leaflets page's primary library, the second is named
    /// in the added glossary term's related libraries.
    /// </summary>
    private static readonly Guid PregnancyLeaflets = new("aaaaaaaa-aaaa-aaaa-aaaa-aaaaaaaaaaa1"), MaternityGlossary = new("aaaaaaaa-aaaa-aaaa-aaaa-aaaaaaaaaaa3");

    /// <summary>
    /// Builds the parameters a care record page is opened with; report access is off unless asked
    /// for.
    /// </summary>
    private static NavigationParameters Record(Guid entityId, CareRecordType careRecordType, bool hasBabyCareRecordReportsAccess = false) => new()
    {
        { "selectedEntityId", entityId }, { "careRecordType", careRecordType }, { "hasBabyCareRecordReportsAccess", hasBabyCareRecordReportsAccess }
    };

    private async Task OpenAsync(string page, NavigationParameters parameters)
    {
        screens.Register(r =>
        {
            r.RegisterForNavigation<ReportsPage, ReportsPageViewModel>();
            r.RegisterForNavigation<LibraryPage, LibraryPageViewModel>();
            r.RegisterForNavigation<LeafletsPage, LeafletsPageViewModel>();
        });
        // Reset and sign-in run on every open, so each test starts signed in from the same state.
        await screens.ResetAsync();
        await screens.SignInAsync();
        // As on a fresh start of the app: no earlier test's refresh holds this page's back.
        screens.Get<IAppInstanceService>().LastRefreshedUtc.Clear();
        // The path starts with a slash, so Prism replaces the whole navigation stack with a
        // NavigationPage holding the page.
        await screens.NavigateAsync("/NavigationPage/" + page, parameters);
    }

    [Fact]
    public async Task ReportTypesOfABabyRecordAreShownOnlyWhenTheUserHasAccessToItsReports()
    {
        // Opens the reports page for the given record, waits until it stops being busy and lists
        // each report type as its title with its count in brackets.
        async Task<List<string>> ReportTypes(NavigationParameters record)
        {
            await OpenAsync(nameof(ReportsPage), record);
            var reports = screens.TopViewModel<ReportsPageViewModel>();
            await Until(() => !reports.Busy);
            return reports.ReportSummaryItems.Select(type => $"{type.Title} ({type.ReportCount})").ToList();
        }

        // Without report access the baby diary record shows no report types; with it, one type
        // holding one report.
        Assert.Empty(await ReportTypes(Record(PortalFixture.BabyDiary, CareRecordType.BabyDiary)));
        Assert.Equal(["Baby care record (1)"], await ReportTypes(Record(PortalFixture.BabyDiary, CareRecordType.BabyDiary, hasBabyCareRecordReportsAccess: true)));
    }

    [Fact]
    public async Task LeafletsAreShownInTheChosenLanguageWithTheirEnglishOnesAndNarrowedByASearch()
    {
        var library = Record(PortalFixture.Pregnancy, CareRecordType.MaternityNotes);
        library.Add("PrimaryLibraryId", PregnancyLeaflets);
        library.Add("viewTitle", "Pregnancy leaflets");
        await OpenAsync(nameof(LeafletsPage), library);
        var leaflets = screens.TopViewModel<LeafletsPageViewModel>();
        // Titles of the first group, or an empty list while the groups are still null.
        List<string> Titles() => leaflets.LeafletKnibbletGroups?[0].Items.Select(item => item.Title).ToList() ?? [];
        List<string> english = ["Healthy eating in pregnancy", "Folic acid and vitamin D", "Your 20-week screening scan", "Screening tests for you and your baby", "Fetal growth chart"];

        // The five English leaflets load in this order before any language is chosen.
        await Until(() => Titles().SequenceEqual(english));
        Assert.Equal(["eng", "pol"], leaflets.SupportedLanguages.Select(language => language.ISO_639_3_Code));
        // English is selected at first, and the language selector shows.
        Assert.Equal(("eng", true), (leaflets.SelectedLanguage.ISO_639_3_Code, leaflets.ShouldShowLanguageSelector));

        // A translated leaflet takes the English one's place and links to it; the others stay English.
        leaflets.SelectedLanguage = leaflets.SupportedLanguages.Single(language => language.ISO_639_3_Code == "pol");
        await Until(() => Titles()[0] == "Zdrowe odżywianie w ciąży");
        // The first item is now the Polish leaflet, marked localized and naming both its own
        // language and the English one.
        var polish = leaflets.LeafletKnibbletGroups[0].Items[0];
        Assert.Equal((true, "Polish", "English"), (polish.IsLocalized, polish.LanguageName, polish.DefaultLanguageName));
        Assert.Equal(english.Skip(1), Titles().Skip(1));
        // Opening by the English item's id sends the phone's browser to the English leaflet's
        // address.
        leaflets.OpenLeafletCommand.Execute(polish.DefaultLanguageItemIdString);
        await Until(() => Phone.Browser.Opened.LastOrDefault()?.ToString() == "https://www.nhs.uk/pregnancy/keeping-well/have-a-healthy-diet/");

        leaflets.SearchCommand.Execute("twins");
        // No leaflet matches twins, so the list empties and the no-leaflets state is set.
        await Until(() => leaflets.HasNoLeaflets && Titles().Count == 0);
        // Emptying the search box (the page's search view) shows them all again.
        leaflets.SearchText = string.Empty;
        await Until(() => Titles().Count == 5 && !leaflets.HasNoLeaflets);
    }

    [Fact]
    public async Task GlossaryTermsAreGroupedByFirstLetterWithSeparatorsInsideAGroupAndFoundByAllTheWordsSearched()
    {
        var amniotomy = new Knibblet
        {
            Id = Guid.NewGuid(), Title = "Amniotomy", LanguageCode = "eng", KnibbletType = KnibbletType.Topic, RelatedLibraryIds = [MaternityGlossary],
            LastUpdatedUtc = DateTime.UtcNow, HTMLContent = "<p>Breaking the waters.</p>"
        };
        // The server state is changed under a lock on it, as is the removal in the finally block.
        lock (screens.State) screens.State.Knibblets.Add(amniotomy);
        try
        {
            await OpenAsync(nameof(LibraryPage), Record(PortalFixture.Pregnancy, CareRecordType.MaternityNotes));
            // The record's preferences, stored as choosing the record stores them: the glossary shows its terms only for a location with glossary libraries.
            await screens.Get<IPreferencesService>().GetMaternityPreferencesAsync(PortalFixture.Pregnancy, PortalFixture.Ct, forceRefresh: true);
            // The library page's tab view is found in its visual tree; its second tab, index 1,
            // holds the glossary.
            var tabs = screens.TopPage!.GetVisualTreeDescendants().OfType<SfTabView>().Single();
            var glossary = Assert.IsType<GlossaryViewModel>(tabs.Items[1].Content.BindingContext);
            List<(string, string, bool)> Terms() => glossary.GlossaryTerms?.Select(term => (term.GroupName, term.Title, term.HasCellSeparator)).ToList() ?? [];

            // Selecting that tab starts the glossary load, which the wait covers.
            tabs.SelectedIndex = 1;
            await Until(() => Terms().Count == 5);
            // Terms are grouped by first letter. Only A has two terms, and only the first of them
            // has a separator, so a separator marks a term followed by another in the same group.
            Assert.Equal([("A", "Amniotic fluid", true), ("A", "Amniotomy", false), ("B", "Braxton Hicks contractions", false), ("C", "Cervix", false),
                ("E", "Estimated due date (EDD)", false)], Terms());

            // The words may come in any order and the brackets do not stop the match. Both words
            // occur in Amniotic fluid, which, now alone in its group, has no separator.
            glossary.SearchCommand.Execute("fluid (amniotic)");
            Assert.Equal([("A", "Amniotic fluid", false)], Terms());
            // No term holds both amnio and cervix, so every word must match and the search finds
            // nothing.
            glossary.SearchCommand.Execute("amnio cervix");
            Assert.Equal((0, true), (Terms().Count, glossary.NoSearchResults));
            // Clearing the filter brings back all five terms and resets the no-results flag.
            glossary.ClearFilterCommand.Execute(null);
            Assert.Equal((5, false), (Terms().Count, glossary.NoSearchResults));
        }
        finally
        {
            lock (screens.State) screens.State.Knibblets.Remove(amniotomy);
        }
    }

    /// <summary>
    /// Polls done up to 50 times, 100 ms apart, about five seconds in all, then asserts it once
    /// more. A condition that became true during the last delay passes, and one still false fails
    /// the test.
    /// </summary>
    internal static async Task Until(Func<bool> done)
    {
        for (var wait = 0; wait < 50 && !done(); wait++)
            await Task.Delay(100);
        Assert.True(done());
    }
}
