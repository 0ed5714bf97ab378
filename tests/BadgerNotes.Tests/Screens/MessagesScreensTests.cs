/*
 * Opens the inbox for the pregnancy record after making the server's appointment reminder unread.
 * It then goes offline and views that message. It checks that the message shows read locally and
 * in the offline inbox, that it is queued as JSON in preferences, and that the server copy stays
 * unread. Back online, it passes the queue to MarkAsRead and checks the server. A finally block
 * restores the network, empties the queue and resets the flag, because the phone and server state
 * are shared.
 */
using BadgerNotes.Data.Models.Dal;
using BadgerNotes.Device;
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.Services.Interfaces;
using BadgerNotes.Tests.Server;
using BadgerNotes.ViewModels;
using BadgerNotes.Views;
using Microsoft.Maui.Networking;
using Newtonsoft.Json;
using Prism.Ioc;
using Prism.Navigation;
using static BadgerNotes.Tests.Screens.LibraryScreensTests;

namespace BadgerNotes.Tests.Screens;

/// <summary>
/// The rules of the messages screens (area 5), through the app's pages against the server
/// stand-in: a message read offline waits in the queue the reconnect sends.
/// </summary>
[Collection(ScreensCollection.Name)]
public class MessagesScreensTests(ScreensFixture screens)
{
    /// <summary>
    /// The preferences key the app keeps offline reads under, as a JSON list of Message.
    /// </summary>
    private const string OfflineReadMessages = "OfflineReadMessages";

    private async Task OpenAsync(string page, NavigationParameters? parameters = null)
    {
        screens.Register(r =>
        {
            r.RegisterForNavigation<MessageInboxPage, MessageInboxPageViewModel>();
            r.RegisterForNavigation<MessagePage, MessagePageViewModel>();
        });
        await screens.ResetAsync();
        await screens.SignInAsync();
        // As on a fresh start of the app: no earlier test's refresh holds this page's back.
        screens.Get<IAppInstanceService>().LastRefreshedUtc.Clear();
        await screens.NavigateAsync("/NavigationPage/" + page, parameters);
    }

    /// <summary>
    /// Reads the pregnancy record under the State lock, because the server's data is shared.
    /// </summary>
    private T Server<T>(Func<PortalServer.Record, T> read)
    {
        lock (screens.State) return read(screens.State.Records[PortalFixture.Pregnancy]);
    }

    [Fact]
    public async Task AMessageReadOfflineIsShownReadAndQueuedUnsentUntilTheReconnectSendsIt()
    {
        var reminder = Server(record => record.Messages.Single(message => message.Title == "Appointment reminder"));
        // Forces exactly one unread message, which the Single call below relies on.
        lock (screens.State) reminder.IsRead = false;
        try
        {
            await OpenAsync(nameof(MessageInboxPage), new NavigationParameters { { "selectedEntityId", PortalFixture.Pregnancy } });
            var inbox = screens.TopViewModel<MessageInboxPageViewModel>();
            // The inbox holds three messages once it has loaded.
            await Until(() => inbox.MessageList?.Count == 3);
            var unread = inbox.MessageList.Single(message => !message.IsRead);

            Phone.Connectivity.NetworkAccess = NetworkAccess.None;
            inbox.ViewMessageCommand.Execute(unread);
            // An empty string is the default, so any other value means something has been queued.
            await Until(() => Phone.Preferences.Get(OfflineReadMessages, "") != "");
            Assert.Equal("Appointment reminder", screens.TopViewModel<MessagePageViewModel>().Message.Title);
            Assert.True(unread.IsRead);
            Assert.True((await screens.Get<IMessageInboxService>().GetOfflineMessageInbox()).Single(message => message.Id == unread.Id).IsRead);
            // The server copy must still be unread, because nothing was sent while offline.
            Assert.False(Server(_ => reminder.IsRead));

            // Back online, the reconnect (MauiProgram) marks each queued message read on the server.
            Phone.Connectivity.NetworkAccess = NetworkAccess.Internet;
            // Assert.Single requires exactly one queued entry: the message just read.
            var queued = Assert.Single(JsonConvert.DeserializeObject<List<Message>>(Phone.Preferences.Get(OfflineReadMessages, ""))!);
            Assert.True(await screens.Get<IMessageInboxService>().MarkAsRead(PortalFixture.Pregnancy, queued, PortalFixture.Ct));
            Assert.True(Server(_ => reminder.IsRead));
        }
        finally
        {
            // Restores the network, the queue and the server flag even on failure, because later
            // tests share them.
            Phone.Connectivity.NetworkAccess = NetworkAccess.Internet;
            Phone.Preferences.Set(OfflineReadMessages, "");
            lock (screens.State) reminder.IsRead = false;
        }
    }
}
