using System;
using Priderel.PatientPortal.ServiceModels.PushNotifications;

namespace BadgerNotes.Data.Models.Interfaces
{
    /// <summary>
    /// BadgerNotes interface method that contains IMessage.
    /// </summary>
    public interface IMessage
    {
        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        /// <value>The id.</value>
        long Id { get; set; }

        /// <summary>
        /// Gets or sets the user id.
        /// </summary>
        /// <value>The user id.</value>
        Guid UserId { get; set; }

        /// <summary>
        /// Gets or sets the type.
        /// </summary>
        /// <value>The type.</value>
        MessageType Type { get; set; }

        /// <summary>
        /// Gets or sets the content.
        /// </summary>
        /// <value>The content.</value>
        string Content { get; set; }

        /// <summary>
        /// Gets or sets the received on.
        /// </summary>
        /// <value>The received on.</value>
        DateTime ReceivedOn { get; set; }

        /// <summary>
        /// Gets or sets the received on display.
        /// </summary>
        /// <value>The received on display.</value>
        string ReceivedOnDisplay { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is read.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is read; otherwise, <c>false</c>.
        /// </value>
        bool IsRead { get; set; }
    }
}
