/*
 * Drives the started, signed-in app with text commands through phone.RunAsync. It waits for pages
 * with ShownAsync and for loaded data with WaitForAsync polls, and reads view-model values by
 * property paths with list indexes, such as ReportSummaryItems[1].Title. Server effects are read
 * through Server, which hands the Pregnancy record of the server state to a lambda via
 * phone.Server. The xUnit collection shares one fixture, so the tests that change server data
 * (J18, J19, J25) put the seeded values back in finally, under a lock on phone.State. Count and
 * Shown turn screen values into counts and label texts for the assertions.
 */
using BadgerNotes.Device;
using BadgerNotes.Resources.Strings;
using BadgerNotes.Tests.Start;
using Priderel.PatientPortal.ServiceModels.MotherRegistrationDetailsDataItemGroup;
using Prism.Navigation;

namespace BadgerNotes.Tests.Jobs;

/// <summary>
/// The jobs of the record, library and messages (J16–J19, J24, J25), and the conversations' draft rule: the app started from MauiProgram
/// on the phone and signed in as the seeded patient, driven through the host's commands.
/// </summary>
[Collection(PhoneAppCollection.Name)]
public class LibraryJobTests(PhoneAppFixture phone)
{
    /// <summary>
    /// Pregnancy is the key of the server record that Server reads, and it is also the entity id in
    /// J24's GP access address. BabyDiary is compared with care record ids, so that record is found
    /// by identity and not by its position in a list.
    /// </summary>
    private static readonly Guid Pregnancy = new("22222222-2222-2222-2222-222222222221"), BabyDiary = new("44444444-4444-4444-4444-444444444441");

    /// <summary>
    /// Some callers ignore the record and read a field of an object they already hold, so that read
    /// still goes through phone.Server like the rest.
    /// </summary>
    private T Server<T>(Func<PortalServer.Record, T> read)
    {
        return phone.Server(s => read(s.Records[Pregnancy]));
    }

    /// <summary>
    /// Null, or a value that is not an ICollection, counts as 0. A list that has not loaded yet
    /// therefore keeps a WaitForAsync condition false instead of throwing.
    /// </summary>
    private int Count(string list) => (phone.Screen.Read(list) as System.Collections.ICollection)?.Count ?? 0;

    // The texts the visible page's labels show.
    private List<string> Shown() => phone.Screen.VisiblePage!.GetVisualTreeDescendants().OfType<Label>().Select(label => label.Text).ToList();

    private async Task SignedInAsync()
    {
        await phone.StartAsync();
        await phone.SignInAsync();
    }

    [Fact]
    public async Task J16_TheRecordTabListsTheReportTypesAndAScanOfTwoIsChosenAndRead()
    {
        await SignedInAsync();
        await phone.RunAsync("tab My record");
        await phone.WaitForAsync(() => Count("ReportSummaryItems") == 2, "the report types");
        Assert.Equal(("Scan reports", 2), ((string)phone.Screen.Read("ReportSummaryItems[1].Title")!, (int)phone.Screen.Read("ReportSummaryItems[1].ReportCount")!));

        await phone.RunAsync("tap ViewReportOfTypeCommand ReportSummaryItems[1]");
        await phone.ShownAsync("ReportsOfSameTypePage");
        await phone.WaitForAsync(() => Count("ReportsList") == 2, "the scan reports");
        Assert.Equal(["Dating scan", "Anomaly scan"], ((IEnumerable<Models.Reports.ReportModel>)phone.Screen.Read("ReportsList")!).Select(report => report.Title));

        // Index 1 is the anomaly scan, given the dating-then-anomaly order just asserted, and the
        // title check below relies on that.
        await phone.RunAsync("tap ViewReportCommand ReportsList[1]");
        await phone.ShownAsync("ReportPage");
        // The HTML arrives after the page shows, so the test polls for a sentence of the report
        // instead of reading it once.
        await phone.WaitForAsync(() => phone.Screen.Read("HtmlContent") is string html && html.Contains("The placenta is clear of the cervix."), "the report");
        Assert.Equal("Anomaly scan", phone.Screen.Read("Title"));

        // Alfie's baby diary lists its report in its Reports tab, chosen, then after the PIN, then after a theme change.
        async Task BabyDiaryReportListedAsync()
        {
            // True only when the care plan is on top with the BabyDiary record selected. The
            // property pattern fails while SelectedCareRecord is null or is another record.
            await phone.WaitForAsync(() => phone.Screen.Top == "CarePlanPage" && phone.Screen.Read("SelectedCareRecord") is Models.CareRecord.CareRecordModel { Id: var id } && id == BabyDiary, "the baby diary");
            await phone.RunAsync("tab Reports");
            await phone.WaitForAsync(() => Count("ReportSummaryItems") == 1, "the baby care record");
        }
        var records = ((IEnumerable<Models.CareRecord.CareRecordModel>)phone.Screen.Read("CareRecords")!).ToList();
        await phone.RunAsync($"tap NavigateToCareRecordCommand CareRecords[{records.FindIndex(record => record.Id == BabyDiary)}]");
        await BabyDiaryReportListedAsync();
        // Restarting on the same phone brings up the PIN page, and the check after it shows that
        // the chosen record survives the restart.
        await phone.StartAsync(samePhone: true);
        await phone.ShownAsync("EnterPinPage");
        await phone.RunAsync($"type Pin {PhoneAppFixture.JanePin}", "tap NextCommand");
        await BabyDiaryReportListedAsync();
        // Menu index 7 is the entry the people and settings tests call Settings, and its
        // Notifications.Items[1] opens the colour page.
        await phone.RunAsync("tap NavigateToFlyoutRouteCommand FlyoutNavigationItems[7]", "tap NavigateToPageCommand Notifications.Items[1]");
        await phone.ShownAsync("SettingsColorPage");
        // ConfirmCommand accepts the restart prompt that the theme change raises, before the
        // record is checked a third time.
        await phone.RunAsync("tap SetThemeCommand AppThemes[1]", "tap ConfirmCommand");
        await BabyDiaryReportListedAsync();
    }

    [Fact]
    public async Task J17_ALibraryIsBrowsedAsATreeInPolishAndSearchedAndAGlossaryTermRead()
    {
        await SignedInAsync();
        await phone.RunAsync("tab Library");
        await phone.WaitForAsync(() => Count("LibraryKnibbletGroups") == 1, "the leaflet libraries");
        await phone.RunAsync("tap ViewLibraryCommand LibraryKnibbletGroups[0]");
        await phone.ShownAsync("LeafletsTreeViewPage");
        await phone.WaitForAsync(() => Count("DataSource") == 2, "the library's headings");
        Assert.Equal(["English", "Polish"], ((IEnumerable<Models.Language>)phone.Screen.Read("SupportedLanguages")!).Select(language => language.Name));

        // In Polish a heading opened shows the translated leaflet and the rest in English; the translation opens in Polish.
        await phone.RunAsync("type SelectedLanguage SupportedLanguages[1]", "press Early pregnancy");
        // Shown reads every label on the visible page, so both the translated title and an
        // untranslated one must be on screen.
        Assert.Contains("Zdrowe odżywianie w ciąży", Shown());
        Assert.Contains("Folic acid and vitamin D", Shown());
        await phone.RunAsync("press Zdrowe odżywianie w ciąży");
        // Only the last address the host's browser recorded is compared. While nothing has been
        // opened, LastOrDefault with ?. gives null and the poll goes on.
        await phone.WaitForAsync(() => Phone.Browser.Opened.LastOrDefault()?.ToString() == "https://www.nhs.uk/pregnancy/keeping-well/have-a-healthy-diet/?lang=pl", "the leaflet");

        // A search that finds nothing says so; another finds its leaflet under its heading.
        await phone.RunAsync("tap SearchCommand twins");
        // HasNoLeaflets and the heading count are read together: (true, 0) when nothing matches,
        // and (false, 1) when the hits sit under one heading.
        Assert.Equal((true, 0), ((bool)phone.Screen.Read("HasNoLeaflets")!, Count("DataSource")));
        await phone.RunAsync("tap SearchCommand vitamin");
        Assert.Equal((false, 1), ((bool)phone.Screen.Read("HasNoLeaflets")!, Count("DataSource")));
        Assert.Contains("Folic acid and vitamin D", Shown());

        await phone.RunAsync("back", "tab Glossary");
        await phone.WaitForAsync(() => Count("GlossaryTerms") == 4, "the glossary");
        await phone.RunAsync("tap ShowGlossaryItemCommand GlossaryTerms[0]");
        await phone.ShownAsync("GlossarySectionPopup");
        Assert.Contains("The fluid that surrounds your baby in the womb.", phone.Screen.PopupText);
    }

    [Fact]
    public async Task J18_AnUnreadMessageIsReadInTheInboxAndMarkedReadThere()
    {
        var reminder = Server(record => record.Messages.Single(message => message.Title == "Appointment reminder"));
        // The reminder is made unread before the app starts, so the bell counts one unread
        // message. Writes to the shared state take the lock on phone.State, and finally writes the
        // same value so the message is left unread however the test ends.
        lock (phone.State) reminder.IsRead = false;
        try
        {
            await SignedInAsync();
            await phone.WaitForAsync(() => (string?)phone.Screen.Read("UnreadMessagesCount") == "1", "one unread message");

            await phone.RunAsync("tap OpenMessageInboxCommand");
            await phone.ShownAsync("MessageInboxPage");
            await phone.WaitForAsync(() => Count("MessageList") == 3, "the inbox");
            Assert.Equal((reminder.Title, false), (phone.Screen.Read("MessageList[0].Title"), phone.Screen.Read("MessageList[0].IsRead")));
            await phone.RunAsync("tap ViewMessageCommand MessageList[0]");
            await phone.ShownAsync("MessagePage");
            Assert.Equal(reminder.Content, phone.Screen.Read("Message.Content"));

            await phone.RunAsync("back");
            // Going back from the message is what marks it read. The server's flag is polled
            // through Server on the reminder already held.
            await phone.WaitForAsync(() => Server(_ => reminder.IsRead), "the message read on the server");
            Assert.Equal(true, phone.Screen.Read("MessageList[0].IsRead"));
            await phone.RunAsync("tap BackCommand");
            await phone.WaitForAsync(() => (string?)phone.Screen.Read("UnreadMessagesCount") == "0", "no unread message");
        }
        finally
        {
            lock (phone.State) reminder.IsRead = false;
        }
    }

    [Fact]
    public async Task J19_TheOpenConversationIsEditedAndSentOnceItsMessageIsNotEmpty()
    {
        // Single throws unless exactly one server conversation is editable. Its form is kept in
        // seeded so that finally can put it back.
        var open = Server(record => record.Conversations.Single(conversation => conversation.IsEditable));
        var seeded = open.DIGViewModel;
        // Reads the message as the server stores it: the first line item of the second child of
        // the form's first group. It reads open.DIGViewModel on each call, so it sees a form that
        // a save has replaced.
        string Sent() => Server(_ => ((MaternityDIGLine)open.DIGViewModel.Groups[0].Kids[1]).LineItems[0].StoredStringWorking);
        try
        {
            await SignedInAsync();
            await phone.RunAsync("tab Conversations");
            await phone.WaitForAsync(() => phone.Screen.Read("AntenatalConversation.CurrentConversation.PageTitle") is "Antenatal conversation", "the conversations");

            // A reviewed conversation opens as itself, read-only.
            await phone.RunAsync("tap ViewCommand AntenatalConversation.Conversations[0]");
            await phone.ShownAsync("ConversationModifyPage");
            await phone.WaitForAsync(() => Count("DigFields") == 3, "the reviewed conversation");
            Assert.Equal(("Is it safe to keep swimming at 18 weeks?", true), (phone.Screen.Read("DigFields[2].Value"), phone.Screen.Read("IsDigReadonly")));
            await phone.RunAsync("tap CancelCommand");
            await phone.ShownAsync("ConversationListPage");

            await phone.RunAsync("tap ModifyCommand AntenatalConversation.CurrentConversation");
            await phone.ShownAsync("ConversationModifyPage");
            await phone.WaitForAsync(() => Count("DigFields") == 3, "the conversation");

            // An emptied message is not sent: the page stays and marks it.
            await phone.RunAsync("press Your message", "type Text", "tap ConfirmCommand", "tap SaveCommand");
            // "type Text" with nothing after it empties the field. Sent then shows that the server
            // still holds the seeded text, not only that the page stayed.
            Assert.Equal(("ConversationModifyPage", false), (phone.Screen.Top, phone.Screen.Read("DigFields[2].IsValid")));
            Assert.Equal("I have had some heartburn in the evenings.", Sent());

            await phone.RunAsync("press Your message", "type Text Is heartburn normal at 20 weeks?", "tap ConfirmCommand", "tap SaveCommand");
            await phone.ShownAsync("ConversationListPage");
            Assert.Equal("Is heartburn normal at 20 weeks?", Sent());
        }
        finally
        {
            // Restores the seeded form whether or not a save happened, so the other tests sharing
            // the server see it.
            lock (phone.State) open.DIGViewModel = seeded;
        }
    }

    [Fact]
    public async Task ADraftLeftInOneConversationTypeIsNotShownInAnother()
    {
        await SignedInAsync();
        await phone.RunAsync("tab Conversations");
        await phone.WaitForAsync(() => phone.Screen.Read("AntenatalConversation.CurrentConversation.PageTitle") is "Antenatal conversation", "the conversations");
        // The word builds both the path and the title. For example, "Birth" taps
        // BirthConversation.CurrentConversation and waits for three fields under the title "Birth
        // conversation".
        async Task OpenAsync(string conversation)
        {
            await phone.RunAsync($"tap ModifyCommand {conversation}Conversation.CurrentConversation");
            await phone.ShownAsync("ConversationModifyPage");
            await phone.WaitForAsync(() => Count("DigFields") == 3 && (string?)phone.Screen.Read("Title") == $"{conversation} conversation", conversation);
        }
        await OpenAsync("Antenatal");
        await phone.RunAsync("press Your message", "type Text Can I fly at 30 weeks?", "tap ConfirmCommand", "tap CancelCommand");
        await phone.ShownAsync("ConversationListPage");

        await OpenAsync("Birth");
        // The antenatal text was confirmed into the form and then cancelled without SaveCommand.
        // FormHasChanges is false here and true when the antenatal form reopens, which shows that
        // the draft stays with its own type.
        Assert.Equal(false, phone.Screen.Read("FormHasChanges"));
        await phone.RunAsync("tap CancelCommand");
        await OpenAsync("Antenatal");
        Assert.Equal(true, phone.Screen.Read("FormHasChanges"));
    }

    [Fact]
    public async Task J24_NotesAreSharedWithTheGpAChartOpensAsAPdfOnlineAndComingSoonGoesBack()
    {
        await SignedInAsync();
        await phone.RunAsync("tap NavigateToFlyoutRouteCommand FlyoutNavigationItems[2]");
        await phone.ShownAsync("ExternalLinkPage");
        Assert.Equal(AppResources.ShareNotesWithGpPageTitle, phone.Screen.Read("Title"));
        await phone.RunAsync("tap OpenWebsiteCommand");
        // The address is the fixture's BaseUrl plus the GP access path, with the Pregnancy id as
        // the entity.
        await phone.WaitForAsync(() => Phone.Browser.Opened.LastOrDefault()?.ToString() == $"{phone.BaseUrl}ManageGPAccess?entityId={Pregnancy}", "the GP access page");
        await phone.RunAsync("tap BackCommand", "tab Library", "tap ViewLibraryCommand LibraryKnibbletGroups[0]", "press Tests and scans");

        // Offline the chart can't be had: the app says so.
        await phone.RunAsync("offline", "press Fetal growth chart");
        Assert.Contains(AppResources.GeneralOfflineWarning, phone.Screen.PopupText);
        await phone.RunAsync("tap ConfirmCommand", "online", "press Fetal growth chart");
        await phone.ShownAsync("PdfViewerPage");
        await phone.WaitForAsync(() => phone.Screen.Read("PdfDocumentStream") is Stream { Length: > 0 }, "the PDF");
        Assert.Equal("Fetal growth chart", phone.Screen.Read("Title"));
        await phone.RunAsync("tap BackCommand");

        // Nothing in the app opens the coming-soon page yet: it is opened by its route, as a link would.
        await Phone.DispatcherProvider.Dispatcher.UiThread.InvokeAsync(() => phone.Get<INavigationService>().NavigateAsync("ComingSoonPage"));
        // The route was navigated on the dispatcher's UI thread just above. ContinueCommand then
        // leads back to the leaflets tree.
        await phone.ShownAsync("ComingSoonPage");
        await phone.RunAsync("tap ContinueCommand");
        await phone.ShownAsync("LeafletsTreeViewPage");
    }

    [Fact]
    public async Task J25_TheAntenatalQuestionnaireIsFilledInAndSentOnceItsRatingIsGiven()
    {
        // Single throws unless exactly one questionnaire has that name. Its form is kept so that
        // finally can put it back along with the submitted flag.
        var antenatal = Server(record => record.Questionnaires.Single(questionnaire => questionnaire.Questionnaire.QuestionnaireName == "Your antenatal care"));
        var seeded = antenatal.DIGViewModel;
        try
        {
            await SignedInAsync();
            await phone.RunAsync("tap NavigateToFlyoutRouteCommand FlyoutNavigationItems[3]");
            await phone.ShownAsync("FeedbackListPage");
            await phone.WaitForAsync(() => Count("FeedbackQuestionnaires") == 1, "the questionnaires");
            await phone.RunAsync("tap SelectCommand FeedbackQuestionnaires[0]");
            await phone.ShownAsync("FeedbackModifyPage");
            await phone.WaitForAsync(() => Count("DigFields") == 3, "the questionnaire");

            // A comment without the rating it needs is not sent.
            await phone.RunAsync("press Anything you would like to tell us?", "type Text Kind midwives.", "tap ConfirmCommand", "tap SaveCommand");
            // Field 1 is the rating. With only the comment typed, the page stays, the rating is
            // marked invalid and the server has nothing submitted.
            Assert.Equal(("FeedbackModifyPage", false, false), (phone.Screen.Top, phone.Screen.Read("DigFields[1].IsValid"), Server(_ => antenatal.Questionnaire.HasBeenSubmitted)));

            await phone.RunAsync("press How would you rate your antenatal care?", "tap SelectCommand Items[1]", "tap ConfirmCommand", "tap SaveCommand");
            await phone.ShownAsync("FeedbackListPage");
            await phone.WaitForAsync(() => phone.Screen.Read("IsNoQuestionnairesVisible") is true, "no questionnaire left");
            Assert.True(Server(_ => antenatal.Questionnaire.HasBeenSubmitted));
        }
        finally
        {
            // Both the flag and the form go back under the lock, so the questionnaire is listed
            // again for the other tests.
            lock (phone.State)
            {
                antenatal.Questionnaire.HasBeenSubmitted = false;
                antenatal.DIGViewModel = seeded;
            }
        }
    }
}
