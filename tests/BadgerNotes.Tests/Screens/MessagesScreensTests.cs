using BadgerNotes.Data.Models.Dal;
using BadgerNotes.Device;
using BadgerNotes.Models.CareRecord;
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.Services.Interfaces;
using BadgerNotes.Tests.Server;
using BadgerNotes.ViewModels;
using BadgerNotes.Views;
using Microsoft.Maui.Networking;
using Newtonsoft.Json;
using Priderel.PatientPortal.ServiceModels.MotherRegistrationDetailsDataItemGroup;
using Priderel.Shared.Mobile.Framework.CustomControls.EForms.Models;
using Prism.Ioc;
using Prism.Navigation;
using static BadgerNotes.Tests.Screens.LibraryScreensTests;

namespace BadgerNotes.Tests.Screens;

/// <summary>
/// The rules of the messages, conversations and feedback screens (area 5), through the app's
/// pages against the server stand-in: a message read offline waits in the queue the reconnect
/// sends, a conversation is sent only when its form is valid, and feedback is offered only for
/// the questionnaires that can still be filled in.
/// </summary>
[Collection(ScreensCollection.Name)]
public class MessagesScreensTests(ScreensFixture screens)
{
    private const string OfflineReadMessages = "OfflineReadMessages";

    private async Task OpenAsync(string page, NavigationParameters? parameters = null)
    {
        screens.Register(r =>
        {
            r.RegisterForNavigation<MessageInboxPage, MessageInboxPageViewModel>();
            r.RegisterForNavigation<MessagePage, MessagePageViewModel>();
            r.RegisterForNavigation<ConversationListPage, ConversationListPageViewModel>();
            r.RegisterForNavigation<ConversationModifyPage, ConversationModifyPageViewModel>();
            r.RegisterForNavigation<FeedbackListPage, FeedbackListPageViewModel>();
            r.RegisterForNavigation<FeedbackModifyPage, FeedbackModifyPageViewModel>();
        });
        await screens.ResetAsync();
        await screens.SignInAsync();
        // As on a fresh start of the app: no earlier test's refresh holds this page's back.
        screens.Get<IAppInstanceService>().LastRefreshedUtc.Clear();
        await screens.NavigateAsync("/NavigationPage/" + page, parameters);
    }

    private T Server<T>(Func<PortalServer.Record, T> read)
    {
        lock (screens.State) return read(screens.State.Records[PortalFixture.Pregnancy]);
    }

    [Fact]
    public async Task AMessageReadOfflineIsShownReadAndQueuedUnsentUntilTheReconnectSendsIt()
    {
        var reminder = Server(record => record.Messages.Single(message => message.Title == "Appointment reminder"));
        lock (screens.State) reminder.IsRead = false;
        try
        {
            await OpenAsync(nameof(MessageInboxPage), new NavigationParameters { { "selectedEntityId", PortalFixture.Pregnancy } });
            var inbox = screens.TopViewModel<MessageInboxPageViewModel>();
            await Until(() => inbox.MessageList?.Count == 3);
            var unread = inbox.MessageList.Single(message => !message.IsRead);

            Phone.Connectivity.NetworkAccess = NetworkAccess.None;
            inbox.ViewMessageCommand.Execute(unread);
            await Until(() => Phone.Preferences.Get(OfflineReadMessages, "") != "");
            Assert.Equal("Appointment reminder", screens.TopViewModel<MessagePageViewModel>().Message.Title);
            Assert.True(unread.IsRead);
            Assert.True((await screens.Get<IMessageInboxService>().GetOfflineMessageInbox()).Single(message => message.Id == unread.Id).IsRead);
            Assert.False(Server(_ => reminder.IsRead));

            // Back online, the reconnect (MauiProgram) marks each queued message read on the server.
            Phone.Connectivity.NetworkAccess = NetworkAccess.Internet;
            var queued = Assert.Single(JsonConvert.DeserializeObject<List<Message>>(Phone.Preferences.Get(OfflineReadMessages, ""))!);
            Assert.True(await screens.Get<IMessageInboxService>().MarkAsRead(PortalFixture.Pregnancy, queued, PortalFixture.Ct));
            Assert.True(Server(_ => reminder.IsRead));
        }
        finally
        {
            Phone.Connectivity.NetworkAccess = NetworkAccess.Internet;
            Phone.Preferences.Set(OfflineReadMessages, "");
            lock (screens.State) reminder.IsRead = false;
        }
    }

    [Fact]
    public async Task AConversationIsSentOnlyOnceItsRequiredAnswersAreGiven()
    {
        var open = Server(record => record.Conversations.Single(conversation => conversation.IsEditable));
        var seeded = open.DIGViewModel;
        string Sent() => Server(_ => ((MaternityDIGLine)open.DIGViewModel.Groups[0].Kids[1]).LineItems[0].StoredStringWorking);
        try
        {
            await OpenAsync(nameof(ConversationListPage), new NavigationParameters { { "selectedEntityId", PortalFixture.Pregnancy }, { "careRecordType", CareRecordType.MaternityNotes } });
            var conversations = screens.TopViewModel<ConversationListPageViewModel>();
            await Until(() => conversations.AntenatalConversation != null && !conversations.Busy);
            conversations.ModifyCommand.Execute(conversations.AntenatalConversation.CurrentConversation);
            await Until(() => screens.TopPage is ConversationModifyPage && screens.TopViewModel<ConversationModifyPageViewModel>().DigFields.Count == 3);
            var editor = screens.TopViewModel<ConversationModifyPageViewModel>();
            var before = Sent();
            var message = editor.DigFields.Single(field => field.FieldName == "LineMessage");
            Assert.False(editor.SaveCommand.CanExecute(null));

            message.Value = " ";
            editor.SaveCommand.Execute(null);
            await Until(() => !editor.Busy);
            Assert.Equal((false, before), (message.IsValid, Sent()));
            Assert.IsType<ConversationModifyPage>(screens.TopPage);

            message.Value = "Is heartburn normal at 30 weeks?";
            message.IsValid = true;
            editor.SaveCommand.Execute(null);
            await Until(() => screens.TopPage is ConversationListPage);
            Assert.Equal("Is heartburn normal at 30 weeks?", Sent());
        }
        finally
        {
            lock (screens.State) open.DIGViewModel = seeded;
        }
    }

    [Fact]
    public async Task FeedbackIsOfferedOnlyForQuestionnairesThatAreAvailableAndNotYetSent()
    {
        var antenatal = Server(record => record.Questionnaires.Single(questionnaire => questionnaire.Questionnaire.QuestionnaireName == "Your antenatal care"));
        var seeded = antenatal.DIGViewModel;
        try
        {
            await OpenAsync(nameof(FeedbackListPage));
            var feedback = screens.TopViewModel<FeedbackListPageViewModel>();
            await Until(() => !feedback.IsRefreshing);
            Assert.Equal(["Your antenatal care"], feedback.FeedbackQuestionnaires.Select(questionnaire => questionnaire.Title));
            Assert.Equal((true, false), (feedback.IsFeedbackListVisible, feedback.IsNoQuestionnairesVisible));

            feedback.SelectCommand.Execute(feedback.FeedbackQuestionnaires[0]);
            await Until(() => screens.TopPage is FeedbackModifyPage && screens.TopViewModel<FeedbackModifyPageViewModel>().DigFields.Count == 3);
            var questionnaire = screens.TopViewModel<FeedbackModifyPageViewModel>();
            var rating = questionnaire.DigFields.Single(field => field.FieldName == "LineRating");
            rating.Value = rating.Picklist.Cast<EditablePickerItemModel>().Select(choice => new EditablePickerItemModel { ItemId = choice.ItemId, ItemValue = choice.ItemValue, IsSelected = choice.ItemId == "Good" }).ToList();
            questionnaire.SaveCommand.Execute(null);

            await Until(() => screens.TopPage is FeedbackListPage && !feedback.IsRefreshing);
            Assert.True(Server(_ => antenatal.Questionnaire.HasBeenSubmitted));
            Assert.Empty(feedback.FeedbackQuestionnaires);
            Assert.Equal((false, true), (feedback.IsFeedbackListVisible, feedback.IsNoQuestionnairesVisible));
        }
        finally
        {
            lock (screens.State)
            {
                antenatal.Questionnaire.HasBeenSubmitted = false;
                antenatal.DIGViewModel = seeded;
            }
        }
    }
}
