using System;

namespace BadgerNotes.Data.Models.Interfaces;

/// <summary>
/// BadgerNotes interface method that contains IBaby.
/// </summary>
public interface IBaby
{
    /// <summary>
    /// Gets or sets the pregnancy entity identifier.
    /// </summary>
    /// <value>The pregnancy entity identifier.</value>
    Guid PregnancyEntityId { get; set; }

    /// <summary>
    /// Gets or sets the baby entity identifier.
    /// </summary>
    /// <value>The baby entity identifier.</value>
    Guid BabyEntityId { get; set; }

    /// <summary>
    /// Gets or sets the baby diary entity identifier.
    /// </summary>
    /// <value>The baby diary entity identifier.</value>
    Guid BabyDiaryEntityId { get; set; }

    /// <summary>
    /// Gets or sets the first name of the baby.
    /// </summary>
    /// <value>The first name of the baby.</value>
    string BabyFirstname { get; set; }
}
