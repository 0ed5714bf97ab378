/*
 * Keeps a local copy of the user's inbox in step with the server and answers every inbox query
 * from that copy. GetMessageInbox refreshes from the server only when a refresh is forced or the
 * five-minute window under "MessageInboxService" has passed. A refresh replaces all stored
 * messages with the server list, converting each one to the local form with an icon looked up in
 * app resources. Because reads always come from the repository, callers get cached data when
 * offline or when the call fails. GetUnreadMessageCount is built on GetMessageInbox, so it can
 * trigger the same refresh. MarkAsRead saves the message locally first, then reports it to the
 * server, or queues it in device preferences when there is no internet.
 */
using BadgerNotes.Data.Models.Interfaces;
using BadgerNotes.Data.Repositories.Interfaces;
using BadgerNotes.Helpers;
using BadgerNotes.Models.Http;
using BadgerNotes.Models.MessageInbox;
using BadgerNotes.Models.MessageTypes;
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.Services.Interfaces;
using Priderel.PatientPortal.ServiceModels.PushNotifications;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;
using Newtonsoft.Json;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using BadgerNotes.Data.Models.Dal;
using System.Linq;

namespace BadgerNotes.Services
{
    public class MessageInboxService : IMessageInboxService
    {
        private readonly IMessageInboxRepository _inboxRepository;
        private readonly IEventAggregator _eventAggregator;
        private readonly IRecordingsHelper _recordingsHelper;
        private readonly IHttpService _httpService;
        private readonly IConnectivity _connectivity;
        private readonly ILogService _logService;
        private readonly IAppInstanceService _appInstanceService;
        public MessageInboxService(IMessageInboxRepository messageInboxRepository, IEventAggregator eventAggregator, IRecordingsHelper recordingsHelper, IHttpService httpService, ILogService logService, IConnectivity connectivity, IAppInstanceService appInstanceService)
        {
            _inboxRepository = messageInboxRepository;
            _eventAggregator = eventAggregator;
            _recordingsHelper = recordingsHelper;
            _httpService = httpService;
            _logService = logService;
            _connectivity = connectivity;
            _appInstanceService = appInstanceService;
        }

        /// <summary>
        /// Only publishes the badge-refresh event with no payload; it reads no counts itself, so
        /// whatever handles the event has to fetch them.
        /// </summary>
        public void RefreshMessageCounter()
        {
            _eventAggregator.GetEvent<RefreshNotificationBadgeMsg>().Publish();
        }

        public async Task<MessageInboxResult> GetMessageInbox(Guid entityId, CancellationToken cancellationToken, bool forceRefresh = false)
        {   
            var actionSuccess = true;
            // A refresh is due when forced or when the value for this key is greater than 5, so at
            // exactly 5 no call is made. The same key string is written below, and the two must
            // match.
            var refreshDue = forceRefresh || _appInstanceService.MinutesSinceLastRefresh("MessageInboxService") > 5;

            if (_connectivity.NetworkAccess == NetworkAccess.Internet && refreshDue)
            {
                try
                {
                    // The timestamp is set before the request, so a failed or throwing call still
                    // holds back the next unforced attempt until the window passes.
                    _appInstanceService.LastRefreshedUtc["MessageInboxService"] = DateTime.UtcNow;

                    var result = await _httpService.Post<List<InboxMessage>>($"api/MessageInboxApi/GetMessageInbox/{entityId}", new Dictionary<string, string>(), cancellationToken).ConfigureAwait(false);

                    if (result.Success && result.HasValue)
                    {
                        // Deleting before inserting makes the local inbox a full replacement of
                        // the server list, so messages gone from the server do not stay locally.
                        // This only runs after a successful response; a failed call leaves the
                        // previous local inbox in place.
                        await _inboxRepository.DeleteAllMessagesAsync();

                        foreach (var inboxMessage in result.Value)
                        {
                            Message offlineMessage = ConvertOnlineMessageToOffline(inboxMessage);
                            await _inboxRepository.InsertMessageAsync(offlineMessage);
                        }
                    }
                    else
                    {
                        // actionSuccess set to false tells the caller that the inbox it gets back
                        // is the older local copy; the method returns the stored messages instead
                        // of throwing.
                        actionSuccess = false;

                        await _logService.LogExceptionAsync(CompilerHelpers.GetCurrentMethod($"{nameof(GetMessageInbox)}"), new Exception(result.Message), false).ConfigureAwait(false);
                    }

                }
                catch (Exception ex)
                {
                    actionSuccess = false;

                    await _logService.LogExceptionAsync(CompilerHelpers.GetCurrentMethod($"{nameof(GetMessageInbox)}"), ex, false).ConfigureAwait(false);
                }
            }

            // Reached on every path: offline, not due, failed or refreshed. Example: offline with
            // 3 stored messages, it returns those 3 with actionSuccess still true, since no call
            // was attempted.
            var offlineMessages = await _inboxRepository.GetMessageInboxAsync();
            return new MessageInboxResult(offlineMessages, actionSuccess);
        }

        public async Task<List<Message>> GetOfflineMessageInbox()
        {
            return await _inboxRepository.GetMessageInboxAsync();
        }

        public async Task<int> GetUnreadMessageCount(Guid entityId, CancellationToken cancellationToken, bool forceRefresh = false)
        {
            // Goes through GetMessageInbox, so counting can itself fetch from the server when a
            // refresh is due. Example: stored messages with IsRead true, false, false give a count
            // of 2.
            List<Message> inbox = (await GetMessageInbox(entityId, cancellationToken, forceRefresh)).Inbox;
            List<Message> unreadInbox = inbox.Where(message => message.IsRead == false).ToList();

            return unreadInbox.Count;
        }

        public async Task<bool> MarkAsRead(Guid entityId, Message offlineMessage, CancellationToken cancellationToken)
        {
            // Saves the message exactly as passed in; this method never sets IsRead, so any read
            // flag must already be set by the caller.
            await _inboxRepository.UpdateMessageAsync(offlineMessage);

            if (_connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                // The result is true only when the call succeeds and the server's value is true; a
                // failure is logged and falls through to return false.
                var result = await _httpService.Post<bool>($"api/MessageInboxApi/MarkMessageAsRead/{entityId}", offlineMessage.Id, cancellationToken).ConfigureAwait(false);
                if (result.Success && result.HasValue)
                {
                    return result.Value;
                }
                else
                {
                    await _logService.LogExceptionAsync(CompilerHelpers.GetCurrentMethod($"{nameof(MarkAsRead)}"), new Exception(result.Message), false).ConfigureAwait(false);
                }
            }
            else
            {
                // Without internet, the message is appended to a JSON list in device preferences
                // under "OfflineReadMessages", and an empty string means no list exists yet.
                // Nothing checks for a copy already queued, so marking the same message twice
                // offline stores it twice.
                var messages = Preferences.Get("OfflineReadMessages", string.Empty);
                List<Message> readMessages = new List<Message>();

                if (messages != string.Empty)
                {
                    readMessages = JsonConvert.DeserializeObject<List<Message>>(messages);
                }

                readMessages.Add(offlineMessage);
                messages = JsonConvert.SerializeObject(readMessages);

                Preferences.Set("OfflineReadMessages", messages);
            }
            // Offline, the method always returns false even though the message was saved locally
            // and queued.
            return false;
        }

        private InboxMessage ConvertOfflineMessageToOnline(Message offlineMessage)
        {
            return new InboxMessage
            {
                Id = offlineMessage.Id,
                UserId = offlineMessage.UserId,
                Title = offlineMessage.Title,
                Content = offlineMessage.Content,
                Type = offlineMessage.Type,
                ReceivedOn = offlineMessage.ReceivedOn,
                ReceivedOnDisplay = offlineMessage.ReceivedOnDisplay,
                IsRead = offlineMessage.IsRead
            };
        }

        /// <summary>
        /// Copies each field one to one, except Icon, which is derived from Type through
        /// MapTypeToIcon.
        /// </summary>
        private Message ConvertOnlineMessageToOffline(InboxMessage onlineMessage)
        {
            return new Message
            {
                Id = onlineMessage.Id,
                UserId = onlineMessage.UserId,
                Title = onlineMessage.Title,
                Content = onlineMessage.Content,
                Type = onlineMessage.Type,
                Icon = MapTypeToIcon(onlineMessage.Type),
                ReceivedOn = onlineMessage.ReceivedOn,
                ReceivedOnDisplay = onlineMessage.ReceivedOnDisplay,
                IsRead = onlineMessage.IsRead
            };
        }

        /// <summary>
        /// Looks up the icon in the application's resource dictionary by a fixed key. Notification
        /// and any type not listed both use "CommentAltLines". If a key is missing from the
        /// resources, the out value is null and null is returned. Application.Current must be set.
        /// </summary>
        private string MapTypeToIcon(MessageType type)
        {
            if (type == MessageType.Notification)
            {
                Application.Current.Resources.TryGetValue("CommentAltLines", out object icon);
                return (string)icon;
            }
            else if (type == MessageType.AmberWarningReading)
            {
                Application.Current.Resources.TryGetValue("ExclamationTriangle", out object icon);
                return (string)icon;
            }
            else if (type == MessageType.RedWarningReading)
            {
                Application.Current.Resources.TryGetValue("ExclamationCircle", out object icon);
                return (string)icon;
            }
            else if (type == MessageType.InformationalReading)
            {
                Application.Current.Resources.TryGetValue("InfoCircle", out object icon);
                return (string)icon;
            }

            Application.Current.Resources.TryGetValue("CommentAltLines", out object standardIcon);
            return (string)standardIcon;
        }
    }
}
