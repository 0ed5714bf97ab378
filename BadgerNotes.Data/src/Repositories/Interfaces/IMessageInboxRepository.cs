using System.Collections.Generic;
using System.Threading.Tasks;
using BadgerNotes.Data.Models.Dal;

namespace BadgerNotes.Data.Repositories.Interfaces
{
    /// <summary>
    /// IMessageInboxRepository
    /// </summary>
    public interface IMessageInboxRepository
    {
        /// <summary>
        /// Retrieves the message inbox asynchronous.
        /// </summary>
        /// <returns>Task</returns>
        Task<List<Message>> GetMessageInboxAsync();

        /// <summary>
        /// Deletes all messages asynchronous.
        /// </summary>
        /// <returns>Task</returns>
        Task DeleteAllMessagesAsync();

        /// <summary>
        /// Inserts the message asynchronous.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <returns>Task</returns>
        Task InsertMessageAsync(Message message);

        /// <summary>
        /// Updates the message asynchronous.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <returns>Task</returns>
        Task UpdateMessageAsync(Message message);
    }
}
