using System;
using Priderel.PatientPortal.ServiceModels.Diary;

namespace BadgerNotes.Data.Models.Interfaces;

/// <summary>
/// BadgerNotes interface method that contains IOfflineDiary.
/// </summary>
public interface IOfflineDiary
{
    /// <summary>
    /// Gets or sets the offline diary identifier.
    /// </summary>
    /// <value>
    /// The offline diary identifier.
    /// </value>
    int OfflineDiaryId { get; set; }

    /// <summary>
    /// Gets or sets the linked entity identifier.
    /// </summary>
    /// <value>The linked entity identifier.</value>
    Guid EntityId { get; set; }

    /// <summary>
    /// Gets or sets the diary.
    /// </summary>
    /// <value>The diary.</value>
    Diary Diary { get; set; }

    /// <summary>
    /// Gets or sets the diary JSON.
    /// </summary>
    /// <value>The diary JSON.</value>
    string DiaryJson { get; set; }

    /// <summary>
    /// Gets or sets the updated on.
    /// </summary>
    /// <value>The updated on.</value>
    DateTime UpdatedOn { get; set; }
}
