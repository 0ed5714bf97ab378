using System;

namespace BadgerNotes.Data.Models.Interfaces;

/// <summary>
/// BadgerNotes interface method that contains ISnapshotValue.
/// </summary>
public interface ISnapshotValue
{
    /// <summary>
    /// Gets or sets the snapshot value identifier.
    /// </summary>
    /// <value>
    /// The snapshot value identifier.
    /// </value>
    Guid SnapshotValueId { get; set; }

    /// <summary>
    /// Gets or sets the snapshot identifier.
    /// </summary>
    /// <value>The snapshot identifier.</value>
    Guid SnapshotId { get; set; }

    /// <summary>
    /// Gets or sets the name of the field.
    /// </summary>
    /// <value>The name of the field.</value>
    string FieldName { get; set; }

    /// <summary>
    /// Gets or sets the field value.
    /// </summary>
    /// <value>The field value.</value>
    byte[] FieldValue { get; set; }
}
