using System;

namespace BadgerNotes.Data.Models.Interfaces;

/// <summary>
/// BadgerNotes interface method that contains IOfflineFile.
/// </summary>
public interface IOfflineFile
{
    /// <summary>
    /// Gets or sets the key.
    /// </summary>
    /// <value>The key.</value>
    string Key { get; set; }

    /// <summary>
    /// Gets or sets the bytes.
    /// </summary>
    /// <value>The bytes.</value>
    byte[] Bytes { get; set; }

    /// <summary>
    /// Gets or sets the filename.
    /// </summary>
    /// <value>The filename.</value>
    string Filename { get; set; }

    /// <summary>
    /// Gets or sets the inserted on.
    /// </summary>
    /// <value>The inserted on.</value>
    DateTime InsertedOn { get; set; }
}
