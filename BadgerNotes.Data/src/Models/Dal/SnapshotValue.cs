using System;
using BadgerNotes.Data.Models.Interfaces;
using SQLite;

namespace BadgerNotes.Data.Models.Dal;

/// <summary>
/// BadgerNotes class that contains SnapshotValue.
/// </summary>
public class SnapshotValue : ISnapshotValue
{
    /// <summary>
    /// Gets or sets the snapshot value identifier.
    /// </summary>
    /// <value>The snapshot value identifier.</value>
    [PrimaryKey]
    public Guid SnapshotValueId { get; set; }

    /// <summary>
    /// Gets or sets the snapshot identifier.
    /// </summary>
    /// <value>The snapshot identifier.</value>
    [Indexed]
    public Guid SnapshotId { get; set; }

    /// <summary>
    /// Gets or sets the name of the field.
    /// </summary>
    /// <value>The name of the field.</value>
    public string FieldName { get; set; }

    /// <summary>
    /// Gets or sets the field value.
    /// </summary>
    /// <value>The field value.</value>
    public byte[] FieldValue { get; set; }
}
