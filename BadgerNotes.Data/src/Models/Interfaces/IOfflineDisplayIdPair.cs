using System;
using BadgerNotes.Data.Enums;

namespace BadgerNotes.Data.Models.Interfaces
{
    /// <summary>
    /// BadgerNotes interface method that contains IOfflineDisplayIdPair.
    /// </summary>
    public interface IOfflineDisplayIdPair
    {
        /// <summary>
        /// Gets or sets the primary key identifier.
        /// </summary>
        /// <value>The primary key identifier.</value>
        int PrimaryKeyId { get; set; }

        /// <summary>
        /// Gets or sets the unique identifier.
        /// </summary>
        /// <value>The unique identifier.</value>
        Guid Id { get; set; }

        /// <summary>
        /// Gets or sets the name of the display.
        /// </summary>
        /// <value>The name of the display.</value>
        string DisplayName { get; set; }

        /// <summary>
        /// Gets or sets the related item id.
        /// </summary>
        /// <value>The related item id.</value>
        Guid RelatedItemId { get; set; }

        /// <summary>
        /// Gets or sets the type.
        /// </summary>
        /// <value>The type.</value>
        DisplayIdPairType Type { get; set; }
    }
}
