using System;

namespace BadgerNotes.Data.Models.Interfaces;

/// <summary>
/// BadgerNotes interface method that contains IMotherRegistration.
/// </summary>
public interface IMotherRegistration
{
    /// <summary>
    /// Gets or sets the pregnancy entity identifier.
    /// </summary>
    /// <value>The pregnancy entity identifier.</value>
    Guid PregnancyEntityId { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether [dig is read only].
    /// </summary>
    /// <value><c>true</c> if [dig is read only]; otherwise, <c>false</c>.</value>
    bool DigIsReadOnly { get; set; }
}
